// The engine stand-in's own loop and entry points, for the host and the tests only (nothing in src/ calls them):
// the frame step, messages by name, coroutines, Invoke, destruction, Instantiate's copy and the level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs the game's objects frame after frame, as Unity does; the host and the tests drive it.</summary>
	public static partial class Engine
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public string method;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float until;
			public Coroutine handle;
		}
		internal class Invocation { public MonoBehaviour owner; public string method; public float at; public float rate; }

		internal static List<Object> _assets = new List<Object>();
		internal static List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static List<Routine> _routines = new List<Routine>();
		internal static List<Invocation> _invokes = new List<Invocation>();
		internal static string PendingGUIClick;
		internal static string PendingGUISlider;
		internal static float PendingGUISliderValue;
		private static string _pendingLevel;
		private static AsyncOperation _pendingOperation;
		private static float _fixedAccumulator;
		private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

		/// <summary>Builders of the scenes a run holds, by name; a scene not here loads empty.</summary>
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		/// <summary>The exceptions the game's scripts threw; as in Unity, each is logged and the frame goes on.</summary>
		public static List<Exception> Errors = new List<Exception>();
		/// <summary>Every level the game asked for, in order.</summary>
		public static List<string> LevelRequests = new List<string>();
		public static bool QuitRequested;
		/// <summary>
		/// Each frame advances exactly this much unscaled time, whatever real time passes, while
		/// Unity's frame time follows the real clock; at 1/60 s, Run(1) gives ceil(60 - 0.001) = 60
		/// frames.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		static partial void OnFixedStep();

		/// <summary>Clears every object and all engine state, for a test's fresh start.</summary>
		public static void Reset()
		{
			// The old objects are gone: static references the game keeps to them (e.g. an Instance) compare to null.
			foreach (Object o in _assets) o._destroyed = true;
			_assets = new List<Object>();
			_destroyQueue.Clear();
			_routines.Clear();
			_invokes.Clear();
			Scenes.Clear();
			LevelRequests.Clear();
			Errors.Clear();
			QuitRequested = false;
			PendingGUIClick = null;
			PendingGUISlider = null;
			_pendingLevel = null;
			_pendingOperation = null;
			_fixedAccumulator = 0f;
			Time.Reset();
			Input.Reset();
			Random.Reset();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			RenderTexture.active = null;
			GUI.color = Color.white;
			GUI.depth = 0;
			Application.loadedLevelName = "";
		}

		/// <summary>A prefab: an asset object that gets no messages and that Instantiate copies into the scene.</summary>
		public static GameObject NewPrefab(string name_) { return new GameObject(name_, true); }

		public static void Press(KeyCode key_) { Input.Press(key_.ToString()); }
		public static void Release(KeyCode key_) { Input.Release(key_.ToString()); }
		public static void PressButton(string name_) { Input.Press(name_); }
		public static void ReleaseButton(string name_) { Input.Release(name_); }
		public static void SetAxis(string name_, float value_) { Input._axes[name_] = value_; }
		public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }
		public static void ClickGUI(string text_) { PendingGUIClick = text_; }

		/// <summary>Wakes a built scene as a scene load does: every object active first, then Awake/OnEnable object by object in this order.</summary>
		public static void WakeScene(IList<GameObject> objects_)
		{
			foreach (GameObject go in objects_) go._active = true;
			foreach (GameObject go in objects_) Activate(go);
		}
		/// <summary>Drags the IMGUI layout slider drawn after the label with that text to the value, in the next OnGUI.</summary>
		public static void SlideGUI(string label_, float value_) { PendingGUISlider = label_.Trim(); PendingGUISliderValue = value_; }

		/// <summary>Runs frames for the given seconds of unscaled time.</summary>
		public static void Run(float seconds_)
		{
			for (int n = Mathf.CeilToInt(seconds_ / FrameTime - 0.001f); n > 0; n--) Step();
		}

		/// <summary>One frame: the level asked for last frame, Start, fixed steps, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
		public static void Step()
		{
			if (_pendingLevel != null) LoadNow();
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			foreach (Behaviour b in InScene<Behaviour>()) StartIfNeeded(b);

			_fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			while (_fixedAccumulator >= Time.fixedDeltaTime && Time.timeScale > 0f)
			{
				_fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				foreach (Behaviour b in InScene<Behaviour>()) if (Runs(b)) Call(b, "FixedUpdate");
				OnFixedStep();
				Resume(r => r.wait is WaitForFixedUpdate);
			}
			Time.deltaTime = frameDelta;

			foreach (Behaviour b in InScene<Behaviour>()) if (Runs(b)) Call(b, "Update");
			Resume(r => r.wait == null || (r.wait is WaitForSeconds && Time.time >= r.until)
				|| (r.wait is AsyncOperation && ((AsyncOperation)r.wait).isDone));
			RunInvokes();
			foreach (Behaviour b in InScene<Behaviour>()) if (Runs(b)) Call(b, "LateUpdate");
			foreach (Behaviour b in InScene<Behaviour>()) if (Runs(b)) Call(b, "OnGUI");
			Resume(r => r.wait is WaitForEndOfFrame);

			foreach (KeyValuePair<Object, float> d in _destroyQueue.ToArray())
			{
				if (Time.time >= d.Value) { _destroyQueue.Remove(d); DestroyNow(d.Key); }
			}
		}

		private static bool Runs(Behaviour b_) { return b_._started && b_._enabled && !b_._destroyed && b_._gameObject._active; }
		private static void StartIfNeeded(Behaviour b_)
		{
			if (b_._started || !b_._awake || !b_._enabled || b_._destroyed || !b_._gameObject._active) return;
			b_._started = true;
			object result = Call(b_, "Start");
			if (result is IEnumerator) StartCoroutine((MonoBehaviour)b_, (IEnumerator)result, null);
		}

		/// <summary>The scene's objects or components of a type (not destroyed, not in a prefab), in creation order.</summary>
		internal static List<T> InScene<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in _assets.ToArray())
			{
				T t = o as T;
				if (t == null || t._destroyed) continue;
				GameObject go = GameObjectOf(t);
				if (go != null && !go._prefab) list.Add(t);
			}
			return list;
		}

		/// <summary>The object itself, or a component's object.</summary>
		internal static GameObject GameObjectOf(Object o_)
		{
			return o_ as GameObject ?? (o_ is Component ? ((Component)o_)._gameObject : null);
		}

		// ---- messages ----

		private static MethodInfo Find(Type type_, string name_, int argCount_)
		{
			string key = type_.FullName + ":" + name_ + ":" + argCount_;
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (Type t = type_; t != null && t != typeof(Component) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name_ && m.GetParameters().Length == argCount_ && !m.IsGenericMethodDefinition) { found = m; break; }
				}
			}
			_methods[key] = found;
			return found;
		}

		/// <summary>Calls the named method of a component if it has one (with the value when it takes one).</summary>
		internal static object Invoke(Component c_, string name_, object value_)
		{
			MethodInfo m = Find(c_.GetType(), name_, 1);
			MethodInfo none = Find(c_.GetType(), name_, 0);
			if (m == null || (none != null && (value_ == null || !m.GetParameters()[0].ParameterType.IsInstanceOfType(value_)))) m = none;
			if (m == null) return null;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new object[] { value_ == null && p.IsValueType ? Activator.CreateInstance(p) : value_ };
			}
			try
			{
				return m.Invoke(c_, args);
			}
			catch (TargetInvocationException e)
			{
				Fail(e.InnerException);
				return null;
			}
		}
		private static void Fail(Exception e_)
		{
			Errors.Add(e_);
			Debug.LogError(e_);
		}
		internal static object Call(Component c_, string name_) { return Invoke(c_, name_, null); }
		internal static bool Has(Component c_, string name_)
		{
			return Find(c_.GetType(), name_, 0) != null || Find(c_.GetType(), name_, 1) != null;
		}

		/// <summary>SendMessage: every script of the object with that method gets the call.</summary>
		internal static bool Send(GameObject go_, string name_, object value_)
		{
			bool received = false;
			if (!go_._active) return false;
			foreach (Component c in go_._components.ToArray())
			{
				if (c._destroyed || !(c is MonoBehaviour) || !Has(c, name_)) continue;
				received = true;
				Invoke(c, name_, value_);
			}
			return received;
		}

		internal static void Wake(Component c_)
		{
			if (c_._awake || c_._destroyed) return;
			c_._awake = true;
			if (!(c_ is Behaviour)) return;
			Call(c_, "Awake");
			if (((Behaviour)c_)._enabled && !c_._destroyed && c_._gameObject._active) Call(c_, "OnEnable");
		}
		internal static void Activate(GameObject go_)
		{
			if (go_._prefab) return;
			foreach (Component c in go_._components.ToArray())
			{
				if (!c._awake) Wake(c);
				else if (c is Behaviour && ((Behaviour)c)._enabled) Call(c, "OnEnable");
			}
		}
		internal static void Deactivate(GameObject go_)
		{
			if (go_._prefab) return;
			_routines.RemoveAll(r => r.owner._gameObject == go_);
			foreach (Component c in go_._components.ToArray())
			{
				if (c._awake && c is Behaviour && ((Behaviour)c)._enabled) Call(c, "OnDisable");
			}
		}

		internal static Type FindType(string name_)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name_) ?? a.GetType("UnityEngine." + name_);
				if (t != null) return t;
			}
			return null;
		}
		internal static T[] Cast<T>(Component[] all_)
		{
			T[] result = new T[all_.Length];
			for (int i = 0; i < all_.Length; i++) result[i] = (T)(object)all_[i];
			return result;
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner_, IEnumerator routine_, string method_)
		{
			Coroutine handle = new Coroutine();
			if (routine_ == null || owner_._destroyed || !owner_._gameObject._active)
			{
				handle.done = true;
				return handle;
			}
			Routine r = new Routine { owner = owner_, method = method_, handle = handle };
			r.stack.Push(routine_);
			_routines.Add(r);
			Advance(r);
			return handle;
		}
		internal static void StopCoroutines(MonoBehaviour owner_, string method_)
		{
			foreach (Routine r in _routines.ToArray())
			{
				if (r.owner == owner_ && (method_ == null || r.method == method_)) _routines.Remove(r);
			}
		}
		/// <summary>A coroutine that ran to its end resumes those waiting on it; a stopped one leaves them waiting, as in Unity.</summary>
		private static void Finish(Routine r_)
		{
			_routines.Remove(r_);
			r_.handle.done = true;
			Resume(r => r.wait == r_.handle);
		}
		private static void Advance(Routine r_)
		{
			while (true)
			{
				if (!_routines.Contains(r_)) return;
				IEnumerator top = r_.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Fail(e); _routines.Remove(r_); return; }
				if (!_routines.Contains(r_)) return;
				if (!more)
				{
					r_.stack.Pop();
					if (r_.stack.Count == 0) { Finish(r_); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { r_.stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && ((Coroutine)y).done) { r_.wait = null; return; }
				// Some yielded values match no check in Resume, so the routine never goes on here;
				// a yielded 0 is one such value. The values that do resume a routine are null, an
				// IEnumerator, a Coroutine, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame
				// and an AsyncOperation. Unity resumes any other yielded value on the next frame.
				r_.wait = y;
				if (y is WaitForSeconds) r_.until = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}
		private static void Resume(Predicate<Routine> ready_)
		{
			foreach (Routine r in _routines.ToArray())
			{
				if (!_routines.Contains(r)) continue;
				if (r.owner._destroyed) { _routines.Remove(r); continue; }
				if (ready_(r)) Advance(r);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner_, string method_, float time_, float rate_)
		{
			_invokes.Add(new Invocation { owner = owner_, method = method_, at = Time.time + time_, rate = rate_ });
		}
		private static void RunInvokes()
		{
			foreach (Invocation i in _invokes.ToArray())
			{
				if (!_invokes.Contains(i) || Time.time < i.at) continue;
				if (i.owner._destroyed) { _invokes.Remove(i); continue; }
				if (!i.owner._gameObject._active) continue;
				if (i.rate > 0f) i.at += i.rate; else _invokes.Remove(i);
				Call(i.owner, i.method);
			}
		}

		// ---- destruction ----

		internal static void DestroyNow(Object obj_)
		{
			if (ReferenceEquals(obj_, null) || obj_._destroyed) return;
			GameObject go = obj_ as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.Children()) DestroyNow(child.gameObject);
				foreach (Component c in go._components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
				go.transform._destroyed = true;
				_assets.Remove(go.transform);
			}
			Component comp = obj_ as Component;
			if (comp != null)
			{
				// Destroying a Transform destroys its whole GameObject here, while Unity refuses
				// to destroy a Transform and logs an error.
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				_routines.RemoveAll(r => r.owner == comp);
				_invokes.RemoveAll(i => i.owner == comp);
				if (comp._awake && comp is Behaviour && !comp._gameObject._prefab)
				{
					if (((Behaviour)comp)._enabled && comp._gameObject._active) Call(comp, "OnDisable");
					Call(comp, "OnDestroy");
				}
				comp._gameObject._components.Remove(comp);
			}
			obj_._destroyed = true;
			_assets.Remove(obj_);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original_, Vector3? position_, Quaternion? rotation_)
		{
			GameObject source = GameObjectOf(original_);
			if (source == null)
			{
				Object copy = (Object)CopyValue(original_, new Dictionary<object, object>(), true);
				// A copied object that is no GameObject keeps the original's name unchanged here,
				// while Unity appends "(Clone)" to the name of any object it instantiates.
				copy.name = original_.name;
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneHierarchy(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component c = pair.Key as Component;
				if (c != null && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			if (position_.HasValue) clone.transform.position = position_.Value;
			if (rotation_.HasValue) clone.transform.rotation = rotation_.Value;
			WakeHierarchy(clone);
			WakeAll(clone);
			return (Object)map[original_];
		}
		private static GameObject CloneHierarchy(GameObject source_, Dictionary<object, object> map_)
		{
			GameObject go = new GameObject(source_.name, true);
			go.tag = source_.tag;
			go.layer = source_.layer;
			go._active = source_._active;
			map_[source_] = go;
			map_[source_.transform] = go.transform;
			go.transform.localPosition = source_.transform.localPosition;
			go.transform.localRotation = source_.transform.localRotation;
			go.transform.localScale = source_.transform.localScale;
			foreach (Component c in source_._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				go._components.Add(copy);
				map_[c] = copy;
			}
			foreach (Transform child in source_.transform._children)
			{
				GameObject childCopy = CloneHierarchy(child.gameObject, map_);
				childCopy.transform._parent = go.transform;
				go.transform._children.Add(childCopy.transform);
			}
			return go;
		}
		private static void WakeHierarchy(GameObject go_)
		{
			go_._prefab = false;
			foreach (Transform child in go_.transform._children) WakeHierarchy(child.gameObject);
		}
		private static void WakeAll(GameObject go_)
		{
			if (go_._active) foreach (Component c in go_._components.ToArray()) Wake(c);
			foreach (Transform child in go_.transform.Children()) WakeAll(child.gameObject);
		}

		/// <summary>Engine types keep all their state; the game's and plug-ins' scripts their serialized fields.</summary>
		private static void CopyFields(object from_, object to_, Dictionary<object, object> map_)
		{
			bool engineType = from_.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from_.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Behaviour))
				{
					if (from_ is Behaviour) ((Behaviour)to_)._enabled = ((Behaviour)from_)._enabled;
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !Serialized(f)) continue;
					object value = f.GetValue(from_) ?? (engineType ? null : NewSerializable(f.FieldType));
					f.SetValue(to_, CopyValue(value, map_, engineType && !(value is Object)));
				}
			}
		}
		private static bool Serialized(FieldInfo f_)
		{
			if (f_.IsDefined(typeof(NonSerializedAttribute), false) || f_.IsInitOnly || typeof(Delegate).IsAssignableFrom(f_.FieldType)) return false;
			return f_.IsPublic || f_.IsDefined(typeof(SerializeField), false);
		}
		/// <summary>Unity's serializer keeps no null for a [Serializable] class: it makes one.</summary>
		private static object NewSerializable(Type type_)
		{
			if (!type_.IsClass || type_.IsAbstract || typeof(Object).IsAssignableFrom(type_) || !type_.IsDefined(typeof(SerializableAttribute), false)
				|| type_.GetConstructor(Type.EmptyTypes) == null) return null;
			return Activator.CreateInstance(type_);
		}
		private static object CopyValue(object value_, Dictionary<object, object> map_, bool deep_)
		{
			if (value_ == null || value_.GetType().IsValueType) return value_;
			object mapped;
			if (map_.TryGetValue(value_, out mapped)) return mapped;
			Type t = value_.GetType();
			if (value_ is Object && !deep_) return value_;
			if (value_ is string || value_ is Delegate || value_ is Type) return value_;
			if (value_ is Array)
			{
				Array src = (Array)value_;
				Array dst = (Array)src.Clone();
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i) ?? NewSerializable(t.GetElementType()), map_, false), i);
				return dst;
			}
			if (value_ is IList && t.IsGenericType)
			{
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value_) dst.Add(CopyValue(item, map_, false));
				return dst;
			}
			// A serialized field that holds an object of a class not marked [Serializable] gets
			// the very same object as the original, so both copies share it. Unity does not
			// serialize such a class and leaves the clone's field as the clone's own initializer
			// set it.
			if (!deep_ && !t.IsDefined(typeof(SerializableAttribute), false)) return value_;
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map_[value_] = copy;
			for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(copy, CopyValue(f.GetValue(value_), map_, deep_ && !(f.GetValue(value_) is Object)));
				}
			}
			if (copy is Object) ((Object)copy).Register();
			return copy;
		}

		// ---- levels ----

		internal static AsyncOperation RequestLevel(string name_)
		{
			LevelRequests.Add(name_);
			_pendingLevel = name_;
			_pendingOperation = new AsyncOperation();
			return _pendingOperation;
		}
		private static void LoadNow()
		{
			string level = _pendingLevel;
			AsyncOperation op = _pendingOperation;
			_pendingLevel = null;
			foreach (GameObject go in InScene<GameObject>())
			{
				if (!go.transform.root.gameObject._keepOnLoad) DestroyNow(go);
			}
			Application.loadedLevelName = level;
			Time.timeSinceLevelLoad = 0f;
			Action build;
			// A level name with no builder still destroys the old scene and loads an empty one
			// here. Unity logs an error for a level not in the build and keeps the current scene.
			if (Scenes.TryGetValue(level, out build)) build();
			// Every object receives 0 here, while Unity's OnLevelWasLoaded receives the build
			// index of the level that was loaded.
			foreach (GameObject go in InScene<GameObject>()) Send(go, "OnLevelWasLoaded", 0);
			op.isDone = true;
		}
	}
}
