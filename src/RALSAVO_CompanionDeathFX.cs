/*
 * Plays a one-shot death effect parented under a companion. An animation event destroys the
 * companion, and a later event destroys the effect itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/VFX/RALSAVO_CompanionDeathFX")]
public class RALSAVO_CompanionDeathFX : MonoBehaviour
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
    void KillCompanionEvent()
    {
        // Destroying a GameObject also destroys its children, so the effect detaches first to
        // survive until EndEvent. A parent must exist.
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
