/*
 * Loads and plays a named video, loops it between positions 478 and 1362, and seeks to 1363, just
 * past that range, when S is released.
 */
using UnityEngine;
using System.Collections;

public class SampleVideo : MonoBehaviour
{
    public string _videoName;
    public bool _loop;

    // Use this for initialization
    IEnumerator Start()
    {
        // The load is started but not awaited, so SeekLoop is called right after loading begins.
        StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay(_videoName, false, false, false));
        CYREVIO_Mgr.Movie.SeekLoop(478, 1362, false);
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.S))
        {
            CYREVIO_Mgr.Movie.Seek(1363);
        }

    }
}
