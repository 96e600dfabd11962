// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups, messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A part of a GameObject.</summary>
	public partial class Component : Object
	{
		internal GameObject _gameObject;
		internal bool _awake;
		internal bool _started;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public bool CompareTag(string tag_) { return _gameObject.tag == tag_; }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type_) { return _gameObject.GetComponent(type_); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive_) { return _gameObject.GetComponentsInChildren<T>(includeInactive_); }
		public Component[] GetComponentsInChildren(Type type_, bool includeInactive_) { return _gameObject.GetComponentsInChildren(type_, includeInactive_); }

		public void SendMessage(string methodName_) { _gameObject.SendMessage(methodName_); }
		public void SendMessage(string methodName_, object value_) { _gameObject.SendMessage(methodName_, value_); }
		public void SendMessage(string methodName_, SendMessageOptions options_) { _gameObject.SendMessage(methodName_, options_); }
		public void SendMessage(string methodName_, object value_, SendMessageOptions options_) { _gameObject.SendMessage(methodName_, value_, options_); }
		public void BroadcastMessage(string methodName_, SendMessageOptions options_) { _gameObject.BroadcastMessage(methodName_, options_); }
	}

	/// <summary>A component that can be enabled; Update and the like run only while enabled.</summary>
	public partial class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_awake && _gameObject._active && !_gameObject._prefab)
				{
					Engine.Call(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	/// <summary>The base of the game's scripts.</summary>
	public partial class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Starting a coroutine while the object is inactive hands back a Coroutine that already
		/// counts as done, and nothing is logged. Unity logs an error for an inactive object and
		/// starts nothing.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine_) { return Engine.StartCoroutine(this, routine_, null); }
		public Coroutine StartCoroutine(string methodName_) { return StartCoroutine(methodName_, null); }
		public Coroutine StartCoroutine(string methodName_, object value_)
		{
			object result = Engine.Invoke(this, methodName_, value_);
			return Engine.StartCoroutine(this, result as IEnumerator, methodName_);
		}
		public void StopCoroutine(string methodName_) { Engine.StopCoroutines(this, methodName_); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

		public void Invoke(string methodName_, float time_) { Engine.AddInvoke(this, methodName_, time_, -1f); }
		public void InvokeRepeating(string methodName_, float time_, float repeatRate_) { Engine.AddInvoke(this, methodName_, time_, repeatRate_); }
		public void CancelInvoke(string methodName_) { Engine._invokes.RemoveAll(i => i.owner == this && i.method == methodName_); }
	}
}
