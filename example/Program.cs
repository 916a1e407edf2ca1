// The start: does the engine's part for the game's scripts. It builds each level's scene, runs the
// frames and plays the keys, buttons, collisions, sensors and parking spots from typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using SIS;

public static class Program
{
    /// <summary>
    /// Builds level 0 with a store, then runs one typed command per line and prints its result
    /// until the game quits or input ends.
    /// </summary>
    public static void Main()
    {
        Start(true);
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    public static void Start(bool store)
    {
        // Everything lives in statics, so each Start, including one per test, begins from an empty
        // scene.
        GameObject.scene.Clear();
        if (store)
        {
            // Made before Load, so it is the one object that Load keeps; Start(false) leaves the
            // game with no store.
            new GameObject().AddComponent<DBManager>();
        }
        Time.deltaTime = 0.02f;
        Application.levelCount = 4;
        Application.quit = false;
        Load(0);
    }

    // Scenes 0 (no trailer), 1 and 2 (with one) and 3, the rating screen. The store stays across loads.
    public static void Load(int level)
    {
        // A missing component converts to false, so every object without a DBManager is removed.
        GameObject.scene.RemoveAll(o => !o.GetComponent<DBManager>());
        Application.loadedLevel = level;
        // On the rating screen Ads goes on this bare object; on other levels the game object
        // replaces it.
        GameObject last = new GameObject();
        if (level < 3)
        {
            GameObject car = Make("Car", 0);
            car.AddComponent<Rigidbody>();
            car.AddComponent<Car>();
            Make("hook", -2);
            if (level > 0)
            {
                Make("trailer", -5);
                // The guide starts 0.2 from the hook along z, close enough for the F key to hitch
                // it in the tests.
                GameObject guide = Make("guide", -2.2f);
                guide.AddComponent<Rigidbody>();
                guide.AddComponent<Guide>();
            }
            last = Make("game", 0);
            game play = last.AddComponent<game>();
            play.timeLeft = level > 0 ? 120 : 60;
            play.timerDelay = 2;
            play.skin = new GUISkin();
        }
        last.AddComponent<Ads>();
        // Start goes out only once the whole scene exists, so any script can find the others by
        // tag; the copy lets handlers make objects mid-loop.
        foreach (GameObject o in GameObject.scene.ToList())
        {
            o.SendMessage("Start");
        }
    }

    private static GameObject Make(string tag, float z)
    {
        GameObject o = new GameObject { tag = tag };
        o.transform.position = new Vector3(0, 0, z);
        return o;
    }

    public static void Frame()
    {
        // Cleared first so that Run reports only the labels drawn in the last frame.
        GUI.labels.Clear();
        foreach (string message in new[] { "Update", "OnGUI" })
        {
            foreach (GameObject o in GameObject.scene.ToList())
            {
                o.SendMessage(message);
            }
        }
        // Reset after the frame, so a key or button counts as pressed for exactly one frame.
        Input.pressed = null;
        Input.button = null;
        // A level asked for during the frame is built only after every object has had its Update
        // and OnGUI.
        if (Application.levelToLoad is int level)
        {
            Application.levelToLoad = null;
            Load(level);
        }
    }

    // Runs one command and its frames; returns the level and the labels that the last OnGUI drew.
    public static string Run(string command)
    {
        string[] word = command.Split(' ');
        float Number(int i) => float.Parse(word[i], CultureInfo.InvariantCulture);
        int frames = 1;
        try
        {
            GameObject car = GameObject.FindGameObjectWithTag("Car");
            switch (word[0])
            {
                case "wait":
                    // Seconds to frames at 0.02 each: wait 0.5 is 25 frames, wait 2.1 is 105;
                    // rounding keeps float error from dropping one.
                    frames = (int)Math.Round(Number(1) / Time.deltaTime);
                    break;
                case "button":
                    Input.button = word[1];
                    break;
                case "bump":
                    // The made-up collider joins the scene until the next load.
                    car.SendMessage("OnCollisionEnter", new Collision { gameObject = new GameObject { tag = word[1] } });
                    break;
                case "crash":
                    car.GetComponent<Car>().Crashed();
                    break;
                case "lose":
                    car.GetComponent<Car>().LostObject();
                    break;
                case "park":
                    game play = GameObject.FindGameObjectWithTag("game").GetComponent<game>();
                    if (word[1] == "car")
                    {
                        play.carParked = true;
                    }
                    else
                    {
                        play.trailerParked = true;
                    }
                    break;
                case "move":
                    GameObject.FindGameObjectWithTag("guide").transform.position = new Vector3(Number(1), Number(2), Number(3));
                    break;
                default:
                    if (!Enum.TryParse(word[0], true, out KeyCode key))
                    {
                        Console.WriteLine("Unknown command: " + command);
                    }
                    // An unknown word still runs its frame, with a key value that matches none of
                    // the listed keys.
                    Input.pressed = key;
                    break;
            }
        }
        catch (Exception e)
        {
            // A failed command is reported and its frames still run.
            Console.WriteLine(command + ": " + e.Message);
        }
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
        // Each label reads as style, x and text, for example level 1: tnpark 220.
        return "level " + Application.loadedLevel + ": " + string.Join(", ", GUI.labels);
    }
}
