/*
 * Drives a one-shot build effect for a companion through animation events. The owner sets
 * Companion and LightFxPrefab, which spawns a light effect at once. The clip then tells the
 * companion when to scale, stops the light's emission when the build ends, and finally destroys
 * both objects.
 */
using UnityEngine;

[AddComponentMenu("Scripts/VFX/RALSAVO_CompanionBuildFX")]
public class RALSAVO_CompanionBuildFX : MonoBehaviour
{
    #region Members
    [SerializeField]
    private Vector3 _zoneLightOffset;

    private RALSAVO_BasicCompanion _companion;
    private GameObject _lightFx;
    #endregion
    #region Properties
    public RALSAVO_BasicCompanion Companion
    {
        set { _companion = value; }
    }

    public GameObject LightFxPrefab
    {
        set
        {
            // A null prefab is ignored. The spawn position is taken at the moment of assignment.
            if (value)
                _lightFx = (GameObject)Instantiate(value, transform.position + _zoneLightOffset, Quaternion.identity);
        }
    }
    #endregion
    #region Unity
    void Start()
    {
        // Each clip is set to play once so the closing events fire a single time.
        foreach (AnimationState state in animation)
            state.wrapMode = WrapMode.Once;

        animation.Play();
    }
    #endregion
    #region Animation Event
    void ScaleCompanionEvent()
    {
        _companion.BuildScaling();
    }

    void EndScaleEvent()
    {
        // Expects the light effect to exist, so LightFxPrefab must have been given a prefab.
        _lightFx.particleEmitter.emit = false;
        _companion.BuildEnded();
    }

    void EndEvent()
    {
        Destroy(_lightFx);
        Destroy(gameObject);
    }
    #endregion
}
