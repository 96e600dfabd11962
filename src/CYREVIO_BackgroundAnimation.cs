/*
 * Plays the attached AudioSource's clip together with every listed Animation, first after an
 * initial delay and then again and again for as long as the application runs. Start is a
 * coroutine, so the endless loop only resumes between frames and never blocks one.
 */
using UnityEngine;
using System.Collections;

// Animation and sound synchronized
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Scripts/Tools/CYREVIO_BackgroundAnimation")]
public class CYREVIO_BackgroundAnimation : MonoBehaviour
{
    [SerializeField] private float _firstTimeAnimDelay;
    [SerializeField] private float _animDelay;
    [SerializeField] private float _animRandomDelay;

    [SerializeField] private Animation[] _animsToSynchro;

    IEnumerator Start()
    {
        // An empty array ends the coroutine before any sound or animation plays.
        if (_animsToSynchro.Length == 0)
        {
            Debug.LogWarning("Un backgroundAnimation est lié à aucune animation !");
            yield break;
        }

        yield return new WaitForSeconds(_firstTimeAnimDelay);

        CYREVIO_Mgr.Sound.Play(this.audio.clip, this.audio);

        foreach (Animation anim in _animsToSynchro)
        {
            anim.Play();
        }

        while (Application.isPlaying)
        {

            // Each cycle waits the base delay plus a random extra. With _animDelay 2 and
            // _animRandomDelay 1, each wait falls between 2 and 3 seconds.
            yield return new WaitForSeconds(_animDelay + Random.Range(0.0f, _animRandomDelay));

            CYREVIO_Mgr.Sound.Play(this.audio.clip, this.audio);

            foreach (Animation anim in _animsToSynchro)
            {
                anim.Play();
            }
        }



    }
}
