/*
 * Sets up a clamped "out" animation on layer 1 and a looping "walk" on layer 0, both slowed down.
 * After three seconds it crossfades to "out" and queues "walk" once.
 */
using UnityEngine;
using System.Collections;

public class Testblend : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		this.animation["out"].wrapMode = WrapMode.ClampForever;
		this.animation["walk"].wrapMode = WrapMode.Loop;
		
		this.animation["walk"].layer=0;
		// The higher layer lets "out" take precedence over "walk" while both are playing.
		this.animation["out"].layer=1;
		
		this.animation["out"].speed=0.1f;
		this.animation["walk"].speed=0.01f;
		
	}
	
	IEnumerator Start ()
	{
		yield return new WaitForSeconds(3.0f);
		this.animation.CrossFade("out") ;
		
		// Queues walk once.
		while(true)
		{
			yield return StartCoroutine(UpdateBis()) ;
			yield break ;
		}
	}
	
	IEnumerator UpdateBis () {
		this.animation.CrossFadeQueued("walk") ;
		yield return null ;
	}
}
