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
		Loop = 2,
		ClampForever = 8
	}

	/// <summary>When a queued state starts.</summary>
	public enum QueueMode
	{
		CompleteOthers = 0
	}

	/// <summary>An animation asset: a name and a length in seconds (settable here, as nothing is imported).</summary>
	public sealed class AnimationClip : Object
	{
		public float length;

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
		}

		public float length { get { return clip != null ? clip.length : 0f; } }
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

		public bool Play()
		{
			if (clip == null) return false;
			if (Find(clip.name) == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}
		public bool Play(string animation_)
		{
			AnimationState state = FindToPlay(animation_);
			if (state == null) return false;
			PlayState(state, 0f);
			return true;
		}

		public void CrossFade(string animation_) { CrossFade(animation_, 0.3f); }
		public void CrossFade(string animation_, float fadeLength_)
		{
			AnimationState state = FindToPlay(animation_);
			if (state != null) PlayState(state, fadeLength_);
		}

		/// <summary>Queues a copy of the state, named as Unity names it, started when the others in its layer end.</summary>
		public AnimationState CrossFadeQueued(string animation_) { return CrossFadeQueued(animation_, 0.3f, QueueMode.CompleteOthers); }
		public AnimationState CrossFadeQueued(string animation_, float fadeLength_, QueueMode queue_)
		{
			AnimationState source = FindToPlay(animation_);
			if (source == null) return null;
			AnimationState copy = new AnimationState(source.clip, animation_ + " - Queued Clone");
			copy.speed = source.speed;
			copy.wrapMode = source.wrapMode;
			copy.layer = source.layer;
			copy._clone = true;
			copy._queued = true;
			copy._queueFade = fadeLength_;
			_states.Add(copy);
			return copy;
		}

		public void Stop()
		{
			foreach (AnimationState s in _states.ToArray()) StopState(s);
		}

		public void Rewind()
		{
			foreach (AnimationState s in _states) s.time = 0f;
		}

		private AnimationState Find(string name_)
		{
			foreach (AnimationState s in _states) if (s.name == name_) return s;
			return null;
		}

		/// <summary>The named state, or null with Unity's error.</summary>
		private AnimationState FindToPlay(string animation_)
		{
			AnimationState state = Find(animation_);
			if (state == null) Debug.LogError("The animation state " + animation_ + " could not be played because it couldn't be found!");
			return state;
		}

		/// <summary>Starts the state, fading it in (and the others of its layer out) over fadeLength_, or at once for 0.</summary>
		private void PlayState(AnimationState state_, float fadeLength_)
		{
			StopOthers(state_, fadeLength_);
			state_.enabled = true;
			state_._queued = false;
			FadeTo(state_, 1f, fadeLength_, false);
		}

		/// <summary>Stops (or fades out) the other playing states of the same layer.</summary>
		private void StopOthers(AnimationState keep_, float fadeLength_)
		{
			foreach (AnimationState s in _states.ToArray())
			{
				if (s == keep_ || s._queued || !s.enabled || s.layer != keep_.layer) continue;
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
				if (!q._queued) continue;
				bool othersPlaying = false;
				foreach (AnimationState s in _states)
				{
					if (s != q && s.enabled && s.layer == q.layer) othersPlaying = true;
				}
				if (!othersPlaying) PlayState(q, q._queueFade);
			}
		}
	}

	/// <summary>A key of an AnimationCurve.</summary>
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time_, float value_)
		{
			time = time_;
			value = value_;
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
