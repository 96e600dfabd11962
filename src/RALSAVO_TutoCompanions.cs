/*
 * The companions tutorial removes itself if it was already played. When launched, it waits for the
 * level intro, then _delay seconds, plays _dialog by name and marks the tutorial as played.
 */
using UnityEngine;
using System.Collections;

public class RALSAVO_TutoCompanions : RALSAVO_BaseTuto
{
    [SerializeField]
    private float _delay;
    [SerializeField]
    private CYREVIO_DialogueInstance _dialog;

    protected override void Start()
    {
        base.Start();

        if (CYREVIO_Mgr.Profile.CompanionsTutoPlayed)
        {
            // base.Start has already registered this component by the time it is destroyed.
            Destroy(this);
        }
    }

    public override IEnumerator TutoCoroutine()
    {
        while (!RALSAVO_LevelManager.Instance.IntroPlayed)
            yield return null;

        yield return new WaitForSeconds(_delay);

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(_dialog.name, true));

        CYREVIO_Mgr.Profile.CompanionsTutoPlayed = true;
    }
}
