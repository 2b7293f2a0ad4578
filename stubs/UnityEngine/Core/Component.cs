// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the Unity engine is not part of this
// project): components on a GameObject; MonoBehaviour messages and coroutines run by the stand-in's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject?.transform; } }
        public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { _gameObject.GetComponentsInChildren(includeInactive, result); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false) { return _gameObject.GetComponentInParent(type, includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject != null) Player.Refresh(_gameObject);
            }
        }
        internal void SetEnabledSilently(bool value) { _enabled = value; }
        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// This stub's MonoBehaviour offers coroutines but none of Unity's Invoke, InvokeRepeating,
    /// CancelInvoke or IsInvoking methods.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        // Life-cycle state kept by the player loop.
        internal bool _awoken, _onEnableCalled, _started, _startQueued;


        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Player.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            IEnumerator routine = Player.InvokeForEnumerator(this, methodName, value);
            if (routine == null) return null;
            if (_gameObject == null || !_gameObject.activeInHierarchy) return null;
            return Player.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { Player.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Player.StopCoroutines(this, c => c.Runs(routine)); }
        public void StopCoroutine(string methodName) { Player.StopCoroutines(this, c => c._methodName == methodName); }
        public void StopAllCoroutines() { Player.StopCoroutines(this, c => true); }

    }
}
