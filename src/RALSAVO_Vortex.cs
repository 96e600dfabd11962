using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The portal the shadows of a wave come out of. Open starts its opening, which lasts OpenTime;
/// Close puts it away and Kill collapses it for good at the end of the level. Shadows are spawned
/// in it with InVortex set: the vortex clears it once a shadow is farther than _radius from its
/// centre.
/// </summary>
[AddComponentMenu("Scripts/Waves/RALSAVO_Vortex")]
[RequireComponent(typeof(AudioSource))]
public class RALSAVO_Vortex : MonoBehaviour
{
	[SerializeField] private float _openTime = 3.0f;
	[SerializeField] private float _arrivalDuration = 5.0f;
	[SerializeField] private float _closeDuration = 2.0f;
	/// <summary>
	/// Horizontal radius of the vortex: a shadow farther than this from its centre has left it.
	/// </summary>
	[SerializeField] private float _radius = 3.0f;

	[SerializeField] private GameObject _apparitionFXPrefab;
	[SerializeField] private float _apparitionFXDuration = 0.5f;

	[SerializeField] private AudioClip _openClip;
	[SerializeField] private AudioClip _loopClip;
	[SerializeField] private AudioClip _closeClip;

	private bool _askedToOpen = false;
	private bool _opened = false;
	private bool _killed = false;
	/// <summary>
	/// Shadows still inside this vortex; each is released (InVortex cleared) when it leaves.
	/// </summary>
	private List<RALSAVO_BasicShadow> _shadowsInside = new List<RALSAVO_BasicShadow>();

	/// <summary>
	/// True from Open until Close or Kill, while opening and once open.
	/// </summary>
	public bool AskedToOpen
	{
		get { return _askedToOpen; }
	}

	/// <summary>
	/// True once the opening asked by Open has lasted OpenTime, until Close or Kill.
	/// </summary>
	public bool Opened
	{
		get { return _opened; }
	}

	public float OpenTime
	{
		get { return _openTime; }
	}

	/// <summary>
	/// How long the vortex's arrival lasts from Open; callers time the boss exit and the path
	/// display against it.
	/// </summary>
	public float ArrivalDuration
	{
		get { return _arrivalDuration; }
	}

	/// <summary>
	/// An opening or open vortex can be killed at the end of the level, once.
	/// </summary>
	public bool CanBeKilled
	{
		get { return _askedToOpen && !_killed; }
	}

	void Awake()
	{
		// Closed until Open is called.
		SetVisible(false);
	}

	void Update()
	{
		ReleaseShadowsLeaving();
	}

	/// <summary>
	/// Starts the opening if it is not asked yet. Returns true only when the vortex is already
	/// open; false means it still has to open (OpenTime from the first call).
	/// </summary>
	public bool Open()
	{
		if (_opened)
		{
			return true;
		}

		if (!_askedToOpen && !_killed)
		{
			_askedToOpen = true;
			StopAllCoroutines();
			StartCoroutine(OpenCoroutine());
		}
		return false;
	}

	public void Close()
	{
		if (!_askedToOpen)
		{
			return;
		}

		_askedToOpen = false;
		_opened = false;
		StopAllCoroutines();
		StartCoroutine(CloseCoroutine(false));
	}

	/// <summary>
	/// Closes the vortex for good: it is destroyed once its closing is over.
	/// </summary>
	public void Kill()
	{
		if (_killed)
		{
			return;
		}

		_killed = true;
		_askedToOpen = false;
		_opened = false;
		StopAllCoroutines();
		StartCoroutine(CloseCoroutine(true));
	}

	/// <summary>
	/// Flash at the vortex when a shadow comes out of it; ends when the flash is over.
	/// </summary>
	public IEnumerator PlayApparitionFX()
	{
		if (_apparitionFXPrefab)
		{
			GameObject fx = (GameObject)Instantiate(_apparitionFXPrefab, transform.position, transform.rotation);
			if (fx.animation)
			{
				fx.animation.Play();
			}
			Destroy(fx, _apparitionFXDuration);
		}

		yield return new WaitForSeconds(_apparitionFXDuration);
	}

	private IEnumerator OpenCoroutine()
	{
		SetVisible(true);
		CYREVIO_Mgr.Sound.Play(_openClip, audio);

		yield return new WaitForSeconds(_openTime);

		_opened = true;
		CYREVIO_Mgr.Sound.Play(_loopClip, audio, true);
	}

	private IEnumerator CloseCoroutine(bool destroy_)
	{
		CYREVIO_Mgr.Sound.Play(_closeClip, audio);

		yield return new WaitForSeconds(_closeDuration);

		SetVisible(false);
		if (destroy_)
		{
			Destroy(gameObject);
		}
	}

	private void SetVisible(bool visible_)
	{
		foreach (Renderer rend in GetComponentsInChildren<Renderer>())
		{
			rend.enabled = visible_;
		}
	}

	/// <summary>
	/// Takes in the shadows still marked InVortex that stand in the vortex, and clears the mark of
	/// those that have walked out of it, so only the vortex a shadow came out of releases it.
	/// </summary>
	private void ReleaseShadowsLeaving()
	{
		if (!RALSAVO_LevelManager.Instance || RALSAVO_LevelManager.Instance.EnemiesList == null)
		{
			return;
		}

		foreach (RALSAVO_BasicShadow shadow in RALSAVO_LevelManager.Instance.EnemiesList)
		{
			if (shadow && shadow.InVortex && IsInside(shadow) && !_shadowsInside.Contains(shadow))
			{
				_shadowsInside.Add(shadow);
			}
		}

		for (int i = _shadowsInside.Count - 1; i >= 0; --i)
		{
			RALSAVO_BasicShadow shadow = _shadowsInside[i];
			if (!shadow)
			{
				_shadowsInside.RemoveAt(i);
			}
			else if (!IsInside(shadow))
			{
				_shadowsInside.RemoveAt(i);
				shadow.InVortex = false;
				shadow.UpdateLifeBarHiding();
			}
		}
	}

	private bool IsInside(RALSAVO_BasicShadow shadow_)
	{
		Vector3 offset = shadow_.transform.position - transform.position;
		offset.y = 0.0f;
		return offset.sqrMagnitude <= _radius * _radius;
	}
}
