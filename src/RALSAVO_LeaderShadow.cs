/*
 * A shadow that counts down and then explodes, damaging nearby companions. SplineCustomValue is
 * the fuse length in seconds, and Update adds time to _blinkTime. Four coroutines started in Start
 * read that shared _blinkTime. BlinkCrest pulses the crest particle colours faster as the fuse
 * runs out, and TimerCoroutine shows a per-second counter. LastSecondsTicTacCouroutine plays a
 * ticking clip near the end, and ExplodeCoroutine fires once _blinkTime reaches the fuse length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Shadows/RALSAVO_LeaderShadow")]
public class RALSAVO_LeaderShadow : RALSAVO_BasicShadow
{
	[SerializeField]
	private ParticleAnimator _crestParticleAnimator;
	
	[SerializeField]
	private GameObject[] _explosionPrefabs;

	[SerializeField]
	private float _maxBlinkDelay = 1;
	[SerializeField]
	private float _minBlinkDelay = .2f;
	[SerializeField]
	private int[] _explosionDamageByLevel = new int[3];
	[SerializeField]
	private float[] _explosionRadiusByLevel = new float[3];
	[SerializeField]
	private LayerMask _companionLayer;
	[SerializeField]
	private Vector3 _explosionOffset = new Vector3(0, 0.1f, 0);
	
	[SerializeField]
	private UIPanel _textCounterPanel;
	
	[SerializeField]
	private AudioClip _explodeAudioClip;
	[SerializeField]
	private AudioClip _ticTacAudioClip;
	[SerializeField]
	private float _ticTacDuration = 3.0f;
	
	private Collider _invisibilityZone;
	private Material _material;
	private Color[] _originalCrestColors;

	private float _blinkTime = 0;
	private SpriteText _textNumber;
	private int _counter;

	protected override void Awake()
	{
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
	}

	protected override void Start()
	{
		base.Start();
		StartCoroutine(BlinkCrest());
		StartCoroutine(ExplodeCoroutine());
		StartCoroutine(LastSecondsTicTacCouroutine());
	}
	
	public override void Update()
	{
		base.Update();
		
		_blinkTime += Time.deltaTime;
		// The camera's forward direction is flattened, so the counter panel faces the camera while
		// staying upright.
		Vector3 lookDirection = Camera.main.transform.rotation * Vector3.forward;
		lookDirection.y = 0;
		_textCounterPanel.transform.LookAt(_textCounterPanel.transform.position + lookDirection, Vector3.up);
	}

	private IEnumerator BlinkCrest()
	{
		int i = 0;
		float blinkValue = SplineCustomValue;
		_counter = Mathf.CeilToInt(SplineCustomValue);
		_textNumber = _textCounterPanel.GetComponent<SpriteText>();
		
		StartCoroutine(TimerCoroutine());
		Color[] modifiedColors = _crestParticleAnimator.colorAnimation;
		Color[] destColors = _crestParticleAnimator.colorAnimation;
		_originalCrestColors = _crestParticleAnimator.colorAnimation;
		i = 0;
		// Darkens and fades the first five colour entries, which are the blink target colour.
		while (i < 5)
		{
			modifiedColors[i].r = 0.05f;
			modifiedColors[i].g = 0;
			modifiedColors[i].b = 0;
			modifiedColors[i].a = 0.2f;
			i++;
		}
		while (_lifePoints > 0)
		{


			// The blink delay shrinks linearly from _maxBlinkDelay to _minBlinkDelay over the
			// fuse; with max 1, min 0.2 and a fuse of 10, at 5 seconds it is 5/10*(-0.8)+1 = 0.6.
			blinkValue = _blinkTime / SplineCustomValue * (_minBlinkDelay - _maxBlinkDelay) + _maxBlinkDelay;
			float t = 0;
			// Fades toward the dark colours in steps of 5 times deltaTime, stopping once t reaches
			// 0.8 (about 0.16 s); the fade back runs from 0.2 up to 1.
			while (t < 0.8f)
			{
				t += Time.deltaTime * 5;
				i = 0;
				while (i < 5)
				{
					destColors[i] = Color.Lerp(_originalCrestColors[i], modifiedColors[i], t);
					i++;
				}
				_crestParticleAnimator.colorAnimation = destColors;
				yield return null;
			}
			yield return new WaitForSeconds(blinkValue);

			blinkValue = _blinkTime / SplineCustomValue * (_minBlinkDelay - _maxBlinkDelay) + _maxBlinkDelay;
			t = 0.2f;
			while (t < 1)
			{
				t += Time.deltaTime * 5;
				i = 0;
				while (i < 5)
				{
					destColors[i] = Color.Lerp(modifiedColors[i], _originalCrestColors[i], t);
					i++;
				}
				_crestParticleAnimator.colorAnimation = destColors;
				yield return null;
			}
			yield return new WaitForSeconds(blinkValue);
		}
	}
	
	private IEnumerator ExplodeCoroutine()
	{
		while (_blinkTime < SplineCustomValue)
			yield return null;
		
		// A shadow already killed before the fuse ends does not explode.
		if (_lifePoints <= 0)
			yield break;
		
		// Level starts at 1, so Level 1 uses index 0 of each per-level array.
		GameObject _explosionFX = (GameObject)Instantiate(_explosionPrefabs[Level-1],  transform.position, Quaternion.identity);
		 _explosionFX.transform.position = transform.position + _explosionOffset; 
		_explosionFX.animation.Play();
		Destroy(_explosionFX, 2);
		
		// Damage and the sound come one second after the effect appears.
		yield return new WaitForSeconds(1f);
		
		CYREVIO_Mgr.Sound.Play(_explodeAudioClip, audio, false);
		
		Collider[] detectedColliders = Physics.OverlapSphere(transform.position, _explosionRadiusByLevel[Level-1], _companionLayer);
		
		if (detectedColliders.Length > 0)
		{
			foreach (Collider coll in detectedColliders)
			{
				// Companion colliders sit on a child object, so the component is read from the
				// parent; companions that are Building take no damage.
				RALSAVO_BasicCompanion companion = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
			
				if (companion && !companion.Building)
					companion.Life -= _explosionDamageByLevel[Level - 1];
			}
		}
		
		HideLifeBar();
		
		Destroy(_crestParticleAnimator.gameObject);
		foreach (SkinnedMeshRenderer skin in _skins)
		{
			skin.enabled = false;
		}
		
		// The shadow is hidden and stopped but kept for 2.5 seconds before being destroyed.
		CanMove = false;
		Destroy(gameObject, 2.5f);
	}

	private IEnumerator TimerCoroutine()
	{
		_textNumber.renderer.material.renderQueue = 3500;
		// Counts from ceil(SplineCustomValue) down to 0 inclusive, one step per second: a fuse of
		// 3.2 shows 4, 3, 2, 1, 0.
		while (_counter >= 0)
		{
			_textNumber.Text = _counter.ToString();
			_textCounterPanel.BringIn();
			
			yield return new WaitForSeconds(1);
			_counter--;
		}
		_textCounterPanel.Dismiss();
		yield return new WaitForSeconds(0.5f);
	}
	private IEnumerator LastSecondsTicTacCouroutine()
	{
		// Waits until no more than _ticTacDuration seconds remain: with a fuse of 10 and a
		// duration of 3, ticking starts at 7 seconds.
		while ((SplineCustomValue - _blinkTime) > _ticTacDuration)
			yield return null;
		
		CYREVIO_Mgr.Sound.Play(_ticTacAudioClip, audio, true);
	}

	public override void Kill()
	{
		// Challenge progress is recorded before the base kill runs.
		CYREVIO_Mgr.Challenge.Challenges[23].Progress();
		base.Kill();
	}
}
