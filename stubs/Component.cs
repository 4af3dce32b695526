// Stand-in of the Unity engine (see README.md, "The stand-ins"): Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        /// <summary>Called once the component is on its object, before any Awake.</summary>
        internal virtual void OnAttached() { }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set => enabledValue = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            World.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        /// <summary>Stops the running coroutine driven by this very enumerator, if there is one.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in World.coroutines.Where(c => c.owner == this && c.routine == routine).ToList()) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in World.coroutines.Where(c => c.owner == this).ToList()) co.Stop();
        }

        /// <summary>Calls the named method of this behaviour after the delay, in scaled time.</summary>
        public void Invoke(string methodName, float time)
        {
            World.invokes.Add((this, methodName, Time.time + time));
        }
    }
}
