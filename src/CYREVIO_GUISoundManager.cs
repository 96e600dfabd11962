/*
 * Holds the audio sources used for interface sounds and keeps their volume equal to the
 * effects-volume option when the game starts and after each level load. The first source is the
 * click sound and the second the hover sound.
 */
using UnityEngine;

public class CYREVIO_GUISoundManager : MonoBehaviour
{
	[SerializeField]
	private GameObject _GUISoundComponents = null;
	
	private static CYREVIO_GUISoundManager _instance = null;
	/// <summary>
	/// Stays empty if no components object is assigned, and then the two properties below throw
	/// IndexOutOfRangeException.
	/// </summary>
	private AudioSource[] _sources = new AudioSource[0];
	
	public static CYREVIO_GUISoundManager Instance {
		get {
			return _instance;
		}
	}
	public GameObject Components {
		get {
			return _GUISoundComponents;
		}
	}
	public AudioSource ClickAudioSource {
		get {
			return _sources[0];
		}
	}
	public AudioSource OverAudioSource {
		get {
			return _sources[1];
		}
	}

	void Awake() {
		_instance = this;
		
		if( ! _GUISoundComponents ) {
			return;
		}
		
		_sources = _GUISoundComponents.GetComponents<AudioSource>();
	}
	
	void Start() {
		foreach( AudioSource source in _sources ) {
			source.volume = CYREVIO_Mgr.Options.EffectsVolume;
			// Interface sounds ignore the listener volume, so the dialogue's muting of
			// AudioListener does not silence them.
			source.ignoreListenerVolume = true;
		}
	}
	
	void OnLevelWasLoaded() {
		foreach( AudioSource source in _sources ) {
			source.volume = CYREVIO_Mgr.Options.EffectsVolume;
		}
	}
}
