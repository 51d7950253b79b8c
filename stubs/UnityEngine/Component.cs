// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components whose messages
// (Awake, Start, Update, ...) are found by name and run by the Host's frames.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        [NonSerialized] internal bool awoken, started, cached;
        [NonSerialized] internal Action update, lateUpdate;

        internal void Attach(GameObject go) { owner = go; }

        public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner == null) base.name = value; else owner.name = value; } }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string t) { return owner.CompareTag(t); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Host.StopCoroutine(routine); }
        public void StopAllCoroutines() { Host.StopAllCoroutines(this); }

        /// <summary>
        /// When its time comes, a name with no matching method is dropped without a message; Unity
        /// logs an error that the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time) { Host.Invoke(this, methodName, time); }
        public void CancelInvoke() { Host.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
