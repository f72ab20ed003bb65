// Stand-in for the Unity engine (its 4.x API), which can't run outside its player: only the members
// that the game's scripts call, and what the start and the tests need to play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of all engine objects. A destroyed object converts to false.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return o != null && !o.destroyed;
        }

        public static Object Instantiate(Object original)
        {
            return Copy(original, null, default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Copy(original, position, rotation);
        }

        /// <summary>
        /// Copies the whole hierarchy into the scene, places it, then wakes every copied component.
        /// Returns the copy of what was given: the object, its transform or its component.
        /// </summary>
        private static Object Copy(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            List<Component> made = new List<Component>();
            GameObject copy = source.CopyTree(null, made);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            foreach (Component c in made)
                Scene.Send(c, "Awake");
            if (original is GameObject)
                return copy;
            return copy.components[source.components.IndexOf((Component)original)];
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            Scene.doomed.Add(new KeyValuePair<Object, double>(obj, Scene.now + t));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Looks at this object first, then its children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null)
                    found = child.GetComponentInChildren<T>();
            return found;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield at once; a WaitForSeconds resumes it after that much
        /// simulated time, anything else on the next frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Scene.Resume(this, routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;

        public GameObject(string name)
        {
            this.name = name;
            Attach(transform);
            Scene.objects.Add(this);
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        /// <summary>
        /// In the scene: not destroyed, and not part of a prefab.
        /// </summary>
        internal bool inScene
        {
            get
            {
                Transform root = transform;
                while (root.parent != null)
                    root = root.parent;
                return !destroyed && !root.gameObject.asset;
            }
        }

        /// <summary>
        /// Awake runs at once where the object is in the scene.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (inScene)
                Scene.Send(component, "Awake");
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T)
                    return (T)c;
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Scene.objects.FindAll(o => o.inScene && o.tag == tag).ToArray();
        }

        /// <summary>
        /// A copy of this object and its children. Each copied component is a new instance with the
        /// public fields copied, so private fields get their initialisers.
        /// </summary>
        internal GameObject CopyTree(Transform parent, List<Component> made)
        {
            GameObject copy = new GameObject(name);
            copy.tag = tag;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components.GetRange(1, components.Count - 1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(n, f.GetValue(c));
                copy.Attach(n);
                made.Add(n);
            }
            foreach (Transform child in transform.children)
                child.gameObject.CopyTree(copy.transform, made);
            return copy;
        }

        /// <summary>
        /// Leaves the scene with its children.
        /// </summary>
        internal void Remove()
        {
            destroyed = true;
            foreach (Component c in components)
                c.destroyed = true;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Remove();
            transform.parent = null;
            Scene.objects.Remove(this);
        }
    }

    /// <summary>
    /// Position and rotation relative to the parent; the parent's scale does not pass to children.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        internal Transform()
        {
        }

        /// <summary>
        /// Keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null)
                    value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        /// <summary>
        /// A direct child by name, or null.
        /// </summary>
        public Transform FindChild(string name)
        {
            return children.Find(c => c.name == name);
        }
    }
}
