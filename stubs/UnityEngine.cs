// A plain stand-in of the Unity engine, not the engine: only the types and members that this
// project's scripts and its start call, written from those callers. There is no renderer and no
// sound device, and the world is a flat floor at y = 0. Engine.RunFrame plays one frame of the
// engine's loop with the keys the host says are held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A point or direction in space.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;   // A zero vector stays zero

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    /// <summary>
    /// A 2D value, as the mouse wheel's turn.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Mathf
    {
        /// <summary>
        /// Moves current toward target over one step as a critically damped spring that settles in
        /// about smoothTime. A smoothTime of 0 lands on the target in this step.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            if (smoothTime <= 0)
            {
                currentVelocity = 0;
                return target;
            }
            float omega = 2 / smoothTime;                                           // Spring rate
            float step = Time.deltaTime;
            float offset = current - target;
            float slope = currentVelocity + omega * offset;
            float decay = (float)Math.Exp(-omega * step);
            currentVelocity = (currentVelocity - omega * slope * step) * decay;
            return target + (offset + slope * step) * decay;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }                             // Seconds since the scene started, at this frame
        public static float deltaTime => 0.02f;                                     // Every frame is one fixed step
    }

    public enum KeyCode
    {
        None, Space, LeftShift, LeftControl, W, A, S, D, Alpha1, Alpha2, Mouse1
    }

    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();              // Keys held in this frame
        private static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();        // Keys held in the frame before

        public static Vector2 mouseScrollDelta { get; private set; }                // How far the wheel turned in this frame

        internal static void SetFrame(IEnumerable<KeyCode> keys, float scroll)
        {
            heldBefore = held;
            held = new HashSet<KeyCode>(keys);
            mouseScrollDelta = new Vector2(0, scroll);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);

        public static float GetAxis(string axisName)
        {
            return axisName switch
            {
                "Horizontal" => Axis(KeyCode.D, KeyCode.A),
                "Vertical" => Axis(KeyCode.W, KeyCode.S),
                _ => throw new ArgumentException("No input axis " + axisName),
            };
        }

        private static float Axis(KeyCode positive, KeyCode negative) => (GetKey(positive) ? 1 : 0) - (GetKey(negative) ? 1 : 0);
    }

    /// <summary>
    /// An object of the scene and the components on it.
    /// </summary>
    public class GameObject
    {
        internal readonly List<Component> components = new List<Component>();

        public string name;
        public Transform transform { get; }
        public bool activeInHierarchy { get; private set; } = true;                 // Nothing is parented here, so it is the object's own state

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeInHierarchy = value;
            if (!value)
            {
                foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
                    behaviour.StopAllCoroutines();                                  // An inactive object runs no coroutines
            }
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Vector3 right => Vector3.right;                                      // Nothing here rotates a transform
        public Vector3 forward => Vector3.forward;
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its first yield now and resumes it at the end of later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                Engine.coroutines.Add((this, routine));
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.RemoveAll(coroutine => coroutine.owner == this);
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class WaitForSeconds
    {
        internal readonly float until;                                              // Time.time at which the wait is over

        public WaitForSeconds(float seconds)
        {
            until = Time.time + seconds;
        }
    }

    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        private Vector3? movedPosition;                                             // MovePosition waits for the next physics step

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void MovePosition(Vector3 position)
        {
            movedPosition = position;
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force * (1 / mass);                                         // An impulse changes the momentum at once
        }

        /// <summary>
        /// One physics step: the pending move, gravity, then the collider's bottom kept on the floor.
        /// </summary>
        internal void Step(float step)
        {
            position = movedPosition ?? position;
            movedPosition = null;
            velocity.y -= 9.81f * step;
            position += velocity * step;
            CapsuleCollider capsule = GetComponent<CapsuleCollider>();
            if (capsule != null && position.y < capsule.bounds.extents.y)
            {
                position = new Vector3(position.x, capsule.bounds.extents.y, position.z);
                velocity.y = Math.Max(velocity.y, 0);
            }
        }
    }

    public class CapsuleCollider : Component
    {
        public float height = 2;
        public Bounds bounds => new Bounds { extents = new Vector3(0, height / 2, 0) };
    }

    public struct Bounds
    {
        public Vector3 extents;
    }

    public struct LayerMask
    {
    }

    public static class Physics
    {
        /// <summary>
        /// Casts a ray against the floor, the plane y = 0, the only thing in this world.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            float drop = -direction.normalized.y;                                   // How far the ray falls per unit of its length
            return drop > 0 && origin.y >= 0 && origin.y <= drop * maxDistance;
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class Header : Attribute
    {
        public Header(string header)
        {
        }
    }

    public class Tooltip : Attribute
    {
        public Tooltip(string tooltip)
        {
        }
    }

    /// <summary>
    /// The engine's loop over the scene, every GameObject made since the last Reset.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour owner, IEnumerator routine)>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// Empties the scene and starts time and input again.
        /// </summary>
        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            started.Clear();
            Time.time = 0;
            Input.SetFrame(new KeyCode[0], 0);
        }

        /// <summary>
        /// Runs one frame with these keys held and the wheel turned this far: FixedUpdate, the
        /// physics step, Update, then the coroutines whose wait is over.
        /// </summary>
        public static void RunFrame(IEnumerable<KeyCode> keys, float scroll)
        {
            Input.SetFrame(keys, scroll);
            Send("FixedUpdate");
            foreach (Rigidbody body in scene.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToList())
                body.Step(Time.deltaTime);
            Send("Update");
            foreach ((MonoBehaviour owner, IEnumerator routine) coroutine in coroutines.ToList())
            {
                bool waiting = coroutine.routine.Current is WaitForSeconds wait && Time.time < wait.until;
                if (!waiting && coroutines.Contains(coroutine) && !coroutine.routine.MoveNext())
                    coroutines.Remove(coroutine);
            }
            Time.time += Time.deltaTime;
        }

        /// <summary>
        /// Calls the message on each behaviour of an active object, after its Start the first time.
        /// </summary>
        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.gameObject.activeInHierarchy)
                    continue;
                if (started.Add(behaviour))
                    Call(behaviour, "Start");
                Call(behaviour, message);
            }
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI text; here only so that the UI namespace exists.
    /// </summary>
    public class Text : Component
    {
    }
}
