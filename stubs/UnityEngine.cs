// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking), not the engine: objects, components, frames, rotation, message bytes.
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
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Takes effect at once and calls OnDestroy inside the call; Unity delays the destruction
        /// until after the current update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o)
            {
                return;
            }
            o.destroyed = true;
            if (o is GameObject gameObject)
            {
                foreach (var component in gameObject.components.ToArray())
                {
                    Destroy(component);
                }
            }
            if (o is MonoBehaviour behaviour)
            {
                behaviour.gameObject.components.Remove(behaviour);
                MonoBehaviour.live.Remove(behaviour);
                behaviour.routines.Clear();
                behaviour.Call("OnDestroy");
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            MonoBehaviour.live.Add(component);
            component.Call("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;

        /// <summary>
        /// Only records the parent and does not move position with it, while in Unity a child moves
        /// with its parent.
        /// </summary>
        public void SetParent(Transform parent) => this.parent = parent;
    }

    public class Canvas : MonoBehaviour
    {
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal readonly List<(float due, int frame, IEnumerator routine)> routines = new List<(float, int, IEnumerator)>();
        internal bool started;

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        public void Invoke(string methodName, float time) => StartCoroutine(CallLater(methodName, time));

        private IEnumerator CallLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Call(methodName);
        }

        // Runs the routine up to its first wait, as the engine does.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f), Time.frameCount, routine));
            }
        }

        internal void RunRoutines()
        {
            foreach (var entry in routines.ToArray())
            {
                if (this && entry.due <= Time.time && entry.frame < Time.frameCount)
                {
                    routines.Remove(entry);
                    StartCoroutine(entry.routine);
                }
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        /// <summary>
        /// A writable field here, advanced only by RunFrame; Unity's Time.time is read-only and
        /// driven by the engine.
        /// </summary>
        public static float time;
        public static float timeScale = 1f;
        internal static int frameCount;

        // Stand-in only: runs one frame of the given length (Start, Update, then what is due).
        public static void RunFrame(float step)
        {
            time += step * timeScale;
            frameCount++;
            foreach (var behaviour in MonoBehaviour.live.ToArray())
            {
                if (behaviour && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                if (behaviour)
                {
                    behaviour.Call("Update");
                }
            }
            foreach (var behaviour in MonoBehaviour.live.ToArray())
            {
                behaviour.RunRoutines();
            }
        }
    }

    public static class Resources
    {
        // No assets here: a prefab is a blank object named after its path.
        public static T Load<T>(string path) where T : Object => new GameObject(path) as T;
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

        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    // Kept as Euler degrees: a vector turns about z, then x, then y.
    public struct Quaternion
    {
        private readonly float x, y, z;

        private Quaternion(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Quaternion Euler(float x, float y, float z) => new Quaternion(x, y, z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Turn(ref v.x, ref v.y, q.z);
            Turn(ref v.y, ref v.z, q.x);
            Turn(ref v.z, ref v.x, q.y);
            return v;
        }

        private static void Turn(ref float a, ref float b, float degrees)
        {
            var cos = (float)Math.Cos(degrees * Math.PI / 180.0);
            var sin = (float)Math.Sin(degrees * Math.PI / 180.0);
            var turned = a * cos - b * sin;
            b = a * sin + b * cos;
            a = turned;
        }
    }
}

namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader)
        {
        }

        public virtual void Serialize(NetworkWriter writer)
        {
        }
    }

    public class NetworkWriter : BinaryWriter
    {
        public NetworkWriter() : base(new MemoryStream())
        {
        }

        public byte[] ToArray() => ((MemoryStream)BaseStream).ToArray();
    }

    public class NetworkReader : BinaryReader
    {
        public NetworkReader(byte[] buffer) : base(new MemoryStream(buffer))
        {
        }
    }
}
