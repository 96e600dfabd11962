/*
 * Makes its object disappear after a set lifetime. Start waits out the lifetime minus the blink
 * window, runs the blinking coroutine to completion, then destroys the GameObject. During that
 * window the renderer is toggled by a repeating invoke with a random first delay, and it is
 * switched back on before destruction.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Interactions/CYREVIO_DeleteAfterTime")]
public class CYREVIO_DeleteAfterTime : MonoBehaviour 
{
    #region Variables

    [SerializeField]
    private float _totalLifeTime;
    [SerializeField]
    private float _blinkTime;
    [SerializeField]
    private float _blinkFrequency;

    private float _startTime;
    private float _currentTime;
    #endregion

    #region Unit Method

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(_totalLifeTime - _blinkTime);
        yield return StartCoroutine(BlinkingCoroutine());
        Destroy(gameObject);
    }

    #endregion

    #region Extended Methods

    private void Blinking()
    {
        renderer.enabled = !renderer.enabled;
    }

    private IEnumerator BlinkingCoroutine()
    {
        // The random first delay lies in [0, _blinkFrequency], so several objects spawned together
        // don't toggle in step.
        InvokeRepeating("Blinking", Random.Range(0.0f, _blinkFrequency), _blinkFrequency);

        yield return new WaitForSeconds(_blinkTime);
        CancelInvoke("Blinking");
        renderer.enabled = true;
    }

    #endregion
}
