/*
 * Initializes the subtitle manager when the object starts, then ends.
 */
using UnityEngine;
using System.Collections;

public class SampleSubtitle : MonoBehaviour
{

    IEnumerator Start()
    {
        CYREVIO_Mgr.Subtitle.InitSubtitles();

        yield break;
    }
}
