/*
 * Runs a timed driving level: Car reacts to player input and collisions, and game counts down the
 * clock, decides when the level ends and draws the on-screen status. Car finds game by tag in
 * Start, and game finds Car in Awake, so each holds a reference to the other. Car takes 60 seconds
 * off game.timeLeft on each obstacle bump and passes crashes and lost cargo to game. game keeps
 * the public flags carParked, trailerParked and connected, and once the level is won or lost it
 * waits timerDelay seconds before reloading the level or loading the next one.
 */
using System;
using UnityEngine;

[Serializable]
public class Car : MonoBehaviour
{
    public float maxAngle;
    public float maxTorque;
    public int brakeTorque;
    [HideInInspector]
    public float wheelAngle;
    public float turnSpeed;

    [HideInInspector]
    public bool lostObj;
    [HideInInspector]
    public bool crashed;
    [HideInInspector]
    public bool outOfTime;
    [HideInInspector]
    public bool clear;

    [HideInInspector]
    public game gameScript;

    public virtual void Start()
    {
        // Puts the centre of mass 0.05 units below the body's origin, which makes the car less
        // likely to tip over.
        rigidbody.centerOfMass = new Vector3(0, -0.05f, 0);
        // Needs an object tagged "game" that carries a game component; if the tag is missing, the
        // call chain throws here.
        gameScript = GameObject.FindGameObjectWithTag("game").GetComponent<game>();
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void Update()
    {
        if (CFInput.GetKeyDown(KeyCode.F))
        {
            // A level without a trailer has no "guide" (or "hook") to hitch, so F does nothing there.
            GameObject guide = GameObject.FindGameObjectWithTag("guide");
            GameObject hook = GameObject.FindGameObjectWithTag("hook");
            if (!guide || !hook)
            {
                return;
            }
            // Hitching or unhitching only works while the guide and hook are less than 0.3 units
            // apart.
            float distanceBetween = Vector3.Distance(guide.transform.position, hook.transform.position);
            if (distanceBetween < 0.3f)
            {
                // A kinematic guide counts as already attached, so F switches between connecting
                // and disconnecting the trailer.
                if (!guide.rigidbody.isKinematic)
                {
                    guide.GetComponent<Guide>().MakeConnection();
                }
                else
                {
                    guide.GetComponent<Guide>().DisconnectTrailer();
                }
            }
        }
    }

    public virtual void OnCollisionEnter(Collision col)
    {
        string tag = col.gameObject.tag;

        // Each hit on a listed obstacle costs 60 seconds, even if several hits come close
        // together. timeLeft can drop below zero this way: 45 becomes -15, and on the next frame
        // game.Update sets it to 0 and ends the level.
        if (tag == "cone" ||
           tag == "baricade" ||
           tag == "crate" ||
           tag == "fence" ||
           tag == "pole" ||
           tag == "wall" ||
           tag == "block" ||
           tag == "pipe")
        {
            ScoreFlash.Push("Bump");
            ScoreFlash.Push("-60 Seconds");
            gameScript.timeLeft = gameScript.timeLeft - 60;
        }
    }

    /// <summary>
    /// Crashed and LostObject pass the event on to game, while OutOfTime and Clear only set a flag
    /// because game itself calls them.
    /// </summary>
    public virtual void Crashed()
    {
        crashed = true;
        gameScript.Crashed();
    }

    public virtual void LostObject()
    {
        lostObj = true;
        gameScript.CargoLost();
    }

    public virtual void OutOfTime()
    {
        outOfTime = true;
    }

    public virtual void Clear()
    {
        clear = true;
    }
}

[Serializable]
public class game : MonoBehaviour
{
    /// <summary>
    /// restartLevel and nextLevel choose what happens when the delay timer runs out, and setTimer
    /// starts that timer.
    /// </summary>
    private bool restartLevel;
    private bool nextLevel;
    private bool setTimer;
    private float timer;
    public float timerDelay;
    /// <summary>
    /// Turned off by every end-of-level method so the clock stops counting.
    /// </summary>
    private bool runTimer = true;
    public float timeLeft;
    private int min;
    private int sec;
    public GUISkin skin;

    private bool outOfTime;
    private bool crashed;
    private bool cargoLost;

    private GameObject trailerObject;
    private GameObject carObject;
    public bool carParked;
    public bool trailerParked;
    private Car carScript;
    private bool isTrailer;
    public bool connected;
    private bool help;
    public string messageOOT;
    public string messageFL;

    /// <summary>
    /// Done in Awake so carScript is already set when Update or OutOfTime first use it.
    /// </summary>
    public virtual void Awake() => carScript = GameObject.FindGameObjectWithTag("Car").GetComponent<Car>();

    public virtual void Start()
    {
        GameObject trailer = GameObject.FindGameObjectWithTag("trailer");
        if (trailer)
        {
            isTrailer = true;
        }
        messageOOT = "Out of Time! Get yourself together!";
        messageFL = "Great Job! Embrace yourself for another task!";
    }

    public virtual void Update()
    {
        // The display values are taken before this frame's subtraction, so the shown time is one
        // frame behind. For example, 125.7 gives min 2 and sec 5.
        min = (int)(timeLeft / 60);
        sec = (int)(timeLeft % 60);
        if (runTimer)
        {
            if (timeLeft > 0)
            {
                timeLeft = timeLeft - Time.deltaTime;
                // With the NoTimeLimit preference set to 1, the clock goes back to 120 every
                // frame, so it never runs out.
                if (PlayerPrefs.GetInt("NoTimeLimit") == 1)
                {
                    timeLeft = 120;
                }
            }
            else
            {
                // runTimer becomes false inside OutOfTime, so this branch runs only once.
                timeLeft = 0;
                OutOfTime();
            }
        }

        if (setTimer)
        {
            // Counts up to timerDelay and then does the queued action. restartLevel is checked
            // first, so a failure wins over a level that was also completed.
            if (timer < timerDelay)
            {
                timer += Time.deltaTime;
            }
            else if (timer >= timerDelay)
            {
                timer = 0;
                if (restartLevel)
                {
                    RestartLevel();
                }
                else if (nextLevel)
                {
                    LoadNewLevel();
                }
            }
        }
        // Trailer levels need both the car and the trailer parked. Other levels only need the car
        // parked.
        if (isTrailer)
        {
            if (carParked && trailerParked)
            {
                NextLevel();
            }
        }
        else if (carParked)
        {
            NextLevel();
        }
        // R reloads the level at once, without waiting for the delay timer.
        if (CFInput.GetKeyDown(KeyCode.R))
        {
            RestartLevel();
        }
        // F1 turns the help overlay on or off. It uses Input, not CFInput.
        if (Input.GetKeyUp(KeyCode.F1))
        {
            if (help == true)
            {
                help = false;
            }
            else
            {
                help = true;
            }
        }
    }

    // Methods define game function
    public virtual void OutOfTime()
    {
        outOfTime = true;
        setTimer = true;
        restartLevel = true;
        runTimer = false;
        carScript.OutOfTime();
    }

    public virtual void CargoLost()
    {
        cargoLost = true;
        setTimer = true;
        restartLevel = true;
        runTimer = false;
    }

    public virtual void Crashed()
    {
        crashed = true;
        setTimer = true;
        restartLevel = true;
        runTimer = false;
    }

    public virtual void NextLevel()
    {
        nextLevel = true;
        setTimer = true;
        runTimer = false;
        carScript.Clear();
    }

    /// <summary>
    /// Reloads the current scene by its build index.
    /// </summary>
    public virtual void RestartLevel() => Application.LoadLevel(Application.loadedLevel);

    /// <summary>
    /// Wraps around to scene 0 after the last scene. For example, with levelCount 5 and current
    /// scene 4, highest is 4, so scene 0 loads; from scene 3, scene 4 loads.
    /// </summary>
    public virtual void LoadNewLevel()
    {
        int highest = Application.levelCount;
        int current = Application.loadedLevel;
        highest--;
        if (current < highest)
        {
            Application.LoadLevel(current + 1);
        }
        else
        {
            Application.LoadLevel(0);
        }
    }

    public virtual void OnGUI()
    {
        GUI.skin = skin;
        string msg = FormatTime();
        // The time label and the parking labels share the same row at one third of the screen
        // height.
        GUI.Label(new Rect(10, Screen.height / 3, Screen.width / 2, Screen.height / 7), msg, "time");
        if (!carParked)
        {
            GUI.Label(new Rect(10, Screen.height / 3, 178, 30), string.Empty, "cnpark");
        }
        else
        {
            GUI.Label(new Rect(10, Screen.height / 3, 178, 30), string.Empty, "cpark");
        }
        if (isTrailer)
        {
            // The trailer status label moves from x 220 to x 178 while the trailer is connected.
            if (connected)
            {
                if (!trailerParked)
                {
                    GUI.Label(new Rect(178, Screen.height / 3, 217, 30), string.Empty, "tnpark");
                }
                else
                {
                    GUI.Label(new Rect(178, Screen.height / 3, 217, 30), string.Empty, "tpark");
                }
            }
            else
            {
                if (!trailerParked)
                {
                    GUI.Label(new Rect(220, Screen.height / 3, 217, 30), string.Empty, "tnpark");
                }
                else
                {
                    GUI.Label(new Rect(220, Screen.height / 3, 217, 30), string.Empty, "tpark");
                }
            }

        }
        // Only one failure message shows, in this order: crashed, then out of time, then cargo
        // lost.
        if (crashed)
        {
            GUI.Label(new Rect(Screen.width / 3, Screen.height / 3, Screen.width / 3, Screen.height / 3), string.Empty, "crashed");
        }
        else if (outOfTime)
        {
            if (messageOOT != string.Empty)
            {
                ScoreFlash.Push(messageOOT);
            }
            // The message is cleared after its first push, so the flash happens once even though
            // OnGUI runs several times per frame.
            messageOOT = string.Empty;
        }
        else if (cargoLost)
        {
            GUI.Label(new Rect(Screen.width / 3, Screen.height / 3, Screen.width / 3, Screen.height / 3), string.Empty, "cargolost");
        }
        if (nextLevel)
        {
            if (messageFL != string.Empty)
            {
                ScoreFlash.Push(messageFL);
            }
            messageFL = string.Empty;
        }
        // The help overlay is drawn last, so it sits on top of the other labels.
        if (!help) return;
        GUI.Label(new Rect(10, 10, 522, 365), string.Empty, "help");
    }

    /// <summary>
    /// Pads minutes and seconds to two digits each. For example, min 3 and sec 7 give "03:07", and
    /// min 12 gives "12:07".
    /// </summary>
    public virtual string FormatTime()
    {
        string formattedTime;
        if (min < 10)
        {
            formattedTime = "0" + min.ToString() + ":";
        }
        else
        {
            formattedTime = min.ToString() + ":";
        }
        if (sec < 10)
        {
            formattedTime = formattedTime + "0" + sec.ToString();
        }
        else
        {
            formattedTime = formattedTime + sec.ToString();
        }
        return formattedTime;
    }
}
