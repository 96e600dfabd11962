/*
 * Plays scripted dialogues from the current scene. Each entry shows localized text in a panel with
 * a portrait on the left or right, may play a voice clip, and advances when Space is pressed or
 * the voice ends. PlayDial mutes the listener, can freeze time, locks UI input, muffles the music
 * and pauses the camera, then runs SetDialogueConfiguration, PlayEntryCoroutine and WaitForInput
 * for each entry before restoring those settings. Pause and Close work on the same shared fields
 * from outside. Dialogues are looked up by scene object name, so InitDials runs again after every
 * level load.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CYREVIO_DialogueController : MonoBehaviour
{
	private const int _NbExpressionByCharacter = 1;
	
	[SerializeField]
	private UIPanel _textPanel = null;
	[SerializeField]
	private UIButton _textButton = null;
	[SerializeField]
	private SpriteText _spriteText = null;
	[SerializeField]
	private UIButton _portraitButton = null;
	[SerializeField]
	private GameObject _dialogueComponents = null;
	[SerializeField]
	private float _portraitLOffset = 56.0f;
	[SerializeField]
	private float _portraitROffset = 440.0f;
	[SerializeField]
	private float _textLOffset = 292.0f;
	[SerializeField]
	private float _textROffset = 200.0f;
	/// <summary>
	/// Extra delay in seconds added before a voice starts, and again after a voice ends without a
	/// key press.
	/// </summary>
	[SerializeField]
	private float _voiceInOutTempo = 0.4f;
	
	/// <summary>
	/// Set in Awake, so the component that woke last is the one returned.
	/// </summary>
	private static CYREVIO_DialogueController _instance = null;
	
	private CYREVIO_CameraTD _camera;
	/// <summary>
	/// Maps a CYREVIO_DialogueInstance game object name to the object; InitDials rebuilds it.
	/// </summary>
	private IDictionary _dials;
	private DialogueEntry _currentEntry;
	private int _currentNbEntries;
	private int _currentDialNb;
	private bool _isPlaying;
	/// <summary>
	/// Voice playback position saved by Pause(true) and restored by Pause(false); 0 means there is
	/// nothing to restore.
	/// </summary>
	private int _currentTimeSamples;
	private Vector3 _guiScale;
	private float _aspectDelta;
	private float _cumulRatio;
	private AudioSource _audioSource;
	/// <summary>
	/// Length of the panel's dismiss transition, read in Start; it is the wait after each dismiss
	/// and part of the wait before each voice.
	/// </summary>
	private float _transDuration;
	private CYREVIO_KDLEntry _currentKDLEntry;
	private AudioClip _clip;
	/// <summary>
	/// Set only through Pause; while true, PlayEntryCoroutine and WaitForInput hold in place.
	/// </summary>
	private bool _globalPause;
	
	/// <summary>
	/// The row is the entry's character value and the column is its expression value; the cell is
	/// the portrait layer to show, and -1 shows none. For example, character 1 with expression 2
	/// gives layer 7. Rows 2 to 4 show one layer for every expression.
	/// </summary>
	private int[,] _expressionTable = new int[,] {
		{ -1,  0,  1,  2,  3,  4 },	// Will
		{  5,  6,  7, -1,  8,  // Doudou
		   9},
		{ 10, 10, 10, 10, 10, 10 },	// Boss
		{ 11, 11, 11, 11, 11, 11 },	// Voiture
		{ 12, 12, 12, 12, 12, 12 },	// Arbre
	};
	
	public static CYREVIO_DialogueController Instance {
		get {
			return _instance;
		}
	}
	
	public bool IsPlaying {
		get {
			return _isPlaying;
		}
	}

	private void Awake() {
		_instance = this;
		
		_dials = new Hashtable();
		_isPlaying = false;
		InitDials();
		
		// May be null if the main camera has no CYREVIO_CameraTD, which is why every use is
		// guarded with if( _camera ).
		_camera = Camera.mainCamera.GetComponent( typeof( CYREVIO_CameraTD ) ) as CYREVIO_CameraTD;
		_audioSource = _dialogueComponents.GetComponent( typeof( AudioSource ) ) as AudioSource;
	}
	
    void Start()
    {  	
		// Hide dialog box.
		_textPanel.StartTransition( UIPanelManager.SHOW_MODE.DismissForward ) ;
		// The first animation's duration stands for the whole dismiss transition.
		AnimParams dismissParams = _textPanel.GetTransition( UIPanelManager.SHOW_MODE.DismissForward ).animParams[0] ;
		_transDuration = dismissParams.duration;
		
		// Set render camera for EZGui components.
		SetEZGuiDependencies();
    }

	/// <summary>
	/// Each new level brings its own camera and dialogue objects, so both are looked up again and
	/// the panel is hidden.
	/// </summary>
	private void OnLevelWasLoaded( int level ) {
		SetEZGuiDependencies();
		   
		_camera = Camera.mainCamera.GetComponent( typeof( CYREVIO_CameraTD ) ) as CYREVIO_CameraTD;
		
		InitDials();
		_textPanel.Dismiss();		
	}
	
	public void InitDials() {
		// Hashtable.Add throws if two dialogue objects share a name.
		_dials.Clear();
		
		CYREVIO_DialogueInstance[] dialObjects = FindObjectsOfType( typeof( CYREVIO_DialogueInstance ) ) as CYREVIO_DialogueInstance[];
		foreach( CYREVIO_DialogueInstance dial in dialObjects ) {
			_dials.Add( dial.name, dial );
		}
			
		_spriteText.textId = string.Empty;
		_spriteText.Text = string.Empty;
	}
	
	/// <summary>
	/// A coroutine, so callers must run it with StartCoroutine. The restores at the end run only if
	/// it completes; Close handles the interrupted case.
	/// </summary>
	public IEnumerator PlayDial( string dialName_, bool pauseGame_ ) {
		// Silences everything that respects the listener volume; the voice source is set to ignore
		// it in PlayEntryCoroutine, so only the voice stays audible.
		AudioListener.volume = 0.0f;
		
		if( pauseGame_ ) {
			// With time frozen, the waits below go through CYREVIO_Mgr.Game.CustomWaitForSeconds.
			Time.timeScale = 0.0f;
		}
		
		UIManager.instance.LockInput();
		
		StartCoroutine( CYREVIO_Mgr.Music.Muffle( true ) );
		
		// Set camera in pause mode
		if( _camera ) _camera.PauseActive = true;
		
		// Get dial
		CYREVIO_DialogueInstance dial = _dials[dialName_] as CYREVIO_DialogueInstance;

		// Leaving here skips the restore steps below, so they are done before leaving.
		if( dial == null ) {
			Debug.LogError( "Dialogue " + dialName_ + " introuvable !");
			StartCoroutine( CYREVIO_Mgr.Music.Muffle( false ) );
			AudioListener.volume = 1.0f;
			if( pauseGame_ ) {
				Time.timeScale = 1.0f;
			}
			UIManager.instance.UnlockInput();
			if( _camera ) _camera.PauseActive = false;
			yield break;
		}

		// An empty entries array skips the loop, but the end wait and the restores still run.
		_currentNbEntries = dial.entries.Length;
		_currentDialNb = 0;
		_isPlaying = true;
		
		// Loop on entries
		while( _currentDialNb < _currentNbEntries ) {		
			_currentEntry = dial.entries[_currentDialNb];
						
			SetDialogueConfiguration();
			_textPanel.BringIn();
			
			// Play dialogue entry until the player press the key.
			yield return StartCoroutine( PlayEntryCoroutine() );
			
			// The index moves on before the dismiss, so Close or a second reader sees the next
			// entry number while the panel closes.
			++_currentDialNb;
			_textPanel.Dismiss();			
			// Lets the panel finish closing before the next entry brings it back.
			yield return StartCoroutine( CYREVIO_Mgr.Game.CustomWaitForSeconds( _transDuration ) );
		}
		
		_isPlaying = false;
		
		StartCoroutine( CYREVIO_Mgr.Music.Muffle( false ) );
		
		// Reinit AudioListeners.
		AudioListener.volume = 1.0f;
		
		yield return StartCoroutine( CYREVIO_Mgr.Game.CustomWaitForSeconds( _transDuration ) );
		
		// Only restores time if this call froze it; Close resets it to 1 in every case.
		if( pauseGame_ ) {
			Time.timeScale = 1.0f;
		}
			
		UIManager.instance.UnlockInput();
		
		// Reinit camera control.
		if( _camera ) _camera.PauseActive = false;
	}
	
	/// <summary>
	/// Resets the text fields before assigning, so the new id and translation replace the previous
	/// entry's. This overwrites the text set by SetDialogueConfiguration with the same entry's
	/// text, or with a placeholder when the id is unknown.
	/// </summary>
	private IEnumerator PlayEntryCoroutine () {
		_spriteText.Clean();
		_spriteText.textId = string.Empty;
		_spriteText.Text = string.Empty;
		_spriteText.textId = _currentEntry._id;
		_spriteText.Text = CYREVIO_LocalizationManager.Translate( _currentEntry._id );
		
		Debug.Log( _spriteText.Text );
		
		// Wait for the textbox in transition to finish.
		yield return StartCoroutine( CYREVIO_Mgr.Game.CustomWaitForSeconds( _transDuration + _voiceInOutTempo ) );
				
		// Wait if game is paused globally
		while( _globalPause ) {
			yield return null;
		}
		
		// Start acting voice
		_clip = null;
		if( CYREVIO_LocalizationManager.CheckIfSoundAvailable( _currentEntry._id ) ) {
			Debug.Log( "Sound to load : " + _currentEntry._id );
			// Voice clips are loaded by the entry id in upper case.
			_clip = Resources.Load( _currentEntry._id.ToUpper() ) as AudioClip;
		
			if( _clip ) {
				_audioSource.volume = CYREVIO_Mgr.Options.EffectsVolume;
				_audioSource.mute = false;
				// Keeps the voice audible even though PlayDial set AudioListener.volume to 0.
				_audioSource.ignoreListenerVolume = true;
				CYREVIO_Mgr.Sound.Play( _clip, _audioSource );
			}
		}
		
		yield return StartCoroutine(WaitForInput(KeyCode.Space));
	}

	/// <summary>
	/// The loop runs while paused, or while no key was pressed and either there is no clip or the
	/// clip is still playing. So a voiced entry ends when its clip finishes or Space is pressed,
	/// and an unvoiced entry ends only on Space.
	/// </summary>
	private IEnumerator WaitForInput( KeyCode key_ ) {
		bool keyPressed = false;
		
		while( _globalPause || !keyPressed && ( _clip == null || _audioSource.isPlaying ) ) {
			// Spends an extra frame while the panel is still transitioning.
			if( _textPanel.IsTransitioning ) {
				yield return null;
			}
			
			if( ! _globalPause && Input.GetKeyDown( key_ ) ) {
				keyPressed = true;
			}
			yield return null;
		}
		
		// Stop acting voice
		_audioSource.Stop();
		_audioSource.mute = true;
		
		// After a key press the next step follows at once; after a natural end there is a pause of
		// one tempo.
		if( ! keyPressed ) {
			yield return StartCoroutine(CYREVIO_Mgr.Game.CustomWaitForSeconds(_voiceInOutTempo));
		}
	}
	
	private void SetDialogueConfiguration() {	
		// Trouver l'ID dans le Kdl.
		CYREVIO_KDLEntry kdlEntry = CYREVIO_LocalizationManager.GetEntryFromID( _currentEntry._id );

		// A missing entry is logged and the configuration is left as it is.
		if( kdlEntry == null ) {
			Debug.LogError( "Attention pas d'entrée pour le dialogue " + _currentEntry._id + " dans le KDL !" );
			return;
		}
		
		// Changer le texte.
		_spriteText.Text = kdlEntry.Text;
		
		// Sélectionner le fond en fonction de l'alignement.
		Vector3 textSpritePosition = _spriteText.transform.localPosition;
		// Any alignment other than Left or Right leaves the portrait and text where they were.
		switch( _currentEntry._align ) {
			case Align.Left:
				SetPortrait( kdlEntry.Character, kdlEntry.Expression, false );	
				
				_spriteText.transform.localPosition = new Vector3( _textLOffset, textSpritePosition.y, textSpritePosition.z );
				break;
			
			case Align.Right:
				SetPortrait( kdlEntry.Character, kdlEntry.Expression, true );
				
				_spriteText.transform.localPosition = new Vector3( _textROffset, textSpritePosition.y, textSpritePosition.z );
				break;
		}
	}
	
	private void SetPortrait( int character_, int expression_, bool right_ ) {	
		Vector3 pos = _portraitButton.transform.localPosition;
		Vector3 rot = _portraitButton.transform.localRotation.eulerAngles;
		
		// A right-side portrait is mirrored by turning it 180 degrees around Y.
		if( right_ ) {
			_portraitButton.transform.localPosition = new Vector3( _portraitROffset, pos.y, pos.z );
			rot.y = 180;
		}
		else {
			_portraitButton.transform.localPosition = new Vector3( _portraitLOffset, pos.y, pos.z );
			rot.y = 0;
		}
		
		_portraitButton.transform.localRotation = Quaternion.Euler( rot.x, rot.y, rot.z );		

		for( int i = 0; i < _portraitButton.layers.Length; ++i ) {
			// Turn off all layers.
			_portraitButton.layers[i].renderer.enabled = false;
		}
		
		// Turn on corresponding layer.
		int idx = _expressionTable[character_, expression_];
		// Only a non-negative index below the layer count lights a layer; -1 lights none.
		if( idx >= 0 && idx < _portraitButton.layers.Length ) {
			_portraitButton.layers[idx].renderer.enabled = true;
		}
	}
	
	private void SetEZGuiDependencies() {
		// Set UIManager.
		// Recupérer tous les objets qui contiennent un script implémentant l'interface IUseCamera.
		Component[] components = _dialogueComponents.GetComponentsInChildren( typeof( IUseCamera ), true );

		if( components != null && components.Length > 0 )
		{
			// Fill in the component with our ui camera
			if(UIManager.Exists() && UIManager.instance.uiCameras.Length > 0)
			{
				foreach(IUseCamera useCamera in components)
					useCamera.RenderCamera = UIManager.instance.uiCameras[0].camera;
			}
			else
			{
				foreach(IUseCamera useCamera in components)
					useCamera.RenderCamera = Camera.mainCamera;
			}
		}
	}
	
	public void Pause( bool state_ ) {
		if( state_ ) {
			_globalPause = true;
			
			// A nonzero position means a voice has started. It is muted rather than stopped, so
			// unpausing can resume from the saved sample.
			if( _audioSource.timeSamples > 0 ) {
				_currentTimeSamples = _audioSource.timeSamples;
				_audioSource.mute = true;
			}
			else {
				_currentTimeSamples = 0;
			}
		}
		else {
			_globalPause = false;
			
			if( _currentTimeSamples > 0 ) {
				_audioSource.timeSamples = _currentTimeSamples;
				_audioSource.mute = false;
			}
		}
	}
	
	// To call when game is stopping during dial.
	public void Close() {
		// Does nothing when no dialogue is playing.
		if( _isPlaying ) {
			_audioSource.Stop();
			_audioSource.mute = true;
				
			// Stops PlayDial and every nested coroutine this component started, so the restores
			// PlayDial would do are repeated here.
			StopAllCoroutines();
			_spriteText.textId = string.Empty;
			_spriteText.Text = string.Empty;
			_textPanel.Dismiss();
			
			StartCoroutine( CYREVIO_Mgr.Music.Muffle( false ) );
			AudioListener.volume = 1.0f;
			Time.timeScale = 1.0f;
			UIManager.instance.UnlockInput(); 
			
			// Reinit camera control.
			if( _camera ) _camera.PauseActive = false;	
			
			_isPlaying = false;
		}
	}
}
