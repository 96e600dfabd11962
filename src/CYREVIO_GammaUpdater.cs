using UnityEngine;

/// <summary>
/// Update the color correction curves component whenever gamma option is changed
/// </summary>
[AddComponentMenu("Scripts/Tools/CYREVIO_GammaUpdater")]
public class CYREVIO_GammaUpdater : MonoBehaviour
{
    /// <summary>
    /// The last of the component's ColorCorrectionCurves; at least one must be on this object, or
    /// the index in Start throws.
    /// </summary>
    private ColorCorrectionCurves _ccc;

    // Use this for initialization
    private void Start()
    {
        // Get from gameobject the ColorCorrectionCurves added lastly because there are 2 CCC in the scene
        // and the order doesn't seems to be constant
        ColorCorrectionCurves[] cccs = GetComponents<ColorCorrectionCurves>();
        _ccc = cccs[cccs.Length - 1];

        CYREVIO_Mgr.Options.GammaChanged += OnGammaChanged;
        // Applies the current option once at start, so the curves match it before any change event
        // fires.
        OnGammaChanged();
    }

    /// <summary>
    /// Callback on gamma value change. Updates color correction curves on scene camera.
    /// </summary>
    private void OnGammaChanged()
    {
        // Options.Gamma indexes both tables and must stay within 0..10; e.g. 0 maps the curve to
        // 0.0–0.5 and 10 maps it to 0.1–1.
        float gammaMin = RALSAVO_GlobalEnums.GAMMA_MIN[CYREVIO_Mgr.Options.Gamma];
        float gammaMax = RALSAVO_GlobalEnums.GAMMA_MAX[CYREVIO_Mgr.Options.Gamma];

        // Update the keys values of the 3 channels on each extrema
        Keyframe key = _ccc.redChannel.keys[0];
        // Keyframe is a struct, so the edited copy has to be written back with MoveKey.
        key.value = gammaMin;
        _ccc.redChannel.MoveKey(0, key);

        key = _ccc.greenChannel.keys[0];
        key.value = gammaMin;
        _ccc.greenChannel.MoveKey(0, key);

        key = _ccc.blueChannel.keys[0];
        key.value = gammaMin;
        _ccc.blueChannel.MoveKey(0, key);

        key = _ccc.redChannel.keys[_ccc.redChannel.keys.Length - 1];
        key.value = gammaMax;
        _ccc.redChannel.MoveKey(_ccc.redChannel.keys.Length - 1, key);

        key = _ccc.greenChannel.keys[_ccc.greenChannel.keys.Length - 1];
        key.value = gammaMax;
        _ccc.greenChannel.MoveKey(_ccc.greenChannel.keys.Length - 1, key);

        key = _ccc.blueChannel.keys[_ccc.blueChannel.keys.Length - 1];
        key.value = gammaMax;
        _ccc.blueChannel.MoveKey(_ccc.blueChannel.keys.Length - 1, key);

        // Asks the component to rebuild its curve textures from the new keys.
        _ccc.updateTextures = true;
    }

    private void OnDestroy()
    {
        // Unsubscribes so the options object stops calling a destroyed component.
        CYREVIO_Mgr.Options.GammaChanged -= OnGammaChanged;
    }
}
