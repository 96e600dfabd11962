/*
 * Drives a cooldown mask by raising its material's _Cutoff from 0 to 1 over a given duration.
 * Awake keeps the renderer only if its material has that property, and Launch returns at once when
 * it doesn't.
 */
using UnityEngine;
using System.Collections;

public class CYREVIO_CooldownOverlay : MonoBehaviour
{
    [SerializeField] private GameObject _cooldownMask;

    private MeshRenderer _alphaGradientRenderer;
    
    private float _elapsedTime;

    void Awake()
    {
        MeshRenderer tempRenderer = _cooldownMask.GetComponent<MeshRenderer>();
        if (tempRenderer.material.HasProperty("_Cutoff"))
        {
            _alphaGradientRenderer = tempRenderer;
        }
    }

    public IEnumerator Launch(float duration_)
    {
        if (!_alphaGradientRenderer)
        {
            yield break;
        }

        _elapsedTime = 0f;
        while (_elapsedTime < 1)
        {
            // _elapsedTime is a 0 to 1 fraction, not seconds. With a duration of 4, each frame
            // adds deltaTime divided by 4, so the loop ends after about 4 seconds.
            _elapsedTime += Time.deltaTime / duration_;
            _alphaGradientRenderer.material.SetFloat("_Cutoff",Mathf.Lerp(0,1,_elapsedTime));

            yield return null;
        }
    }

    public void Hide()
    {
        _alphaGradientRenderer.enabled = false;
    }
}
