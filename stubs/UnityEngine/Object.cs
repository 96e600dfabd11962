// Stand-in for Unity's Object: identity, destruction (null once destroyed), Instantiate and the Find functions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of every engine object; compares equal to null once destroyed, as in Unity.</summary>
	public partial class Object
	{
		private static int _nextId = 1;
		private int _id;
		private string _name = "";
		internal bool _destroyed;

		public Object() { Register(); }
		internal void Register() { _id = _nextId++; Engine._assets.Add(this); }

		public HideFlags hideFlags;
		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return _id; }
		/// <summary>
		/// The type part is the short class name here, as in "Cube (GameObject)"; Unity writes the
		/// full name with its namespace, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return _id; }
		public override bool Equals(object other_) { return other_ is Object && this == (Object)other_; }

		private static bool IsNull(Object o_) { return ReferenceEquals(o_, null) || o_._destroyed; }
		public static bool operator ==(Object a_, Object b_)
		{
			if (IsNull(a_) || IsNull(b_)) return IsNull(a_) && IsNull(b_);
			return ReferenceEquals(a_, b_);
		}
		public static bool operator !=(Object a_, Object b_) { return !(a_ == b_); }
		public static implicit operator bool(Object o_) { return !IsNull(o_); }

		public static void Destroy(Object obj_) { Destroy(obj_, 0f); }
		public static void Destroy(Object obj_, float t_)
		{
			if (IsNull(obj_)) return;
			Engine._destroyQueue.Add(new KeyValuePair<Object, float>(obj_, Time.time + t_));
		}
		public static void DestroyImmediate(Object obj_) { Engine.DestroyNow(obj_); }
		public static void DontDestroyOnLoad(Object target_)
		{
			GameObject go = Engine.GameObjectOf(target_);
			if (go != null) go.transform.root.gameObject._keepOnLoad = true;
		}

		public static Object Instantiate(Object original_) { return Engine.Clone(original_, null, null); }
		public static Object Instantiate(Object original_, Vector3 position_, Quaternion rotation_)
		{
			return Engine.Clone(original_, position_, rotation_);
		}

		public static Object FindObjectOfType(Type type_)
		{
			Object[] all = FindObjectsOfType(type_);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type_)
		{
			List<Object> found = new List<Object>();
			foreach (Object o in Engine._assets.ToArray())
			{
				if (o._destroyed || !type_.IsInstanceOfType(o)) continue;
				GameObject go = Engine.GameObjectOf(o);
				if (go != null && (go._prefab || !go.active)) continue;
				found.Add(o);
			}
			Object[] typed = (Object[])Array.CreateInstance(type_.IsSubclassOf(typeof(Object)) ? type_ : typeof(Object), found.Count);
			found.CopyTo(typed);
			return typed;
		}
		public static Object[] FindSceneObjectsOfType(Type type_) { return FindObjectsOfType(type_); }
	}
}
