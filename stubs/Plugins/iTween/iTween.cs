// Stand-in for the iTween tweening library: the tweens, ease types and camera-fade helpers the game calls.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tween is an iTween component added to the tweened object: each frame (Update, Time.deltaTime,
/// or real time with "ignoretimescale") it moves its value from the start to the end over "time"
/// seconds, eased. It sends "onupdate" each frame (with the current value for ValueTo) and
/// "oncomplete" at the end, by SendMessage to the tweened object, then removes itself. A new move,
/// scale or fade tween on an object stops the one of the same kind it already runs.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>How the tween's progress is shaped over its time.</summary>
	public enum EaseType
	{
		linear,
		easeOutBounce,
		easeOutElastic,
	}

	private enum Kind { Move, Scale, Value, CameraFade }

	/// <summary>The camera-fade object made by CameraFadeAdd.</summary>
	private static GameObject _cameraFade;

	private Kind _kind;
	private Hashtable _args;
	private float _time;
	private float _elapsed;
	private EaseType _easeType;
	private bool _ignoreTimeScale;
	private float _lastRealtime;
	private bool _started;
	/// <summary>Start and end of a scale (x, y, z) or of a value or fade alpha (x only).</summary>
	private Vector3 _from;
	private Vector3 _to;
	/// <summary>The points a path move goes through, the start position first.</summary>
	private Vector3[] _path;

	/// <summary>The keys and values given in pairs, as a Hashtable.</summary>
	public static Hashtable Hash(params object[] args_)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args_.Length; i += 2)
		{
			table[args_[i]] = args_[i + 1];
		}
		return table;
	}

	/// <summary>Moves the object through the points of "path" (a Vector3[]), from where it is, over "time" or at "speed" units a second; "orienttopath" turns it along the way.</summary>
	public static void MoveTo(GameObject target_, Hashtable args_)
	{
		Launch(target_, Kind.Move, args_);
	}

	/// <summary>Scales the object from its local scale to "scale".</summary>
	public static void ScaleTo(GameObject target_, Hashtable args_)
	{
		Launch(target_, Kind.Scale, args_);
	}

	/// <summary>Sets the object's local scale to "scale" at once and scales it back to where it was.</summary>
	public static void ScaleFrom(GameObject target_, Hashtable args_)
	{
		Vector3 original = target_.transform.localScale;
		target_.transform.localScale = (Vector3)args_["scale"];
		iTween tween = Launch(target_, Kind.Scale, args_);
		tween._from = (Vector3)args_["scale"];
		tween._to = original;
		tween._started = true;
	}

	/// <summary>Sends "onupdate" with a number going from "from" to "to".</summary>
	public static void ValueTo(GameObject target_, Hashtable args_)
	{
		Launch(target_, Kind.Value, args_);
	}

	/// <summary>
	/// Makes the full-screen fade object: a GUITexture at the screen's centre, "depth_" deep, black
	/// and fully transparent. Null when one already exists.
	/// </summary>
	public static GameObject CameraFadeAdd(int depth_)
	{
		if (_cameraFade)
		{
			return null;
		}
		_cameraFade = new GameObject("iTween Camera Fade");
		_cameraFade.transform.position = new Vector3(0.5f, 0.5f, depth_);
		GUITexture texture = _cameraFade.AddComponent<GUITexture>();
		texture.texture = CameraTexture(Color.black);
		texture.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		return _cameraFade;
	}

	/// <summary>Takes the fade object's alpha to "amount" (0 clear, 1 opaque); nothing without a fade object.</summary>
	public static void CameraFadeTo(Hashtable args_)
	{
		if (!_cameraFade)
		{
			Debug.LogError("iTween: CameraFadeTo without a camera fade object (CameraFadeAdd).");
			return;
		}
		Launch(_cameraFade, Kind.CameraFade, args_);
	}

	/// <summary>A one-pixel texture of that colour.</summary>
	public static Texture2D CameraTexture(Color color_)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, color_);
		texture.Apply();
		return texture;
	}

	/// <summary>Stops and removes every tween the object runs.</summary>
	public static void Stop(GameObject target_)
	{
		foreach (iTween running in target_.GetComponents<iTween>())
		{
			running.enabled = false;
			Destroy(running);
		}
	}

	private static iTween Launch(GameObject target_, Kind kind_, Hashtable args_)
	{
		if (kind_ != Kind.Value)
		{
			foreach (iTween running in target_.GetComponents<iTween>())
			{
				if (running._kind == kind_)
				{
					running.enabled = false;
					Destroy(running);
				}
			}
		}

		iTween tween = target_.AddComponent<iTween>();
		tween._kind = kind_;
		tween._args = args_;
		tween._time = args_.Contains("time") ? Convert.ToSingle(args_["time"]) : 1f;
		tween._easeType = (EaseType)args_["easetype"];
		tween._ignoreTimeScale = args_.Contains("ignoretimescale") && (bool)args_["ignoretimescale"];
		tween._lastRealtime = Time.realtimeSinceStartup;
		return tween;
	}

	/// <summary>Takes the start values, at the tween's first frame.</summary>
	private void Begin()
	{
		switch (_kind)
		{
			case Kind.Move:
				Vector3[] points = (Vector3[])_args["path"];
				_path = new Vector3[points.Length + 1];
				_path[0] = transform.position;
				Array.Copy(points, 0, _path, 1, points.Length);
				if (_args.Contains("speed"))
				{
					_time = PathLength() / Convert.ToSingle(_args["speed"]);
				}
				break;
			case Kind.Scale:
				_from = transform.localScale;
				_to = (Vector3)_args["scale"];
				break;
			case Kind.Value:
				_from = new Vector3(Convert.ToSingle(_args["from"]), 0f, 0f);
				_to = new Vector3(Convert.ToSingle(_args["to"]), 0f, 0f);
				break;
			case Kind.CameraFade:
				_from = new Vector3(guiTexture.color.a, 0f, 0f);
				_to = new Vector3(Convert.ToSingle(_args["amount"]), 0f, 0f);
				break;
		}
		_started = true;
	}

	private void Update()
	{
		float deltaTime = _ignoreTimeScale ? Time.realtimeSinceStartup - _lastRealtime : Time.deltaTime;
		_lastRealtime = Time.realtimeSinceStartup;

		if (!_started)
		{
			Begin();
		}

		_elapsed += deltaTime;
		float progress = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		float eased = Ease(_easeType, progress);
		Vector3 current = _from + (_to - _from) * eased;

		switch (_kind)
		{
			case Kind.Move:
				transform.position = PathPoint(eased);
				if (_args.Contains("orienttopath") && (bool)_args["orienttopath"])
				{
					Vector3 ahead = PathPoint(Mathf.Min(1f, eased + 0.01f));
					if ((ahead - transform.position).sqrMagnitude > 1e-10f)
					{
						transform.LookAt(ahead);
					}
				}
				break;
			case Kind.Scale:
				transform.localScale = current;
				break;
			case Kind.CameraFade:
				Color color = guiTexture.color;
				color.a = current.x;
				guiTexture.color = color;
				break;
		}

		if (_args.Contains("onupdate"))
		{
			if (_kind == Kind.Value)
			{
				gameObject.SendMessage((string)_args["onupdate"], current.x, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				gameObject.SendMessage((string)_args["onupdate"], SendMessageOptions.DontRequireReceiver);
			}
		}

		if (progress >= 1f)
		{
			enabled = false;
			Destroy(this);
			if (_args.Contains("oncomplete"))
			{
				gameObject.SendMessage((string)_args["oncomplete"], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>The eased progress for a linear progress t_ in 0..1 (0 at 0, 1 at 1).</summary>
	private static float Ease(EaseType easeType_, float t_)
	{
		switch (easeType_)
		{
			case EaseType.easeOutBounce:
				if (t_ < 1f / 2.75f)
				{
					return 7.5625f * t_ * t_;
				}
				if (t_ < 2f / 2.75f)
				{
					t_ -= 1.5f / 2.75f;
					return 7.5625f * t_ * t_ + 0.75f;
				}
				if (t_ < 2.5f / 2.75f)
				{
					t_ -= 2.25f / 2.75f;
					return 7.5625f * t_ * t_ + 0.9375f;
				}
				t_ -= 2.625f / 2.75f;
				return 7.5625f * t_ * t_ + 0.984375f;
			case EaseType.easeOutElastic:
				if (t_ <= 0f || t_ >= 1f)
				{
					return t_ <= 0f ? 0f : 1f;
				}
				return Mathf.Pow(2f, -10f * t_) * Mathf.Sin((t_ * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
			default:
				return t_;
		}
	}

	/// <summary>The point at u_ (0..1) on the smooth (Catmull-Rom) curve through the path's points.</summary>
	private Vector3 PathPoint(float u_)
	{
		int count = _path.Length;
		if (count == 1)
		{
			return _path[0];
		}
		int segments = count - 1;
		float scaled = Mathf.Clamp01(u_) * segments;
		int i = Mathf.Min((int)scaled, segments - 1);
		float t = scaled - i;

		Vector3 p0 = i > 0 ? _path[i - 1] : _path[0] + (_path[0] - _path[1]);
		Vector3 p1 = _path[i];
		Vector3 p2 = _path[i + 1];
		Vector3 p3 = i + 2 < count ? _path[i + 2] : _path[count - 1] + (_path[count - 1] - _path[count - 2]);
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
	}

	/// <summary>The length of the path's curve, measured on short chords.</summary>
	private float PathLength()
	{
		int steps = 20 * Mathf.Max(1, _path.Length - 1);
		float length = 0f;
		Vector3 previous = PathPoint(0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 next = PathPoint((float)i / steps);
			length += Vector3.Distance(previous, next);
			previous = next;
		}
		return length;
	}
}
