// Stand-in for the Unity engine: objects, components, the scene, prefabs and the frame loop that the
// host drives. Only what the game's scripts and its host call; not the engine.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Copies the whole hierarchy of the original into the scene; references inside the copy point
        /// at the copy, others stay. Returns the copy of what it was given.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = GameObject.Copy(original as GameObject ?? (original as Component).gameObject, map);
            foreach (var component in map.Values.OfType<Component>())
            {
                component.Remap(map);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var behaviour in map.Values.OfType<Behaviour>())
            {
                behaviour.Send("Awake");
            }
            return (T)map[original];
        }

        public static void Destroy(GameObject obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            foreach (var child in obj.transform.children.ToList())
            {
                Destroy(child.gameObject);
            }
            obj.transform.parentTransform?.children.Remove(obj.transform);
            // The object goes at once, children first, and OnDestroy runs now. Unity waits until
            // the end of the frame.
            obj.destroyed = true;
            GameObject.scene.Remove(obj);
            foreach (var component in obj.components)
            {
                component.destroyed = true;
                (component as Behaviour)?.Send("OnDestroy");
            }
        }

        public static T FindObjectOfType<T>() where T : Object => GameObject.Live<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new();
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Adds the component and runs its Awake at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            component.Send("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Calls the named method on each behaviour of this object that has it, while the object lives.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no behaviour has is skipped silently. Unity's SendMessage logs an
            // error for a message with no receiver by default.
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
            {
                if (!destroyed)
                {
                    behaviour.Send(methodName, value);
                }
            }
        }

        internal static List<T> Live<T>() => scene.SelectMany(g => g.components).OfType<T>().ToList();

        internal static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name. Unity appends "(Clone)".
            var copy = new GameObject(original.name);
            copy.components.Clear();
            map[original] = copy;
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseCopy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            copy.transform.children = original.transform.children.Select(t => Copy(t.gameObject, map).transform).ToList();
            return copy;
        }

        internal void Hide()
        {
            scene.Remove(this);
            transform.children.ForEach(t => t.gameObject.Hide());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal object MemberwiseCopy() => MemberwiseClone();

        internal void Remap(Dictionary<Object, Object> map)
        {
            for (var type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(this) is Object value && map.TryGetValue(value, out var copy))
                    {
                        field.SetValue(this, copy);
                    }
                }
            }
        }

        internal void Send(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Parent rotation is ignored, so the world position is just the sum of local
            // positions. Unity rotates the local position by the parent.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Vector3 right => new Vector3(System.MathF.Cos(rotation.angle / Mathf.Rad2Deg), System.MathF.Sin(rotation.angle / Mathf.Rad2Deg), 0.0f);

        /// <summary>
        /// Keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public Transform FindChild(string childName) => children.Find(t => t.gameObject.name == childName);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_prefabs = new();

        public static T Load<T>(string path) where T : Object => s_prefabs.GetValueOrDefault(path) as T;

        /// <summary>
        /// Host side: keeps a prefab, with its children, out of the scene under its path.
        /// </summary>
        public static void Add(string path, GameObject prefab)
        {
            prefab.Hide();
            s_prefabs[path] = prefab;
        }
    }

    /// <summary>
    /// The engine's player loop; the host makes one call of Frame per frame.
    /// </summary>
    public static class Engine
    {
        public static void NewScene()
        {
            GameObject.scene.Clear();
            Physics2D.s_touching.Clear();
            Input.Hold();
            Input.Hold();
            Application.hasQuit = false;
            Time.frameCount = 0;
        }

        /// <summary>
        /// Runs one frame of 0.02 s with the given keys held.
        /// </summary>
        public static void Frame(params KeyCode[] held)
        {
            Input.Hold(held);
            var behaviours = GameObject.Live<Behaviour>();
            // Start, FixedUpdate and Update also run on disabled behaviours, since only destroyed
            // ones are skipped. Unity skips disabled behaviours.
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            behaviours.ForEach(b => Call(b, "FixedUpdate"));
            Physics2D.Step();
            behaviours.ForEach(b => Call(b, "Update"));
            GameObject.Live<Animation>().ForEach(a => a.Advance());
            GameObject.Live<ParticleSystem>().ForEach(p => p.time += Time.deltaTime);
            Time.frameCount++;
        }

        private static void Call(Behaviour behaviour, string methodName)
        {
            if (!behaviour.destroyed)
            {
                behaviour.Send(methodName);
            }
        }
    }
}
