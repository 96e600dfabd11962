// Stand-in for Unity 3's GameObject: name, tag, layer, its own active flag and its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A scene object holding components; always has a Transform.</summary>
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true;
		internal bool _keepOnLoad;
		internal bool _prefab;
		private Transform _transform;

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name_) : this(name_, false) { }
		public GameObject(string name_, params Type[] components_) : this(name_, false)
		{
			foreach (Type t in components_) AddComponent(t);
		}
		internal GameObject(string name_, bool prefab_)
		{
			name = name_;
			_prefab = prefab_;
			_transform = (Transform)AddComponent(typeof(Transform));
		}

		public Transform transform { get { return _transform; } }

		/// <summary>Unity 3: the object's own flag; setting it wakes the components the first time.</summary>
		public bool active
		{
			get { return _active; }
			set
			{
				if (_active == value) return;
				_active = value;
				if (value) Engine.Activate(this); else Engine.Deactivate(this);
			}
		}

		public void SetActiveRecursively(bool state_)
		{
			active = state_;
			foreach (Transform child in transform.Children()) child.gameObject.SetActiveRecursively(state_);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className_) { return AddComponent(Engine.FindType(className_)); }
		public Component AddComponent(Type type_)
		{
			foreach (RequireComponent req in type_.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(type_, true);
			c._gameObject = this;
			_components.Add(c);
			if (_active && !_prefab) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type_)
		{
			foreach (Component c in _components)
			{
				if (!c._destroyed && type_.IsInstanceOfType(c)) return c;
			}
			return null;
		}
		public T[] GetComponents<T>() { return Engine.Cast<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents(Type type_)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in _components)
			{
				if (!c._destroyed && type_.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type_)
		{
			Component[] all = GetComponentsInChildren(type_, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive_)
		{
			return Engine.Cast<T>(GetComponentsInChildren(typeof(T), includeInactive_));
		}
		public Component[] GetComponentsInChildren(Type type_, bool includeInactive_)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type_, includeInactive_, found);
			return found.ToArray();
		}
		private void CollectInChildren(Type type_, bool includeInactive_, List<Component> found_)
		{
			if (!_active && !includeInactive_) return;
			found_.AddRange(GetComponents(type_));
			foreach (Transform child in transform.Children())
			{
				child.gameObject.CollectInChildren(type_, includeInactive_, found_);
			}
		}

		public void SendMessage(string methodName_) { SendMessage(methodName_, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName_, object value_) { SendMessage(methodName_, value_, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName_, SendMessageOptions options_) { SendMessage(methodName_, null, options_); }
		public void SendMessage(string methodName_, object value_, SendMessageOptions options_)
		{
			if (!Engine.Send(this, methodName_, value_) && options_ == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName_ + " has no receiver on " + name);
			}
		}
		public void BroadcastMessage(string methodName_, SendMessageOptions options_)
		{
			if (!Broadcast(methodName_) && options_ == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName_ + " has no receiver on " + name);
			}
		}
		private bool Broadcast(string methodName_)
		{
			if (!_active) return false;
			bool received = Engine.Send(this, methodName_, null);
			foreach (Transform child in transform.Children())
			{
				received |= child.gameObject.Broadcast(methodName_);
			}
			return received;
		}

		public static GameObject Find(string name_)
		{
			foreach (GameObject go in Engine.InScene<GameObject>())
			{
				if (go._active && (go.name == name_ || go.transform.Path() == name_.TrimStart('/'))) return go;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag_)
		{
			GameObject[] all = FindGameObjectsWithTag(tag_);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// An undefined tag gives an empty array in this stub, and FindGameObjectWithTag gives null
		/// for it, unlike Unity, which throws when the tag is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag_)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.InScene<GameObject>())
			{
				if (go._active && go.tag == tag_) found.Add(go);
			}
			return found.ToArray();
		}
	}
}
