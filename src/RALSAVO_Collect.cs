/*
 * A collection point that registers for fog handling and swaps its animation when boosted.
 * Boost(false) plays the out clip, and a coroutine waits for that clip to end before returning to
 * the idle clip.
 */
using UnityEngine;
using System.Collections;

public class RALSAVO_Collect : MonoBehaviour, RALSAVO_IFogInteractor 
{
	private float _range = 0.0F;

	public bool FogOvercast { get { return false; } }
	public Vector3 Position { get { return transform.position; }}
	public float Range { get { return _range; }}
	
	void Awake() 
	{
		_range = RALSAVO_LevelManager.GetLightRangeFromTaggedObject(gameObject);
	}
	
	void Start()
	{
		RALSAVO_LevelManager.Instance.AddCollectPointToList(this);
	}
	
	public void Boost(bool state_)
	{
		if(state_)
		{
			// Checking first keeps repeated Boost(true) calls from restarting the loop.
			if(!animation.IsPlaying("POINT_COLLECTE_BOOST_LOOP"))
			{
				animation.Play("POINT_COLLECTE_BOOST_LOOP");
			}
		}
		else
		{
			animation.Play("POINT_COLLECTE_BOOST_OUT");
			StartCoroutine(EndOfBoost());
		}
	}
	
	private IEnumerator EndOfBoost()
	{
		while(animation.IsPlaying("POINT_COLLECTE_BOOST_OUT"))
		{
			yield return null;
		}
		
		animation.Play("POINT_COLLECTE");
	}
			
}
