// The host's part of the Unity engine: it builds the scenes in code and plays frames from typed lines.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets up the scenes and turns typed command lines into input state and engine frames, using
/// static Application, Input and EventSystem state that persists between lines.
/// </summary>
public static class Game
{
    public static void Main()
    {
        // Start has to come before Run, because Run needs a built scene to act on.
        Start();
        Run(Console.In, Console.Out);
    }

    public static void Start()
    {
        // The builder must be set before the first frame, because Frame calls buildLevel as soon
        // as a queued level is loaded.
        Application.buildLevel = Build;
        Application.LoadLevel("Menu");
        // On the first frame there are no objects, and at its end the queued Menu is cleared and
        // built. The second frame then runs Start, FixedUpdate and Update on the new menu
        // behaviours, so the menu is live before any command is read.
        Application.Frame();
        Application.Frame();
    }

    public static void Run(TextReader input, TextWriter output)
    {
        // The loop reads one command per line and ends at the end of input or once a frame has set
        // Application.quit.
        for (string line; !Application.quit && (line = input.ReadLine()) != null;)
        {
            // On a blank line FirstOrDefault gives null, which falls to the default case, so no
            // frame runs and nothing is written.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            switch (words.FirstOrDefault())
            {
                case "click":
                    // The name is invoked as a method of the canvas script by EventSystem.Update
                    // during the one frame that follows.
                    EventSystem.clicked = words[1];
                    break;
                case "slider":
                    // Find only sees objects active in the hierarchy, so while Options or Menu is
                    // hidden there is no slider and nothing is set.
                    GameObject.Find("Options/Slider")?.GetComponent<Slider>().value = float.Parse(words[1]);
                    break;
                case "key":
                    Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "press":
                    // The position is in screen pixels, with 400 300 as the centre of the 800 by
                    // 600 screen. mouseDown lasts for one line, while mouseHeld lasts until a
                    // release line.
                    Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                    Input.mouseHeld = Input.mouseDown = true;
                    break;
                case "release":
                    Input.mouseHeld = false;
                    Input.mouseUp = true;
                    break;
                case "move":
                    Input.axes["Mouse X"] = float.Parse(words[1]);
                    Input.axes["Mouse Y"] = float.Parse(words[2]);
                    // A fourth word that parses as a number is the frame count, so "move 0 10 10
                    // LeftControl" sets X 0 and Y 10 for 10 frames with LeftControl held.
                    frames = int.TryParse(words.ElementAtOrDefault(3), out int count) ? count : 1;
                    // Only words after the third count as keys, and a word starting with a digit
                    // is taken as the count. Any other word must be a KeyCode name, or Enum.Parse
                    // throws.
                    Input.keysHeld.AddRange(words.Skip(3).Where(w => !char.IsDigit(w[0])).Select(Enum.Parse<KeyCode>));
                    break;
                case "wait":
                    frames = int.Parse(words[1]);
                    break;
                default:
                    frames = 0;
                    // Only a line that is exactly "show" after trimming writes output; any other
                    // unknown command is ignored.
                    output.Write(line.Trim() == "show" ? Show() : "");
                    break;
            }
            for (int i = 0; i < frames && !Application.quit; i++)
            {
                Application.Frame();
            }
            // One-line input is cleared after its frames run. mouseHeld and mousePosition are
            // kept, so a drag can span press, move and release lines.
            EventSystem.clicked = null;
            Input.mouseDown = Input.mouseUp = false;
            Input.keysDown.Clear();
            Input.keysHeld.Clear();
            Input.axes.Clear();
        }
    }

    /// <summary>
    /// The result has one line per active object, in creation order, giving its world position and
    /// its Euler angles in degrees. Optional parts follow for text, material, volume and slider
    /// value.
    /// </summary>
    static string Show()
    {
        string shown = "scene " + Application.loadedLevelName;
        foreach (GameObject g in Application.objects.Where(g => g.activeInHierarchy))
        {
            shown += $"\n  {g.name} position {g.transform.position} rotation {g.transform.rotation.eulerAngles}";
            // Text wins over TextMesh, and nothing is added when both are missing or their text is
            // null.
            shown += (g.GetComponent<Text>()?.text ?? g.GetComponent<TextMesh>()?.text) is string text ? $" text \"{text}\"" : "";
            shown += g.GetComponent<Renderer>() is Renderer renderer ? " material " + renderer.material?.name : "";
            shown += g.GetComponent<AudioSource>() is AudioSource audio ? " volume " + audio.volume : "";
            shown += g.GetComponent<Slider>() is Slider slider ? " slider " + slider.value : "";
        }
        return shown + "\n";
    }

    /// <summary>
    /// Application.Frame calls this after clearing all objects, so every scene starts from nothing.
    /// Each scene gets a MainCamera-tagged camera, which Camera.main looks up, a Canvas and an
    /// EventSystem.
    /// </summary>
    static void Build(string level)
    {
        GameObject camera = Make("Main Camera", null, new Vector3(0, 0, -10));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        GameObject canvas = Make("Canvas", null);
        Make("EventSystem", null).AddComponent<EventSystem>();

        if (level == "Menu")
        {
            // The click target is the first MonoBehaviour on the canvas. In SelectionLevel the
            // canvas has none, so clicks do nothing there.
            canvas.AddComponent<Menu>();
            GameObject menu = Make("Menu", canvas);
            Make("ButtonNormal", menu);
            Make("ButtonTest", menu);
            GameObject options = Make("Options", menu);
            Make("Label", options);
            Make("Slider", options).AddComponent<Slider>().value = 1;
            Make("tea_pot", null);
        }
        else if (level == "SelectionLevel")
        {
            SelectionLevel selection = camera.AddComponent<SelectionLevel>();
            selection.active = new Material { name = "CubeLevelValid" };
            selection.inactive = new Material { name = "CubeLevelLocked" };
            selection.speed_cam = 5;
            selection.left = Make("Left", null, new Vector3(-1, 0, 0));
            selection.right = Make("Right", null, new Vector3(9.5f, 0, 0));
            GameObject levels = Make("Levels", null);
            // Four cubes are placed at x = 0, 3, 6 and 9, between Left at -1 and Right at 9.5.
            for (int i = 1; i <= 4; i++)
            {
                GameObject cube = Make("Level" + i, levels, new Vector3(3 * i - 3, 0, 0));
                cube.tag = "Level";
                cube.AddComponent<Collider>();
                cube.AddComponent<Renderer>();
                Make("Number", cube);
                if (i > 1)
                {
                    Make("Path", cube).AddComponent<Renderer>();
                }
                Make("BestTime", cube).AddComponent<TextMesh>();
            }
        }
        else if (level.StartsWith("Level"))
        {
            // Only the single digit after "Level" is read, so "Level3" gives 3.
            int number = level[5] - '0';
            Victory victory = canvas.AddComponent<Victory>();
            victory.nameNextLevel = number < 4 ? "Level" + (number + 1) : null;
            // Levels 1 to 4 get difficulties 0, 1, 2 and 2, and Level4 has no next level.
            victory.difficulty = Math.Min(number - 1, 2);
            victory.speedRot = victory.speedPos = 2000;
            GameObject panel = Make("Victory", canvas);
            Make("Title", panel);
            Make("Time", panel).AddComponent<Text>();
            for (int i = 1; i <= 2; i++)
            {
                // For i = 1 and 2 the pieces sit at x = -1.5 and 1.5, with yaw 90 and 135 degrees.
                GameObject piece = Make("Piece" + i, null, new Vector3(3 * i - 4.5f, 0, 0));
                piece.tag = "Puzzle";
                piece.transform.rotation = Quaternion.Euler(new Vector3(0, 45 + 45 * i, 0));
                piece.AddComponent<Rigidbody>();
                piece.AddComponent<Collider>();
                Level puzzle = piece.AddComponent<Level>();
                puzzle.solRotAlt = new Vector3(0, 180, 0);
                puzzle.solPos = piece.transform.position;
                puzzle.toleranceRot = 10;
                puzzle.tolerancePos = 0.5f;
            }
        }
    }

    /// <summary>
    /// The position is stored as a world position, and the parent only links the object for paths,
    /// activity and child lookups.
    /// </summary>
    static GameObject Make(string name, GameObject parent, Vector3 position = default)
    {
        GameObject made = new GameObject(name);
        made.transform.position = position;
        made.transform.parent = parent?.transform;
        return made;
    }
}

// Unity's event system: a click calls that public method of the scene's script during Update.
public class EventSystem : MonoBehaviour
{
    /// <summary>
    /// The name of a method to invoke, or null when there is no click.
    /// </summary>
    public static string clicked;

    void Update()
    {
        // Canvas comes before EventSystem in each scene, so in the frame's Update pass the canvas
        // script has already updated before the click is invoked. DeclaredOnly means inherited and
        // misspelt names find no method, and nothing happens.
        MonoBehaviour script = GameObject.Find("Canvas").GetComponent<MonoBehaviour>();
        script?.GetType().GetMethod(clicked ?? "", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.Invoke(script, null);
    }
}
