/*
 * Drives the main menu: it seeds or restores the saved volume, switches between the mode buttons
 * and the options panel, records the chosen mode, and loads level selection. A teapot spins
 * continuously, and the slider value is saved every frame.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public int speed = 20;
    public int nbrLvl = 4;

    private GameObject _normal;
    private GameObject _test;
    private GameObject _sound;
    private GameObject _teapot;

    private float _soundValue;
    private AudioSource _audio;

	// Use this for initialization
	void Start ()
    {
        Cursor.visible = true;
        // The panels are found before they are hidden below, because GameObject.Find does not
        // return inactive objects.
        this._normal = GameObject.Find("Canvas/Menu/ButtonNormal");
        this._test = GameObject.Find("Canvas/Menu/ButtonTest");
        this._sound = GameObject.Find("Canvas/Menu/Options");

        this._audio = GameObject.Find("Main Camera").GetComponent<AudioSource>();

        // On first launch full volume is stored; on later launches the saved value goes to both
        // the audio source and the slider, which is child 1 of Options.
        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetFloat("sound", 1.0f);
        }
        else
        {
            _audio.volume = PlayerPrefs.GetFloat("sound");
            this._sound.transform.GetChild(1).GetComponent<UnityEngine.UI.Slider>().value = PlayerPrefs.GetFloat("sound");
        }

        this._normal.SetActive(false);
        this._test.SetActive(false);
        this._sound.SetActive(false);

        this._teapot = GameObject.Find("tea_pot");
    }
	
	// Update is called once per frame
	void Update ()
    {
        this._teapot.transform.Rotate(Time.deltaTime*this.speed, Time.deltaTime * this.speed, Time.deltaTime * this.speed, Space.World);

        // The cached slider stays readable while its panel is hidden, so volume is applied and
        // saved even when Options is closed.
        _audio.volume = _sound.transform.GetChild(1).GetComponent<UnityEngine.UI.Slider>().value;

        PlayerPrefs.SetFloat("sound", _audio.volume);
    }

    public void Play()
    {
        this._normal.SetActive(true);
        this._test.SetActive(true);
        this._sound.SetActive(false);
    }

    public void Normal()
    {
        // In mode 0, SelectionLevel shows lock states and Victory records unlocks and best times;
        // mode 1 skips both.
        PlayerPrefs.SetInt("test", 0);
        Application.LoadLevel("SelectionLevel");
    }

    public void Test()
    {
        PlayerPrefs.SetInt("test", 1);
        Application.LoadLevel("SelectionLevel");

    }

    public void Sound()
    {
        this._normal.SetActive(false);
        this._test.SetActive(false);
        this._sound.SetActive(true);
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void ResetProfile()
    {
        // Clears every key, including volume, unlocked levels and best times.
        PlayerPrefs.DeleteAll();
    }
}
