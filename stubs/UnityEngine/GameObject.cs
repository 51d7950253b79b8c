// Stand-in for UnityEngine.GameObject: a named holder of components in a transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPlaceholder;
        internal bool isAsset;
        bool active = true;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken here; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform unless
            // the object is a UI element.
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            if (live) { scene = SceneManager.LoadingScene; Host.Register(this); }
            else isAsset = true;
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Host.ActiveBehaviours(this);
            active = value;
            Host.ActivationChanged(this, before);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return Host.AddComponent(this, type, true); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            // On a placeholder object a missing component is made and returned here; Unity's
            // GetComponent never adds a component and returns null.
            if (isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return Placeholder.AddTo(this, type);
            return null;
        }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Hierarchy(this, includeInactive))
                foreach (var c in go.components) if (c is T t) return t;
            if (isPlaceholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
                return (T)(object)Placeholder.AddTo(this, typeof(T));
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Hierarchy(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy && !root.isAsset) yield break;
            yield return root;
            foreach (var child in root.transform.children.ToArray())
                foreach (var g in Hierarchy(child.gameObject, includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Host.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var go in Hierarchy(this, false).ToArray()) any |= Host.Send(go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name)
        {
            // Only names are compared here; Unity treats a name containing '/' as a path through
            // the hierarchy.
            return Host.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
