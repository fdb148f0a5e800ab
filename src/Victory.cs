/*
 * Runs one puzzle scene from the Canvas. Every frame it sums the figureValid flags of all
 * Puzzle-tagged pieces and drags the clicked piece with torque or force, depending on held
 * modifiers and difficulty. When the sum equals the piece count, it shows the victory panel with
 * the elapsed time. A win sets difficulty to -1, which freezes the timer, blocks input and makes
 * each Level piece animate to its solution. In normal mode it also unlocks nameNextLevel and keeps
 * a best time per scene.
 */
using UnityEngine;

public class Victory : MonoBehaviour
{
    public string nameNextLevel;
    /// <summary>
    /// A value of -1 means won; 0 allows only yaw, 1 adds pitch and roll, and 2 adds translation.
    /// </summary>
    public int difficulty;
    public float speedRot;
    public float speedPos;
    public float speedAnim;

    private GameObject[] _puzzle;
    private int _nbrPuzz;

    private int _timeMn;
    private int _timeSec;

    private GameObject _victory;
    private GameObject _score;

    private int _figureValid;
    private RaycastHit _hit;

    private bool _dragging;
    private bool _saveBestTime;

    // Use this for initialization
    void Start()
    {
        Cursor.visible = true;
        this._puzzle = GameObject.FindGameObjectsWithTag("Puzzle");
        this._nbrPuzz = this._puzzle.Length;

        this._victory = this.transform.GetChild(0).gameObject;
        this._score = this.transform.GetChild(0).GetChild(1).gameObject;
        this._victory.SetActive(false);

        GameObject.Find("Main Camera").GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sound");
    }

    // Update is called once per frame
    void Update()
    {

        this._figureValid = 0;

        foreach (GameObject p in this._puzzle)
        {
            this._figureValid += p.GetComponent<Level>().figureValid;
        }

        if(this.difficulty != -1)
        {
            _Time();
        }

        // The hit from the press stays in _hit and is reused while the button is held, so the
        // piece picked at press time remains the one moved even if the cursor leaves it.
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out this._hit) && this._hit.collider.tag == "Puzzle")
        {
            this._dragging = true;
        }

        if (Input.GetMouseButton(0) && this._dragging)
        {
            _MovePuzzle(this._hit.collider.gameObject.GetComponent<Rigidbody>());
        }

        if (Input.GetMouseButtonUp(0))
        {
            this._dragging = false;
        }

        _Wins();

    }

    bool _CommandMacOrPC()
    {
        return Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.LeftAlt);
    }

    void _MovePuzzle(Rigidbody rb)
    {
        
        // A plain drag spins around world Y, Control+drag around X, Command or Alt+drag around Z,
        // and Shift+drag pushes in the X/Y plane. Because the key conditions exclude each other,
        // only one branch runs per frame, and with difficulty -1 none does.
        if (!_CommandMacOrPC() && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl) && this.difficulty >= 0)
        {
            float mouse_X = Input.GetAxis("Mouse X") * -this.speedRot;
            mouse_X *= Time.deltaTime;

            rb.AddTorque(Vector3.up * mouse_X);
        }

        if (!_CommandMacOrPC() && !Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && this.difficulty >= 1)
        {
            float mouse_Y = Input.GetAxis("Mouse Y") * this.speedRot;
            mouse_Y *= Time.deltaTime;

            rb.AddTorque(Vector3.right * mouse_Y);
        }

        if (_CommandMacOrPC() && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl) && this.difficulty >= 1)
        {
            float mouse_Y = Input.GetAxis("Mouse Y") * -this.speedRot;
            mouse_Y *= Time.deltaTime;

            rb.AddTorque(Vector3.forward * mouse_Y);
        }

        if (!_CommandMacOrPC() && Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl) && this.difficulty >= 2)
        {
            float mouse_X = Input.GetAxis("Mouse X") * -this.speedPos;
            float mouse_Y = Input.GetAxis("Mouse Y") * this.speedPos;

            mouse_X *= Time.deltaTime;
            mouse_Y *= Time.deltaTime;

            rb.AddForce(Vector3.left * mouse_X);
            rb.AddForce(Vector3.up * mouse_Y);
        }
    }

    void _Time()
    {
        // Gives whole minutes and remaining seconds since load; for example, 125.4 s gives 2 and
        // 5.
        this._timeMn = (int)(Time.timeSinceLevelLoad / 60f);
        this._timeSec = (int)(Time.timeSinceLevelLoad % 60f);
    }

    public void _Wins()
    {
        // This check runs every frame, so after a win it keeps repeating; _saveBestTime limits the
        // record write to once.
        if (this._nbrPuzz == this._figureValid)
        {
            this.difficulty = -1;
            this._DisplayTime();
            this._victory.SetActive(true);

            // Stores 1 under the next level's name, which is the flag SelectionLevel reads to
            // unlock that level.
            if (nameNextLevel != null && PlayerPrefs.GetInt("test") == 0)
            {
                PlayerPrefs.SetInt(nameNextLevel, 1);
            }
        }
    }

    void _BestTime(string second)
    {
        string savedTime = PlayerPrefs.GetString(Application.loadedLevelName + "Time");
        string[] s;
        string mn;
        string sec;

        // A lower minute replaces both parts, and an equal minute replaces the seconds only if
        // they are fewer; a saved 1:30 and a run of 1:05 give 1:05.
        if (savedTime.CompareTo(string.Empty) != 0)
        {
            s = savedTime.Split(':');
            mn = s[0];
            sec = s[1];

            if (this._timeMn < int.Parse(mn))
            {
                mn = this._timeMn.ToString();
                sec = second;
            }

            if (this._timeMn == int.Parse(mn))
            {
                if(this._timeSec < int.Parse(sec))
                {
                    sec = second;
                }
            }
        }
        else
        {
            mn = this._timeMn.ToString();
            sec = second;
        }

        PlayerPrefs.SetString(Application.loadedLevelName + "Time", mn + ":" + sec);
    }

    void _DisplayTime()
    {
        string s;

        // Pads the seconds to two digits, so 5 becomes "05"; _BestTime stores this padded string.
        if (this._timeSec <= 9)
        {
            s = "0" + this._timeSec;
        }
        else
        {
            s = string.Empty + this._timeSec;
        }

        this._score.GetComponent<UnityEngine.UI.Text>().text = "Time : " + this._timeMn + " : " + s;


        if (this._saveBestTime == false && PlayerPrefs.GetInt("test") == 0)
        {
            this._BestTime(s);
            this._saveBestTime = true;
        }
    }

    public void ReturnSelect()
    {
        Application.LoadLevel("SelectionLevel");
    }

    public void ReturnMenu()
    {
        Application.LoadLevel("Menu");
    }
}
