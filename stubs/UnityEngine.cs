// Stand-in for the Unity engine, which is not here: only the members that the game calls. It does the engine's
// part on a simulated clock of 60 frames a second: Awake, Start, Update, coroutines, input and 2D hits.
// Host is the player loop that Unity runs itself; the host program calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        private List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
            {
                Host.Wake();
            }
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        /// <summary>
        /// Unlike Unity, which calls Awake as soon as a component is added to an active object,
        /// this stub leaves Awake for the next SetActive(true) or Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        /// <summary>
        /// Only adds the parent offsets, where Unity's also applies the parent's rotation and
        /// scale.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public void StartCoroutine(string methodName, object value = null) => Host.StartCoroutine(this, methodName, value);
        public void StopCoroutine(string methodName) => Host.StopCoroutine(this, methodName);
    }

    public static class Host
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public int frame;
            public float time;
        }
        private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static List<Routine> routines = new List<Routine>();
        private static int frame;

        public static void Reset()
        {
            GameObject.all.Clear();
            routines.Clear();
            frame = 0;
            Time.time = 0;
            Input.Clear();
            Application.quitRequested = false;
        }
        private static object call(MonoBehaviour behaviour, string method, params object[] args)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, ANY);
            return info?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, info.GetParameters().Length == 0 ? null : args, null);
        }
        internal static void Wake()
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                call(behaviour, "Awake");
            }
        }
        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                call(behaviour, "OnApplicationFocus", focus);
            }
        }
        public static void Frame()
        {
            Wake();
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started))
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    call(behaviour, "Update");
                }
            }
            foreach (Routine routine in routines.ToList())
            {
                if (!routine.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                }else if (routines.Contains(routine) && frame >= routine.frame && Time.time >= routine.time)
                {
                    step(routine);
                }
            }
            Input.Clear();
            frame++;
            Time.time += 1f / 60;
        }
        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end;)
            {
                Frame();
            }
        }
        internal static void StartCoroutine(MonoBehaviour owner, string name, object value)
        {
            Routine routine = new Routine { owner = owner, name = name, body = (IEnumerator)call(owner, name, value) };
            routines.Add(routine);
            step(routine);
        }
        internal static void StopCoroutine(MonoBehaviour owner, string name)
        {
            routines.RemoveAll(r => r.owner == owner && r.name == name);
        }
        private static void step(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frame + 1;
            routine.time = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static bool quitRequested;
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "persistent");
        /// <summary>
        /// Only sets the flag that the host loop checks, where Unity ends the player.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class Input
    {
        private static bool mouseDown;
        private static KeyCode key;
        public static Vector3 mousePosition;

        public static bool GetMouseButtonDown(int button) => mouseDown && button == 0;
        public static bool GetKeyDown(KeyCode code) => key == code;
        public static void Click(Vector3 screenPoint)
        {
            mousePosition = screenPoint;
            mouseDown = true;
        }
        public static void Press(KeyCode code)
        {
            key = code;
        }
        internal static void Clear()
        {
            mouseDown = false;
            key = KeyCode.None;
        }
    }

    public enum KeyCode { None, Escape = 27 }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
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
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class Camera : Behaviour
    {
        public static Camera main;
        public float orthographicSize = 5;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>
        /// Camera.main here is the last camera made, not, as in Unity, the enabled camera tagged
        /// MainCamera.
        /// </summary>
        public Camera()
        {
            main = this;
        }
        private float unit => 2 * orthographicSize / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(transform.position.x + (p.x - Screen.width / 2f) * unit,
            transform.position.y + (p.y - Screen.height / 2f) * unit, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3((p.x - transform.position.x) / unit + Screen.width / 2f,
            (p.y - transform.position.y) / unit + Screen.height / 2f, p.z);
    }

    public static class Physics2D
    {
        /// <summary>
        /// Tests a box of the given size around the transform and returns the last match, where
        /// Unity tests the collider's real shape.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 p) => Object.FindObjectsOfType<Collider2D>().LastOrDefault(c => c.enabled
            && Math.Abs(p.x - c.transform.position.x) <= c.size.x / 2 && Math.Abs(p.y - c.transform.position.y) <= c.size.y / 2);
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, unlike Unity, where length is the clip's real
        /// duration.
        /// </summary>
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake;
        public float volume = 1;
        private float? playedAt;

        public bool isPlaying => playedAt != null && (loop || Time.time < playedAt + (clip?.length ?? 0));
        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay)
        {
            playedAt = Time.time + delay;
        }
        public void Stop()
        {
            playedAt = null;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Always returns a new object named after the path's last part, where Unity returns null
        /// if nothing is at the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new() => new T { name = path.Substring(path.LastIndexOf('/') + 1) };
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        public int maxParticles;
        /// <summary>
        /// Does nothing, where Unity starts emitting particles.
        /// </summary>
        public void Play()
        {
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, int> parameters = new Dictionary<string, int>();
        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
