/*
 * Runs the level selection scene. At start it colours each level cube by its unlock flag, or shows
 * all as unlocked in test mode, and displays saved best times. Each frame it pans the camera rig
 * sideways with the mouse, loads the level hit by a centred click, and returns to the menu on
 * Escape.
 */
using UnityEngine;

public class SelectionLevel : MonoBehaviour
{
    public Material active;
    public Material inactive;
    public float speed_cam;

    public GameObject left;
    public GameObject right;

    private Transform _select;
    private Collider[] _levels;
    private RaycastHit _hit;

    private GameObject _camera;

    // Use this for initialization
    void Start()
    {
        Cursor.visible = false;
        // Every collider under Levels counts as a level; its object name serves as both the unlock
        // key and the scene name loaded on click.
        this._levels = GameObject.Find("Levels").GetComponentsInChildren<Collider>();

        // Level1 is always drawn active, and its best-time text sits on child 1 rather than child
        // 2.
        this._select = GameObject.Find("Level1").transform;

        this._camera = GameObject.Find("Main Camera");

        this._camera.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sound");

        if (PlayerPrefs.GetInt("test") == 0)
        {
            foreach (Collider c in this._levels)
            {
                // Victory stores 1 under the next level's name after a win in normal mode.
                if (PlayerPrefs.GetInt(c.name) == 1)
                {
                    c.GetComponent<Renderer>().material = this.active;

                    if (c.name != this._select.name)
                    {
                        c.transform.GetChild(1).GetComponent<Renderer>().material = this.active;
                    }

                    // Times are stored as "m:ss" under the level name plus "Time"; an empty string
                    // means no record exists yet.
                    if (PlayerPrefs.GetString(c.name + "Time").CompareTo(string.Empty) != 0)
                    {
                        c.transform.GetChild(2).GetComponent<TextMesh>().text = "Best Time : " + PlayerPrefs.GetString(c.name + "Time");
                    }
                }
                else
                {
                    c.GetComponent<Renderer>().material = this.inactive;

                    if (c.name != this._select.name)
                    {
                        c.transform.GetChild(1).GetComponent<Renderer>().material = this.inactive;
                    }
                }
            }

            if (PlayerPrefs.GetString(this._select.name + "Time").CompareTo(string.Empty) != 0)
            {
                this._select.transform.GetChild(1).GetComponent<TextMesh>().text = "Best Time : " + PlayerPrefs.GetString(this._select.name + "Time");
            }

            this._select.GetComponent<Renderer>().material = this.active;
        }
        else
        {
            foreach (Collider c in this._levels)
            {
                if(c != null)
                {
                    c.GetComponent<Renderer>().material = this.active;
                }

                if (c.name != this._select.name)
                {
                    c.transform.GetChild(1).GetComponent<Renderer>().material = this.active;
                }
            }
        }

        this._hit = new RaycastHit();
    }

    // Update is called once per frame
    void Update()
    {
        float Axis_X = Input.GetAxis("Mouse X") * speed_cam;
        Axis_X *= Time.deltaTime;

        // The step is applied only if the resulting x stays strictly between the left and right
        // markers, so the rig never passes them.
        if ((Axis_X + transform.position.x) < this.right.transform.position.x)
        {
            if ((Axis_X + transform.position.x) > this.left.transform.position.x)
            {
                transform.Translate(Axis_X, 0, 0);
            }
        }

        // The ray goes through the screen centre because the cursor is hidden. Renderer.material
        // returns an instance whose name ends in " (Instance)", so only cubes carrying that named
        // material load; cubes given inactive in Start do not respond.
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), out this._hit) && this._hit.transform.tag == "Level" && this._hit.transform.GetComponent<Renderer>().material.name == "CubeLevelValid (Instance)")
        {
            Application.LoadLevel(this._hit.transform.name);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel("Menu");
        }

    }
}
