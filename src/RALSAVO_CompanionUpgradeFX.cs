/*
 * Plays a one-shot upgrade effect. At its event the effect tells the assigned companion to apply
 * the upgrade. The companion panel's upgrade button is refreshed when the effect starts and again
 * when it ends, if the panel exists.
 */
using UnityEngine;

[AddComponentMenu("Scripts/VFX/RALSAVO_CompanionUpgradeFX")]
public class RALSAVO_CompanionUpgradeFX : MonoBehaviour
{
    private RALSAVO_BasicCompanion _companion;
    #region Properties
    public RALSAVO_BasicCompanion Companion
    {
        set { _companion = value; }
    }

    #endregion
    #region Unity
    void Start()
	{
		foreach(AnimationState state in animation)
			state.wrapMode = WrapMode.Once;
		
		animation.Play();

        // The panel is optional: this is skipped when no instance is present.
        if (RALSAVO_CompanionPanel.Instance)
            RALSAVO_CompanionPanel.Instance.UpdateUpgradeButton();
	}
    #endregion

    #region Animation Event
    void UpgradeCompanionEvent()
    {
        // Companion must be set before this animation event fires.
        _companion.UpgradeEvent();
    }

    void EndEvent()
    {
        if (RALSAVO_CompanionPanel.Instance)
            RALSAVO_CompanionPanel.Instance.UpdateUpgradeButton();

        Destroy(gameObject);
    }
    #endregion
}
