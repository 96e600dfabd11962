/*
 * Plays a one-shot sell effect under a companion. Mid-clip it destroys the companion, and the
 * effect removes itself at the end.
 */
using UnityEngine;

[AddComponentMenu("Scripts/VFX/RALSAVO_CompanionSellFX")]
public class RALSAVO_CompanionSellFX : MonoBehaviour
{
    #region Unity
    void Start()
    {
        foreach (AnimationState state in animation)
            state.wrapMode = WrapMode.Once;

        animation.Play();
    }
	#endregion
	#region Animation Event
    void SellCompanionEvent()
    {
        // The effect unparents itself before destroying the companion so it keeps playing. It
        // assumes a parent is present.
        Transform parent = transform.parent;
        transform.parent = null;
        Destroy(parent.gameObject);
    }

    void EndEvent()
    {
        Destroy(gameObject);
    }
    #endregion
}
