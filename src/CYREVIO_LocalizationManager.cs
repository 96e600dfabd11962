/*
 * Loads the Localization text resource as CSV with a header row, picks the column whose header
 * matches the current language, and stores one CYREVIO_KDLEntry per row in a static Hashtable
 * keyed by the id in lower case. All access is static: Awake loads once, and setting Language
 * reloads with the new column. Translate, GetEntryFromID and CheckIfSoundAvailable all look up ids
 * without regard to case.
 */
using System;
using System.IO;
using System.Collections;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;


public class CYREVIO_LocalizationManager : MonoBehaviour {
	
	private static IDictionary _dictionary;
	private static CYREVIO_LocalizationManager _instance;
	private static bool _initialized;
	private static string _language;
	/// <summary>
	/// Index of the language column in each record; reset to 0 before every scan of the headers.
	/// </summary>
	private static int _langCode = 0;
	
	public static CYREVIO_LocalizationManager Instance {
		get {
			return _instance;	
		}
	}
	
	public static string Language {
		get {
			return _language;
		}
		// Setting the language rebuilds the dictionary at once.
		set {
			_language = value;
			Init( true );
		}
	}
	
	void Awake() {
		_instance = this;
		Init( false );
	}
	
	public static void Init( bool reinit_ ) {
		// Loads only on the first call unless a reload is forced.
		if( reinit_ || ! _initialized ) {

			_dictionary = new Hashtable();
			_langCode = 0 ;
			ReadCsv();
			_initialized = true ;
		}
	
		UnityEngine.Debug.Log("LocalizationManager initialized !");
	}
	
	
	
	private static void ReadCsv() {
		TextAsset textAsset = Resources.Load( "Localization", typeof( TextAsset ) ) as TextAsset;
		
		if( textAsset == null ){
			UnityEngine.Debug.LogError( "Le fichier Localization.txt est introuvable (dossiers Resources) !" ) ;
		}

		using( CsvReader csv = new CsvReader( new StringReader( textAsset.text ), true ) ) {
			// Get current language.
			string[] headers = csv.GetFieldHeaders();
			
			// With no language chosen, the system language name is used, which is also kept for
			// later reloads.
			if( _language == null || _language == string.Empty ) {
				_language = Application.systemLanguage.ToString();
			}

			// Headers are compared without regard to case; if _language is "french" and headers[5]
			// is "French", the scan stops at 5.
			while( _langCode < headers.Length ) {
				if( headers[_langCode].ToLower() == _language.ToLower() ) {
					break;
				}
				_langCode++;
			}
			
			// Default language, if not found prefered language.
			if( _langCode >= headers.Length ) {
				_langCode = 4; // English
			}

			while( csv.ReadNextRecord() ) {
				// Rows with an empty id are skipped. Column 1 is the character, 2 the expression
				// and 3 the sound state.
				if( csv[ 0 ] != string.Empty ) {
					string ID = csv[ 0 ];

					CYREVIO_KDLEntry entry = new CYREVIO_KDLEntry( csv[ _langCode ], csv[ 1 ], csv[ 2 ], csv[ 3 ] );
					
					// Hashtable.Add throws if two rows have ids equal after lower-casing.
					_dictionary.Add( ID.ToLower(), entry );
				}
			}
		}
	}
	
	public static string Translate( string id_ ) {
		string translation;
		// A null id becomes an empty key and falls through to the placeholder.
		string id = id_ == null ? string.Empty : id_.ToLower();
		
		if( _dictionary != null && _dictionary.Contains( id )) {
			CYREVIO_KDLEntry entry = _dictionary[id] as CYREVIO_KDLEntry;
			translation = entry.Text;
		}
		else {
			// The placeholder shows the id as given, not in lower case.
			translation = "<??? " + id_ + " ???>";
		}
		
		return translation;
	}
	
	public static CYREVIO_KDLEntry GetEntryFromID( string id_ ) {
		string id = id_.ToLower();
		// The Hashtable indexer returns null for a missing id rather than throwing.
		return _dictionary[ id ] as CYREVIO_KDLEntry;
	}
	
	public static bool CheckIfSoundAvailable( string id_ ) {
		string id = id_.ToLower();
		CYREVIO_KDLEntry entry = _dictionary[ id ] as CYREVIO_KDLEntry;
		
		// Only READY counts; NOTYETREADY and NONE both report no sound.
		if( entry.SndState == CYREVIO_KDLEntry.SoundState.READY ) {
			return true;
		}
		
		return false;
	}
}
