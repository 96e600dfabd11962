/*
 * Forwards an animation event to the mode selector, which activates the queued companion.
 */
using UnityEngine;

[AddComponentMenu("Scripts/VFX/RALSAVO_WilliamLayFX")]
public class RALSAVO_WilliamLayFX : MonoBehaviour
{
    #region Animation Event
    void ActivateQueuedCompanionEvent()
    {
        RALSAVO_ModeSelector.Instance.ActivateQueuedCompanion();
    }
    #endregion
}
