/*
 * Passes the attached AudioSource and its inspector volume to the audio manager's SetLoudness when
 * the object starts.
 */
using UnityEngine;

public class CYREVIO_ConvertAudioSourceVolume : MonoBehaviour 
{
    void Start()
    {
        CYREVIO_AudioManager.SetLoudness(this.audio, this.audio.volume);
    }
}
