/*
 * A shadow that flies, with path-following plus separation as its spline-following steering, set
 * after base setup.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Shadows/RALSAVO_SliderShadow")]
public class RALSAVO_SliderShadow : RALSAVO_BasicShadow
{
	protected override void Awake()
	{
		base.Awake();
		_flying = true;
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
	}	
}
