/*
 * Tracks shadow objects inside this trigger sphere and, every LightDamageTick seconds, deals
 * continuous light damage to each one. Entering raises a shadow's OutsideFogCount; exiting or
 * disabling the zone lowers it again. Setting DamagesModifier recomputes the per-tick damage, and
 * ScaleDown shrinks the zone and then destroys it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/InteractiveObject/RALSAVO_LightZone")]
[RequireComponent(typeof(SphereCollider))]
public class RALSAVO_LightZone : MonoBehaviour
{
	private float _timeSinceLastTick;
	[SerializeField]
	private bool _activeTick = true;
	private System.Collections.Generic.List<RALSAVO_BasicShadow> _shadowsList = new System.Collections.Generic.List<RALSAVO_BasicShadow>();
	private int _damages;
	private float _damagesModifier = 1.0f;

	protected RALSAVO_BasicShadow _currentShadow;

	public float DamagesModifier
	{
		get { return _damagesModifier; }
		set
		{
			_damagesModifier = value;
			// Example: LightDamage 10 with modifier 1.5 gives 15, which is then passed through the
			// bonus pack adjustment.
			_damages = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightZoneDamages, Mathf.RoundToInt(RALSAVO_LevelManager.Instance.LightDamage * _damagesModifier));
		}
	}

	void Start()
	{
		_timeSinceLastTick = 0.0f;

		// Going through the property computes _damages; otherwise it would stay 0.
		DamagesModifier = 1.0f;
	}

	protected static bool isNull(MonoBehaviour p)
	{
		return (null == p);
	}

	void Update()
	{
		if (!_activeTick)
			return;

		_timeSinceLastTick += Time.deltaTime;

		if (_timeSinceLastTick > RALSAVO_LevelManager.Instance.LightDamageTick)
		{
			// Resetting to zero rather than subtracting drops any overshoot past the tick.
			_timeSinceLastTick = 0.0f;

			// Destroyed Unity objects compare equal to null, so they are dropped before being
			// damaged.
			_shadowsList.RemoveAll(isNull);

			foreach (RALSAVO_BasicShadow ralsavo in _shadowsList)
			{
				ralsavo.AddContinuousLightDamage(_damages);
			}
		}
	}

	protected virtual void OnTriggerEnter(Collider other_)
	{
		_currentShadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
		
		if (_currentShadow)
		{
			_shadowsList.Add(_currentShadow);
			_currentShadow.OutsideFogCount += 1;
		}
	}

	protected virtual void OnTriggerExit(Collider other_)
	{
		_currentShadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);

		if (_currentShadow)
		{
			// Decrements only for shadows actually tracked, which keeps the enter and exit counts
			// balanced.
			if (_shadowsList.Remove(_currentShadow))
				_currentShadow.OutsideFogCount -= 1;
	    }
	}

	protected virtual void OnDisable()
	{
		_shadowsList.RemoveAll(isNull);

		foreach (RALSAVO_BasicShadow ralsavo in _shadowsList)
		{
			ralsavo.OutsideFogCount -= 1;
		}

		_shadowsList.Clear();
	}

	public void ScaleDown()
	{
	    transform.parent=null;
		
	    // An inactive object cannot run a coroutine, so it is destroyed at once.
	    if( gameObject.active )
	    {
            StartCoroutine( ScaleDownCoroutine() );
        }
        else
        {
            Destroy( gameObject );
        }
	}

	public IEnumerator ScaleDownCoroutine()
	{
	    // our variable for storing time
	    float time       = 0.0f;	  
	    
	    float initialScale = transform.localScale.x;
	    // At 0.11 per second, time reaches 1 after about 9.1 seconds.
	    float scaleVelocity = 0.11f;
	    
	    while ( time < 1.0f )
	    {
	        time += scaleVelocity * Time.deltaTime;    	
	    	
	        transform.localScale = Vector3.one * Mathf.Lerp( initialScale, 0, time );
	    	
	        // let unity render what we have done this frame.
	        yield return null;
	    }
	    
	    Destroy(gameObject);
	}
}
