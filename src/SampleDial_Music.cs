/*
 * Runs a scripted demo of the music and dialogue managers and writes each step to a GUIText. The
 * steps are play, muffle, a dialogue line, unmuffle, a crossfade, a fade-out and a fade-in. Awake
 * creates the managers from a prefab only when none exist yet, and can force the English language.
 */
using UnityEngine;
using System.Collections;

public class SampleDial_Music : MonoBehaviour {

	public bool _forceEnglish;
    public GameObject _GameManagersPrefab;

    public string _dialName = string.Empty;

	void Awake()
	{
        if (FindObjectOfType(typeof(CYREVIO_Mgr)) == null)
            GameObject.Instantiate(_GameManagersPrefab);

		guiText.material.color = Color.white;
		if(_forceEnglish)
		{
            CYREVIO_LocalizationManager.Language = "English";
		}
	}

	IEnumerator Start()
	{
        CYREVIO_Mgr.Dialogue.InitDials();
        

        CYREVIO_Mgr.Music.Play(0, true);
		guiText.text = "Musique 1 : Play | Musique 2 : Play Silent";
		yield return new WaitForSeconds( 5.0f );
		
		guiText.text = "Muffle Musique 1";
        yield return StartCoroutine(CYREVIO_Mgr.Music.Muffle(true));
		guiText.text = "Musique 1 muffled : Dialogue active";
		
        // The dialogue coroutine is awaited, so music 1 stays muffled for the whole dialogue.
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(_dialName, true));
        
        // The unmuffle is started but not awaited, so the text update and the 5 second wait begin
        // while it runs.
        StartCoroutine(CYREVIO_MusicManager.Instance.Muffle(false));
		guiText.text = "Music 1 End of Muffle : Dialogue inactive";
		
		yield return new WaitForSeconds( 5.0f );
		guiText.text = "Crossfade between Music 1 and Music 2 ";
        // The crossfade takes 5 seconds, and the next text appears only when it ends.
        yield return StartCoroutine(CYREVIO_Mgr.Music.Switch(5.0f));
		
		guiText.text = "Music 2 is playing | Musique 1 : Play Silent";
		yield return new WaitForSeconds( 10.0f );
		
		guiText.text = "Fade out music 2";
        yield return StartCoroutine(CYREVIO_Mgr.Music.FadeOut(1, 5.0f, false));
		
		guiText.text = "Fade in music 1";
        yield return StartCoroutine(CYREVIO_Mgr.Music.FadeIn(0, 5.0f));
		
		guiText.text = "Musique 1 : Play | Musique 2 : Play Silent";
	}
}
