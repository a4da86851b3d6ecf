// Stand-in for the engine's object model: objects, components, the hierarchy, waking and cloning.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var clones = new Dictionary<Object, Object>();
            var copy = ((original as Component)?.gameObject ?? original as GameObject).Clone(clones);

            foreach (var pair in clones.Where(pair => pair.Key is MonoBehaviour))
            {
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    // This stub copies every instance field of a MonoBehaviour, private ones too,
                    // and gives each event a new empty instance; Unity copies only serialized
                    // fields.
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(pair.Key);
                        if (value is UnityEventBase)
                            value = Activator.CreateInstance(value.GetType());
                        else if (value is Object reference && clones.TryGetValue(reference, out var clone))
                            value = clone;
                        field.SetValue(pair.Value, value);
                    }
                }
            }

            copy.transform.parent = parent;
            // Only Awake is sent here, where Unity also calls OnEnable on each active behaviour of
            // the clone.
            copy.Wake();
            return (T)clones[original];
        }

        public static void Destroy(Object obj)
        {
            // Here destruction takes effect at once and OnDestroy is never called; Unity waits
            // until the current frame's update ends and then calls OnDestroy.
            obj.destroyed = true;
            if (!(obj is GameObject gameObject))
                return;

            gameObject.transform.parent = null;
            foreach (var descendant in gameObject.Descendants(true))
            {
                GameObject.all.Remove(descendant);
                descendant.destroyed = true;
                descendant.components.ForEach(component => component.destroyed = true);
            }
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return GameObject.all.Where(gameObject => includeInactive || gameObject.activeInHierarchy)
                .Select(gameObject => gameObject.GetComponent<T>())
                .FirstOrDefault(component => component != null);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // The Transform is kept outside the component list, so GetComponent<Transform>() gives
            // null in this stub, unlike Unity, which returns it.
            transform = new Transform { gameObject = this };
            all.Add(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;

            activeSelf = value;
            // Switching an object on only runs Awake; this stub sends no OnEnable or OnDisable,
            // unlike Unity.
            Wake();
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Descendants(includeInactive).SelectMany(gameObject => gameObject.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var current = transform; current != null; current = current.parent)
            {
                var component = current.gameObject.GetComponent<T>();
                if (component != null)
                    return component;
            }

            return default;
        }

        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;

            yield return this;
            foreach (var child in transform.children.ToArray())
            {
                foreach (var descendant in child.gameObject.Descendants(includeInactive))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Runs Awake once on each behaviour that has become active in hierarchy, parents before
        /// children, skipping whatever an earlier Awake has switched off.
        /// </summary>
        internal void Wake()
        {
            foreach (var component in components.ToArray())
            {
                if (activeInHierarchy && component is MonoBehaviour behaviour && !behaviour.awake)
                {
                    behaviour.awake = true;
                    behaviour.Call("Awake");
                }
            }

            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                    child.gameObject.Wake();
            }
        }

        internal GameObject Clone(Dictionary<Object, Object> clones)
        {
            // The clone keeps the original's name, where Unity appends (Clone) to it.
            var copy = new GameObject(name) { activeSelf = activeSelf };
            clones[this] = copy;
            clones[transform] = copy.transform;
            foreach (var component in components)
                clones[component] = copy.AddComponent(component.GetType());
            foreach (var child in transform.children)
                child.gameObject.Clone(clones).transform.parent = copy.transform;
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public new string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake;

        /// <summary>
        /// Calls a message method such as Awake or Update by name, logging what it throws.
        /// </summary>
        internal void Call(string message)
        {
            try
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
