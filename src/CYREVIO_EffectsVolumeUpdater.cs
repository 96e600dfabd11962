/*
 * Scales every AudioSource on the object by the global effects volume and rescales them whenever
 * that option changes. Start stores each source's original volume in a hashtable keyed by the
 * source and subscribes to the change event. OnVolumeChanged multiplies the stored originals, and
 * OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tools/CYREVIO_EffectsVolumeUpdater")]

public class CYREVIO_EffectsVolumeUpdater : MonoBehaviour
{
    [SerializeField]
    private bool _ignoreAudioListener;

    private Hashtable _audioSourcesHash;

    void Awake()
    {
        _audioSourcesHash = new Hashtable();
    }

    void Start()
    {
        CYREVIO_Mgr.Options.EffectsVolumeChanged += new CYREVIO_GameOptions.EffectsVolumeEventHandler(OnVolumeChanged);

        AudioSource[] audioSources = this.GetComponents<AudioSource>();

        foreach (AudioSource source in audioSources)
        {
            // Storing the volume from before scaling keeps changes from compounding. An original
            // of 0.8 with the option at 0.5 gives 0.4, and a later change to 1 gives 0.8 again.
            _audioSourcesHash.Add(source, source.volume);
            source.volume *= CYREVIO_Mgr.Options.EffectsVolume;
            source.ignoreListenerVolume = _ignoreAudioListener;
        }
    }

    private void OnVolumeChanged(float newValue_)
    {
        foreach (DictionaryEntry entry in _audioSourcesHash)
        {
            (entry.Key as AudioSource).volume = (float)entry.Value * newValue_;
        }
    }

    void OnDestroy()
    {
        CYREVIO_Mgr.Options.EffectsVolumeChanged -= new CYREVIO_GameOptions.EffectsVolumeEventHandler(OnVolumeChanged);
    }
}
