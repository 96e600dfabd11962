/*
 * Hides and shows the level's William mesh through animation events, for example during a
 * teleport. Setting Hide to false turns both events into no-ops.
 */
using UnityEngine;

[AddComponentMenu("Scripts/VFX/RALSAVO_WilliamTeleportFX")]
public class RALSAVO_WilliamTeleportFX : MonoBehaviour
{
    #region Members
    private SkinnedMeshRenderer _skin;
    private bool _hide = true;
    #endregion
    #region Properties
    public bool Hide
    {
        set { _hide = value; }
    }
    #endregion
    #region Unity
    void Awake()
    {
        // Caches the first SkinnedMeshRenderer found under the William level object.
        _skin = RALSAVO_WilliamLevel.Instance.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
    }
    #endregion
    #region Animation Event
    void HideWilliamEvent()
    {
        // When _hide is false, the mesh keeps whatever visibility it had.
        if (_hide)
            _skin.enabled = false;
    }

    void ShowWilliamEvent()
    {
        if (_hide)
            _skin.enabled = true;
    }
    #endregion
}
