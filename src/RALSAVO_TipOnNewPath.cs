/*
 * Counts WaveAppeared events and, on the _atWaveNumber-th one (2 by default), shows the _tipId
 * tip, then unsubscribes so it is shown only once.
 */
using UnityEngine;

public class RALSAVO_TipOnNewPath : MonoBehaviour
{
    [SerializeField]
    private string _tipId;

    private int _waveCount;
    [SerializeField]
    private int _atWaveNumber = 2;

    void Start()
    {
        _waveCount = 0;
        RALSAVO_WavesSequencer.Instance.WaveAppeared += OnNewPath;
    }

    void OnNewPath()
    {
        _waveCount++;

        if (_waveCount >= _atWaveNumber)
        {
            CYREVIO_Mgr.Tips.Show(_tipId, 7);
            RALSAVO_WavesSequencer.Instance.WaveAppeared -= OnNewPath;
        }
    }
}
