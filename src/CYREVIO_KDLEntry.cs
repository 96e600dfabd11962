/// <summary>
/// Holds one localization row: the text in the chosen language, a character and an expression
/// turned into the integer values of the global Character and Expression enums, and a voice-sound
/// state. The constructor maps known strings with switches. An unrecognized character leaves the
/// character at 0 and the name null, and an unrecognized expression leaves it at 0. Any sound state
/// other than Ready or NotYetReady becomes NONE. The character name is translated while the entry
/// is built, so it depends on what the localization dictionary holds at that moment.
/// CYREVIO_DialogueController reads Character and Expression to pick portrait layers, and SndState
/// decides whether a voice clip is loaded.
/// </summary>
public class CYREVIO_KDLEntry {
	public enum SoundState {
		NONE			= 0,
		READY			= 1,
		NOTYETREADY		= 2
	};
	
	private string _text;
	private int _character;
	private string _name;
	private int _expression;
	private SoundState _sndState;
	
	public CYREVIO_KDLEntry( string text_, string character_, string expression_, string sndState_ ) {
		_text = text_;
		
		switch( character_ ) {
			case "Will":
				_character = (int)global::Character.Will;
				_name = CYREVIO_LocalizationManager.Translate( "CHAR_ID001" );
				break;
			case "Doudou":
				_character = (int)global::Character.Doudou;
				_name = CYREVIO_LocalizationManager.Translate( "CHAR_ID002" );
				break;
			case "BosHospital":
				_character = (int)global::Character.BosHospital;
				_name = CYREVIO_LocalizationManager.Translate( "CHAR_ID003" );
				break;
			case "BossCar":
				_character = (int)global::Character.BossCar;
				_name = CYREVIO_LocalizationManager.Translate( "CHAR_ID004" );
				break;
			case "BossTree":
				_character = (int)global::Character.BossTree;
				_name = CYREVIO_LocalizationManager.Translate( "CHAR_ID005" );
				break; 
		}
		
		switch( expression_ ) {
			case "Angry":
				_expression = (int)global::Expression.Angry;
				break;
			case "Happy":
				_expression = (int)global::Expression.Happy;
				break;
			case "Neutral":
				_expression = (int)global::Expression.Neutral;
				break;
			case "Sad":
				_expression = (int)global::Expression.Sad;
				break;
			case "Surprised":
				_expression = (int)global::Expression.Surprised;
				break;
			case "Suspicious":
				_expression = (int)global::Expression.Suspicious;
				break;
		}
		
		switch( sndState_ ) {
			case "Ready":
				_sndState = SoundState.READY;
				break;
			case "NotYetReady" :
				_sndState = SoundState.NOTYETREADY;
				break;
			default:
				_sndState = SoundState.NONE;
				break;
		}
	}
	
	public string Text {
		get {
			return _text;
		}
	}
	
	public string Name {
		get {
			return _name;
		}
	}
	
	public int Character {
		get{
			return _character;
		}
	}
	
	public int Expression {
		get{
			return _expression;
		}
	}
	
	public SoundState SndState {
		get{
			return _sndState;
		}
	}
}
