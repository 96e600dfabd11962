// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationCurve: state only, nothing is
// sampled; a clip plays for its length of scaled time. Animation events live in clips that are not here: the
// host or a test sends them with SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>How a state behaves at the end of its clip.</summary>
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	/// <summary>Which states Play and CrossFade stop.</summary>
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	/// <summary>When a queued state starts.</summary>
	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	/// <summary>An animation asset: a name and a length in seconds (settable here, as nothing is imported).</summary>
	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;

		public AnimationClip() { }
	}

	/// <summary>A clip's playing state inside an Animation (serializable so that Instantiate copies it).</summary>
	[Serializable]
	public sealed class AnimationState
	{
		internal float _weightTarget;
		internal float _weightSpeed;
		internal bool _stopWhenFaded;
		internal bool _queued;
		internal bool _clone;
		internal QueueMode _queueMode;
		internal float _queueFade;

		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;

		private AnimationState() { }

		internal AnimationState(AnimationClip clip_, string name_)
		{
			clip = clip_;
			name = name_;
			wrapMode = clip_ != null ? clip_.wrapMode : WrapMode.Default;
		}

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	/// <summary>
	/// Legacy animation player: holds named states, plays, cross-fades, queues and stops them; enumerates its states.
	/// </summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		private readonly List<AnimationState> _states = new List<AnimationState>();

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name_] { get { return Find(name_); } }

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in _states) if (s.enabled) return true;
				return false;
			}
		}

		public IEnumerator GetEnumerator() { return _states.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip_, string newName_)
		{
			AnimationState old = Find(newName_);
			if (old != null) _states.Remove(old);
			_states.Add(new AnimationState(clip_, newName_));
		}

		public AnimationClip GetClip(string name_)
		{
			AnimationState s = Find(name_);
			return s != null ? s.clip : null;
		}

		public bool IsPlaying(string name_)
		{
			foreach (AnimationState s in _states)
			{
				if (s.enabled && (s.name == name_ || s.name == name_ + " - Queued Clone")) return true;
			}
			return false;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode_)
		{
			if (clip == null) return false;
			if (Find(clip.name) == null) AddClip(clip, clip.name);
			return Play(clip.name, mode_);
		}
		public bool Play(string animation_) { return Play(animation_, PlayMode.StopSameLayer); }
		public bool Play(string animation_, PlayMode mode_)
		{
			AnimationState state = Find(animation_);
			if (state == null)
			{
				Debug.LogError("The animation state " + animation_ + " could not be played because it couldn't be found!");
				return false;
			}
			StopOthers(state, mode_, 0f);
			StartState(state);
			state.weight = 1f;
			state._weightSpeed = 0f;
			return true;
		}

		public void CrossFade(string animation_) { CrossFade(animation_, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation_, float fadeLength_) { CrossFade(animation_, fadeLength_, PlayMode.StopSameLayer); }
		public void CrossFade(string animation_, float fadeLength_, PlayMode mode_)
		{
			AnimationState state = Find(animation_);
			if (state == null)
			{
				Debug.LogError("The animation state " + animation_ + " could not be played because it couldn't be found!");
				return;
			}
			StopOthers(state, mode_, fadeLength_);
			StartState(state);
			FadeTo(state, 1f, fadeLength_, false);
		}

		public void Blend(string animation_, float targetWeight_, float fadeLength_)
		{
			AnimationState state = Find(animation_);
			if (state == null) return;
			StartState(state);
			FadeTo(state, targetWeight_, fadeLength_, false);
		}

		public AnimationState CrossFadeQueued(string animation_) { return Queue(animation_, 0.3f, QueueMode.CompleteOthers); }
		public AnimationState CrossFadeQueued(string animation_, float fadeLength_, QueueMode queue_)
		{
			return Queue(animation_, fadeLength_, queue_);
		}

		public AnimationState PlayQueued(string animation_, QueueMode queue_)
		{
			return Queue(animation_, 0f, queue_);
		}

		public void Stop()
		{
			foreach (AnimationState s in _states.ToArray()) StopState(s);
		}
		public void Stop(string name_)
		{
			AnimationState s = Find(name_);
			if (s != null) StopState(s);
		}

		public void Rewind()
		{
			foreach (AnimationState s in _states) s.time = 0f;
		}
		public void Rewind(string name_)
		{
			AnimationState s = Find(name_);
			if (s != null) s.time = 0f;
		}

		private AnimationState Find(string name_)
		{
			foreach (AnimationState s in _states) if (s.name == name_) return s;
			return null;
		}

		private void StartState(AnimationState state_)
		{
			state_.enabled = true;
			state_._queued = false;
		}

		private void StopOthers(AnimationState keep_, PlayMode mode_, float fadeLength_)
		{
			foreach (AnimationState s in _states.ToArray())
			{
				if (s == keep_ || s._queued || !s.enabled) continue;
				if (mode_ == PlayMode.StopSameLayer && s.layer != keep_.layer) continue;
				if (fadeLength_ > 0f) FadeTo(s, 0f, fadeLength_, true);
				else StopState(s);
			}
		}

		private static void FadeTo(AnimationState state_, float target_, float fadeLength_, bool stopWhenFaded_)
		{
			state_._weightTarget = target_;
			state_._stopWhenFaded = stopWhenFaded_;
			if (fadeLength_ <= 0f)
			{
				state_.weight = target_;
				state_._weightSpeed = 0f;
			}
			else
			{
				state_._weightSpeed = Math.Abs(target_ - state_.weight) / fadeLength_;
			}
		}

		private void StopState(AnimationState state_)
		{
			state_.enabled = false;
			state_.time = 0f;
			state_.weight = 0f;
			state_._weightSpeed = 0f;
			state_._queued = false;
			if (state_._clone) _states.Remove(state_);
		}

		/// <summary>Queues a copy of the state, named as Unity names it, started when the others end (or now).</summary>
		private AnimationState Queue(string animation_, float fadeLength_, QueueMode queue_)
		{
			AnimationState source = Find(animation_);
			if (source == null)
			{
				Debug.LogError("The animation state " + animation_ + " could not be played because it couldn't be found!");
				return null;
			}
			AnimationState copy = new AnimationState(source.clip, animation_ + " - Queued Clone");
			copy.speed = source.speed;
			copy.wrapMode = source.wrapMode;
			copy.layer = source.layer;
			copy._clone = true;
			copy._queued = true;
			copy._queueMode = queue_;
			copy._queueFade = fadeLength_;
			_states.Add(copy);
			if (queue_ == QueueMode.PlayNow) StartQueued(copy);
			return copy;
		}

		private void StartQueued(AnimationState state_)
		{
			if (state_._queueFade > 0f)
			{
				StopOthers(state_, PlayMode.StopSameLayer, state_._queueFade);
				StartState(state_);
				FadeTo(state_, 1f, state_._queueFade, false);
			}
			else
			{
				StopOthers(state_, PlayMode.StopSameLayer, 0f);
				StartState(state_);
				state_.weight = 1f;
			}
		}

		private void OnEnable()
		{
			if (playAutomatically && clip != null) Play();
		}

		private void Update()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in _states.ToArray())
			{
				if (!s.enabled) continue;
				if (s._weightSpeed > 0f)
				{
					s.weight = s.weight < s._weightTarget
						? Math.Min(s._weightTarget, s.weight + s._weightSpeed * dt)
						: Math.Max(s._weightTarget, s.weight - s._weightSpeed * dt);
					if (s.weight == s._weightTarget)
					{
						s._weightSpeed = 0f;
						if (s._stopWhenFaded && s.weight <= 0f) { StopState(s); continue; }
					}
				}
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
				if (ended && (mode == WrapMode.Default || mode == WrapMode.Once)) StopState(s);
			}
			// A queued state waiting for the others starts once nothing else in its layer plays.
			foreach (AnimationState q in _states.ToArray())
			{
				if (!q._queued || q._queueMode != QueueMode.CompleteOthers) continue;
				bool othersPlaying = false;
				foreach (AnimationState s in _states)
				{
					if (s != q && s.enabled && s.layer == q.layer) othersPlaying = true;
				}
				if (!othersPlaying) StartQueued(q);
			}
		}
	}

	/// <summary>A key of an AnimationCurve.</summary>
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time_, float value_)
		{
			time = time_;
			value = value_;
			inTangent = 0f;
			outTangent = 0f;
		}
	}

	/// <summary>A curve held as its keys.</summary>
	public sealed class AnimationCurve
	{
		private Keyframe[] _keys;

		public AnimationCurve(params Keyframe[] keys_) { _keys = (Keyframe[])keys_.Clone(); }

		/// <summary>A copy of the keys, as in Unity: edit a key and write it back with MoveKey.</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])_keys.Clone(); }
			set { _keys = (Keyframe[])value.Clone(); }
		}

		public int length { get { return _keys.Length; } }

		public int MoveKey(int index_, Keyframe key_)
		{
			_keys[index_] = key_;
			Array.Sort(_keys, (a_, b_) => a_.time.CompareTo(b_.time));
			return Array.IndexOf(_keys, key_);
		}
	}

	public partial class Component
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public partial class GameObject
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
