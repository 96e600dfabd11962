using UnityEngine;

/// <summary>
/// Play the sound triggered by animation event
/// </summary>
[AddComponentMenu("Scripts/Tools/CYREVIO_PlaySoundOnAnimationEvent")]
[RequireComponent(typeof(AudioSource))]
public class CYREVIO_PlaySoundOnAnimationEvent : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] _clips;

    /// <summary>
    /// Play sound of index
    /// </summary>
    /// <param name="clipId_">Id of the sound. Cf. _clips.</param>
    private void PlaySoundEvent(int clipId_)
    {
        // clipId_ is the animation event's int parameter and must be a valid index into _clips.
        CYREVIO_Mgr.Sound.Play(_clips[clipId_], audio);
    }
}
