/*
 * Gathers the game's global managers into static fields, so any script reaches them through
 * CYREVIO_Mgr's static properties. Awake keeps one persistent instance: an instance that finds
 * more than one CYREVIO_Mgr in the scene destroys its own game object and returns. Otherwise it
 * reads the components required by the attributes from its own object, reads the profile, options
 * and subtitle components from its children, and takes the data savers from the profile and
 * options objects. It then marks the object to survive scene loads. The properties return whatever
 * Awake stored, and only Profile and ProfileSaver can be replaced from outside.
 */
using UnityEngine;

/// <summary>
/// Global object manager, entry point for systems else where.
/// Note: CYREVIO_Mgr is arranged in the execution order before anything else, so
/// that the systems are initialized before any other scipts request it.
/// </summary>
[RequireComponent(typeof(RALSAVO_GameManager))]
[RequireComponent(typeof(RALSAVO_ChallengeManager))]
[RequireComponent(typeof(CYREVIO_AlertManager))]
[RequireComponent(typeof(CYREVIO_AudioManager))]
[RequireComponent(typeof(CYREVIO_MusicManager))]
[RequireComponent(typeof(CYREVIO_LocalizationManager))]
[RequireComponent(typeof(CYREVIO_SubtitleManager))]
[RequireComponent(typeof(CYREVIO_DialogueController))]
[RequireComponent(typeof(CYREVIO_DialogBoxManager))]
[RequireComponent(typeof(CYREVIO_MoviePlayer))]
[RequireComponent(typeof(CYREVIO_GUISoundManager))]
[RequireComponent(typeof(CYREVIO_TipsManager))]
[AddComponentMenu("Scripts/Global/CYREVIO_Mgr")]
public class CYREVIO_Mgr : MonoBehaviour {
	
	/// <summary>
	/// Static so they outlive scene changes and can be read without a reference to the manager
	/// object.
	/// </summary>
	private static RALSAVO_GameManager   gameManager;
	private static CYREVIO_GameOptions    gameSettings;
	private static RALSAVO_GameProfile   gameProfile;
	private static CYREVIO_MoviePlayer   moviePlayer;
	private static CYREVIO_AudioManager  audioManager;
	private static CYREVIO_MusicManager  musicManager;
	private static CYREVIO_LocalizationManager localizationManager;
	private static CYREVIO_DataSaver     settingsSaver;
	private static CYREVIO_DataSaver     profileSaver;
	private static CYREVIO_SubtitleManager subtitleManager;
	private static CYREVIO_DialogueController dialogueController;
	private static CYREVIO_DialogBoxManager dialogBoxManager;
	private static CYREVIO_CursorManager cursorManager;
	private static CYREVIO_GUISoundManager GUISoundManager;
	private static CYREVIO_TipsManager TipsManager;
	private static CYREVIO_AlertManager AlertManager;
	private static RALSAVO_ChallengeManager ChallengeManager;
	
	#region Properties
	public static RALSAVO_GameManager Game
	{
		get{ return gameManager; }
	}
	
	public static CYREVIO_GameOptions Options
	{
		get{ return gameSettings; }
	}
	
	public static RALSAVO_GameProfile Profile
	{
		get{ return gameProfile; }
		// Lets another profile object take the place of the one found among the children.
		set{ gameProfile = value; }
	}
	
	public static CYREVIO_MoviePlayer Movie
	{
		get{ return moviePlayer; }
	}
	
	public static CYREVIO_AudioManager Sound
	{
		get{ return audioManager; }
	}
	
	public static CYREVIO_MusicManager Music
	{
		get{ return musicManager; }
	}
	
	public static CYREVIO_LocalizationManager Localization
	{
		get{ return localizationManager; }
	}
	
	public static CYREVIO_DataSaver SettingsSaver
	{
		get{ return settingsSaver; }
	}
	
	public static CYREVIO_DataSaver ProfileSaver
	{
		get{ return profileSaver; }
		// Can be replaced alongside Profile so the saver matches the active profile.
		set{ profileSaver = value; }
	}

	public static CYREVIO_SubtitleManager Subtitle
	{
		get{ return subtitleManager; }
	}
	
	public static CYREVIO_DialogueController Dialogue
	{
		get{ return dialogueController; }
	}
	
	public static CYREVIO_DialogBoxManager DialogBox
	{
		get{ return dialogBoxManager; }
	}
	
	public static CYREVIO_CursorManager Cursor {
		get{ return cursorManager; }
	}
	
	public static CYREVIO_GUISoundManager GUISound {
		get{ return GUISoundManager; }
	}
	
	public static CYREVIO_TipsManager Tips {
		get{ return TipsManager; }
	}
	
	public static CYREVIO_AlertManager Alert {
		get{ return AlertManager; }
	}
	
	public static RALSAVO_ChallengeManager Challenge {
		get{ return ChallengeManager ; }
	}
	
	#endregion	
	
	/// <summary>
	/// Called by Unity to awake the object.
	/// </summary>
	void Awake() {
		// Leaving before the assignments keeps the statics pointing at the components of the
		// instance already in place.
		if( 1 < FindSceneObjectsOfType( typeof( CYREVIO_Mgr ) ).Length ) {
			Destroy( this.gameObject ) ;
			return ;
		}
		
		// Get components.
		gameManager = this.GetComponent<RALSAVO_GameManager>();
		moviePlayer = this.GetComponent<CYREVIO_MoviePlayer>();
		audioManager = this.GetComponent<CYREVIO_AudioManager>();
		musicManager = this.GetComponent<CYREVIO_MusicManager>();
		localizationManager = this.GetComponent<CYREVIO_LocalizationManager>();
		// These three come from children, so the profile, options and subtitle components may sit
		// on child objects.
		gameProfile = this.GetComponentInChildren<RALSAVO_GameProfile>();
		gameSettings = this.GetComponentInChildren<CYREVIO_GameOptions>();
		subtitleManager = this.GetComponentInChildren<CYREVIO_SubtitleManager>();
		dialogueController = this.GetComponent<CYREVIO_DialogueController>();
		dialogBoxManager = this.GetComponent<CYREVIO_DialogBoxManager>();
		cursorManager = this.GetComponent<CYREVIO_CursorManager>();
		GUISoundManager = this.GetComponent<CYREVIO_GUISoundManager>();
		TipsManager = this.GetComponent<CYREVIO_TipsManager>();
		AlertManager = this.GetComponent<CYREVIO_AlertManager>();
		ChallengeManager = this.GetComponent<RALSAVO_ChallengeManager>() ;
		
		// Get components of gameProfile object (child).
		profileSaver = gameProfile.GetComponent<CYREVIO_DataSaver>();
		
		// Get components of gameSettings object (child).
		settingsSaver = gameSettings.GetComponent<CYREVIO_DataSaver>();
		
		// Keeps the manager and its components alive across scene loads, so the statics stay
		// valid.
		DontDestroyOnLoad( this.gameObject );
	}
}
