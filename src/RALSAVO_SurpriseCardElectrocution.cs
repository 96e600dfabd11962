/*
 * On activation, this malus may move pooled lightning effects onto a randomly chosen set of
 * points, plays its sound, and sets fog smoothing speed to 1 for three seconds. It also stuns and
 * damages every companion. Awake creates the effect pool parked at OUT_OF_SPACE_POS, and a
 * coroutine parks the effects again one second after activation.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/LevelBonus/SurpriseCards/Electrocution")]
public class RALSAVO_SurpriseCardElectrocution : RALSAVO_SurpriseCard
{
    [System.Serializable]
    public class TransformArray
    {
        public Transform[] transforms;
    }

    [SerializeField] int _damages;
    [SerializeField] float _stunDuration            = 15f;
    [SerializeField] float _stunRangeCoeff          = 0.5f;
    [SerializeField] TransformArray[] _lightingDownTransforms;
    [SerializeField] GameObject _lightingDownFXPrefab   = null;
    GameObject[]        _lightingDownFX                 = null;

    void Awake( )
    {
        if(_lightingDownFXPrefab == null) return;

        // The pool is sized to the largest point set, e.g. sets of 3 and 5 points give 5 effects.
        // A shorter chosen set leaves the extra effects parked.
        int maxTransformInArray = 0;
        foreach(TransformArray t in _lightingDownTransforms)
            maxTransformInArray = Mathf.Max(maxTransformInArray, t.transforms.Length);
        
        _lightingDownFX = new GameObject[maxTransformInArray];
        for (int i = 0; i < maxTransformInArray; i++)
		    _lightingDownFX[i] = (GameObject)GameObject.Instantiate(_lightingDownFXPrefab, RALSAVO_GlobalEnums.OUT_OF_SPACE_POS, Quaternion.identity);
    }

	public override void ActivateCard()
	{
		base.ActivateCard();

        if(_lightingDownFXPrefab != null)
        {
            TransformArray t = _lightingDownTransforms[Random.Range(0, _lightingDownTransforms.Length)];
            for(int i = 0 ; i < t.transforms.Length ; i++)
                _lightingDownFX[i].transform.position = t.transforms[i].position;
        }

        audio.Play();
        
        VolumeFogEffect.Instance.FogSmoothingSpeed = 1;
        StartCoroutine(RestoreFogSpeedCoroutine());

        var companionsList = RALSAVO_LevelManager.Instance.CompanionsList.ToArray(); //toArray pour eviter les list modified
		for(int i = 0 ; i < companionsList.Length ; i++)
		{
			// Every companion in the copy is stunned and damaged, with no check of its current
			// life.
			companionsList[i].ReduceLightZoneBriefly(_stunDuration,_stunRangeCoeff,true);
			companionsList[i].Life -= _damages;
		}
		
		StartCoroutine(DesactivateFXCoroutine());
	}
	
    IEnumerator DesactivateFXCoroutine()
	{
        yield return new WaitForSeconds(1.0f);
        if(_lightingDownFX == null) yield break;
        foreach(GameObject fx in _lightingDownFX)
            fx.transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
	}
	
	IEnumerator RestoreFogSpeedCoroutine()
	{
		// The speed goes to a fixed 0.2 after three seconds, not to the value held before
		// activation.
		yield return new WaitForSeconds(3.0f);
		VolumeFogEffect.Instance.FogSmoothingSpeed = 0.2f;
	}
}
