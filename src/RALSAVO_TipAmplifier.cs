/*
 * Shows the amplifier tip once per profile. Unless it has already been played or challenge mode is
 * on, it listens for built companions. The first time a companion is built with an amplifier-layer
 * collider inside its updated light range, it unsubscribes and shows the tip. It then waits for
 * the level to end and marks the tip as played only if the level was won.
 */
using UnityEngine;
using System.Collections;

public class RALSAVO_TipAmplifier : MonoBehaviour
{
    [SerializeField]
    private LayerMask _amplifierLayer;

	void Start ()
	{
        if (CYREVIO_Mgr.Profile.AmplifierTipsPlayed || CYREVIO_Mgr.Profile.ChallengeModeActivated)
            enabled = false;
        else
            RALSAVO_LevelManager.Instance.CompanionBuilt += OnCompanionBuilt;
	}
	
	void OnCompanionBuilt(RALSAVO_BasicCompanion bco_)
	{	
		// The sphere radius is the companion's UpdatedLightRange, and the layer mask limits hits
		// to amplifier colliders.
		Collider[] colliders = Physics.OverlapSphere(bco_.transform.position, bco_.UpdatedLightRange, _amplifierLayer);
		if (colliders.Length > 0)
		{
			RALSAVO_LevelManager.Instance.CompanionBuilt -= OnCompanionBuilt;

            // Don't try to get back, the coroutine already started, it will finish properly
            StartCoroutine(TipCoroutine());
		}
	}

    IEnumerator TipCoroutine()
    {
        CYREVIO_Mgr.Tips.Show("TUTO_ID008", 7);
        yield return StartCoroutine(WaitForWon());

        if (RALSAVO_LevelManager.Instance.Winner)
            CYREVIO_Mgr.Profile.AmplifierTipsPlayed = true;
    }

    IEnumerator WaitForWon()
    {
        while (!RALSAVO_LevelManager.Instance.Ended)
            yield return null;
    }
}
