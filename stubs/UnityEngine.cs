// Stand-in for the Unity engine: only the members that the game's scripts and the example call.
// The example (example/Program.cs) does the engine's part: it builds the scenes and runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object o) => o != null;
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => gameObject.rigidbody;
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        // The loaded scene's objects; the example removes them when it loads another level.
        public static List<GameObject> scene = new List<GameObject>();
        private List<Component> components = new List<Component>();
        public string tag;
        public Transform transform = new Transform();

        public GameObject() => scene.Add(this);

        public Rigidbody rigidbody => GetComponent<Rigidbody>();

        public static GameObject FindGameObjectWithTag(string tag) => scene.Find(o => o.tag == tag);

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        // Calls the message on every component that has it, private ones too. As in Unity, an
        // exception in one message is logged and the frame goes on.
        public void SendMessage(string name, params object[] args)
        {
            foreach (Component component in components.ToList())
            {
                Call(component, name, args);
            }
        }

        private static void Call(Component component, string name, params object[] args)
        {
            try
            {
                component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(name + ": " + e.InnerException.Message);
            }
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Transform parent;
    }

    public class Rigidbody : Component
    {
        public Vector3 centerOfMass;
        public bool isKinematic;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    // Unity's own values for the keys used, so (KeyCode)'q' is Q.
    public enum KeyCode
    {
        Escape = 27,
        F = 102,
        Q = 113,
        R = 114,
        F1 = 282
    }

    // The example sets what is pressed in a frame; a press is down and up within that frame.
    public static class Input
    {
        public static KeyCode? pressed;
        public static string button;
        public static bool GetKeyDown(KeyCode key) => pressed == key;
        public static bool GetKeyUp(KeyCode key) => pressed == key;
        public static bool GetButton(string name) => button == name;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => ints.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    // LoadLevel asks for a level; the example builds it after the frame, and ends once quit is set.
    public static class Application
    {
        public static int loadedLevel;
        public static int levelCount;
        public static int? levelToLoad;
        public static bool quit;
        public static void LoadLevel(int level) => levelToLoad = level;
        public static void Quit() => quit = true;
    }

    // Draws nothing: each label is kept as its style, x and text, for the example to print.
    public static class GUI
    {
        public static GUISkin skin;
        public static List<string> labels = new List<string>();
        public static void Label(Rect position, string text, string style) => labels.Add((style + " " + position.x + " " + text).Trim());
    }

    // A blank placeholder: the game's skin art is not here.
    public class GUISkin : Object
    {
    }

    public struct Rect
    {
        public float x;
        public Rect(float x, float y, float width, float height) => this.x = x;
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class HideInInspector : Attribute
    {
    }
}
