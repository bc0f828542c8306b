// Stand-in for the Unity engine and the Unity packages that src/ uses (UI, Input System,
// TextMeshPro, Visual Scripting): only the members that src/ and the example host call. It keeps
// the scene's objects and their components, delivers messages such as Start and Update by name,
// loads scenes from its build settings and keeps PlayerPrefs in memory. No rendering, physics,
// animation or asset loading: the example host does the engine's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public readonly Transform transform;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            transform.parent = parent;
            SceneManagement.SceneManager.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Send(component, "Awake", null);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Calls the method of that name, public or private, on every component that has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in components.ToArray())
                Send(component, methodName, value);
        }

        private static void Send(Component component, string methodName, object value)
        {
            var method = component.GetType().GetMethod(methodName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var arguments = method?.GetParameters().Length == 1 ? new[] { value } : null;
            method?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        /// <summary>
        /// Unlike Unity, where a name without a slash finds an object at any depth, here each part
        /// of the path, even a single name, only matches objects under the previous one, starting
        /// from the root.
        /// </summary>
        public static GameObject Find(string path)
        {
            Transform parent = null;
            GameObject found = null;
            foreach (var name in path.Split('/'))
            {
                found = SceneManagement.SceneManager.objects.Find(o => o.name == name && o.transform.parent == parent);
                if (found == null)
                    return null;
                parent = found.transform;
            }
            return found;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 position;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class SpriteRenderer : Behaviour { }

    public class Sprite { }

    public class Collider2D : Component { }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Unity moves the body at the next physics step; here the transform changes at once.
        /// </summary>
        public void MovePosition(Vector2 position) =>
            transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public record struct Vector2(float x, float y)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public record struct Vector3(float x, float y, float z);

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static string GetString(string key) => prefs.TryGetValue(key, out var v) ? (string)v : "";
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Unlike a Unity player build, only the event is raised and the process keeps running; the
        /// host's loop ends on it.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public class SerializeField : Attribute { }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private event Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The build settings: each scene's name and the code that makes its objects.
        public static readonly Dictionary<string, Action> buildSettings = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// Unity finishes loading in the next frame; here the new objects are built and sent Start
        /// before this returns.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!buildSettings.TryGetValue(sceneName, out var build))
            {
                Debug.Log($"Scene '{sceneName}' couldn't be loaded because it is not in the build settings");
                return;
            }
            objects.Clear();
            build();
            foreach (var o in objects.ToArray())
                o.SendMessage("Start");
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object value;
        public InputValue(object value) => this.value = value;
        public T Get<T>() => (T)value;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
        public void SetText(string text) => this.text = text;
    }

    public class TextMeshPro : TMP_Text { }
}

namespace Unity.VisualScripting
{
    public static class HashSetExtensions
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items)
                set.Add(item);
        }
    }
}
