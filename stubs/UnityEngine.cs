// Stand-in for the Unity engine.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static List<Object> live = new();
        static int lastID;
        readonly int id = ++lastID;
        public string name;
        public Object() => live.Add(this);
        public int GetInstanceID() => id;

        public static void Destroy(Object obj)
        {
            // The object leaves the live list at once, and a GameObject takes only its components
            // with it; Unity defers destruction to the end of the frame and also destroys child
            // objects.
            live.Remove(obj);
            if (obj is GameObject go) live.RemoveAll(go.components.Contains);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public new string name => gameObject.name;
        public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public class MonoBehaviour : Component
    {
        public MonoBehaviour(IntPtr intPtr = default) { }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        public int layer;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component
        {
            var type = typeof(T);
            var component = (T)(type.GetConstructor(new[] { typeof(IntPtr) })?.Invoke(new object[] { IntPtr.Zero }) ?? Activator.CreateInstance(type));
            component.gameObject = this;
            components.Add(component);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        public Vector3 position;
        /// <summary>
        /// These axes are fixed here, while Unity derives them from the rotation.
        /// </summary>
        public Vector3 forward = new(0, 0, 1);
        public Vector3 right = new(1, 0, 0);
        public Transform parent;
        public Transform root => parent?.root ?? this;

        public void SetParent(Transform p) => (parent = p).children.Add(this);
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero => new();
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt(Dot(a - b, a - b));
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        public static float RandomRange(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min);
    }

    public static class Time
    {
        public static float time, deltaTime = 0.02f;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// Every collider counts as a 0.5 m sphere around its position, with no layer filter; Unity
        /// tests the real shape and skips the Ignore Raycast layer by default.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            direction = direction * (1 / Vector3.Distance(direction, Vector3.zero));
            hit = default;
            float nearest = float.MaxValue;
            foreach (var c in Resources.FindObjectsOfTypeAll<Collider>())
            {
                var to = c.transform.position - origin;
                float along = Vector3.Dot(to, direction);
                if (along >= 0 && along < nearest && Vector3.Distance(to, direction * along) <= 0.5f)
                    (nearest, hit.collider) = (along, c);
            }
            return hit.collider != null;
        }
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        /// <summary>
        /// Velocity changes at once and the body never moves; Unity applies the force in its
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force * (Time.deltaTime / mass);
    }

    public class LineRenderer : Component
    {
        public Material material;
        public float widthMultiplier;
        public Vector3[] positions;
        public void SetPositions(Vector3[] points) => positions = points;
    }

    public class Material : Object { }

    public class AudioSource : Component
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() => Object.live.OfType<T>().ToArray();
    }

    public class WaitForFixedUpdate { }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class UnityEvent<T0, T1, T2>
    {
        Action<T0, T1, T2> listeners;
        public void AddListener(Action<T0, T1, T2> call) => listeners += call;
        public void RemoveListener(Action<T0, T1, T2> call) => listeners -= call;
        public void Invoke(T0 a, T1 b, T2 c) => listeners?.Invoke(a, b, c);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
