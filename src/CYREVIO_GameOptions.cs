/*
 * Stores player settings and notifies listeners when gamma or effects volume change. Camera
 * velocity is set as a 0 to 1 value, stored in the min to max range and read back either way. The
 * public fields let the values be serialized and edited while the properties carry the side
 * effects.
 */
using UnityEngine;

/// <summary>
/// Options interface for controling the game settings.
/// </summary>
[AddComponentMenu("Scripts/Global/CYREVIO_GameOptions")]
public class CYREVIO_GameOptions : MonoBehaviour
{
	public bool _firstTime = true ;
	public int _language ;
	public int _subtitle ;
	public delegate void GammaEventHandler () ;
	public delegate void EffectsVolumeEventHandler (float newVolume_) ;
	
	/// <summary>
	/// Both events start with an empty handler, so raising them with no subscribers does not throw.
	/// </summary>
	public event GammaEventHandler GammaChanged = delegate{} ;
	public event EffectsVolumeEventHandler EffectsVolumeChanged = delegate{} ;
	
	[SerializeField]
	private float _minCameraVelocity = .25f ;
	[SerializeField]
	private float _maxCameraVelocity = 1.75f ;
	
	public int _gamma = 5 ;
	public float _effectsVolume = 0.5f;
	public float _musicVolume = 0.5f;
	public float _cameraVelocity = 0.5f;
	public Color _ambientDarkest;
	public Color _ambientLightest;
	
	private int _quality = 4 ;
	
    public bool FirstTime {
        get{ return _firstTime; }
		set{ _firstTime = value; }
	}
	public int Language {
		get{ return _language; }
		set{ _language = value; }
	}
	public int Subtitle {
		get{ return _subtitle; }
		set{ _subtitle = value; }
	}
	public int Gamma {
		get{ return _gamma; }
		set {
			_gamma = value ;
			GammaChanged () ;
		}
	}
	public float EffectsVolume {
		get{ return _effectsVolume; }
		set {
			_effectsVolume = value ;
			// The movie player gets the new volume first, then the subscribers.
			CYREVIO_Mgr.Movie.SetVolume(value);
			
			EffectsVolumeChanged( value ) ;
		}
	}
	public float MusicVolume {
		get{ return _musicVolume; }
		set{ _musicVolume = value; }
	}
	public float CameraVelocity {
		get{ return _cameraVelocity; }
		// Maps 0 to 1 onto the min to max range; with the defaults, 0.5 gives 0.25 + 1.5 × 0.5 =
		// 1.0.
		set{ _cameraVelocity = _minCameraVelocity + ( _maxCameraVelocity - _minCameraVelocity ) * value; }
	}
	public float NormalizedCameraVelocity {
		// The inverse of the setter's mapping; a stored 1.0 gives (1.0 − 0.25) / 1.5 = 0.5.
		get{ return ( _cameraVelocity - _minCameraVelocity ) / ( _maxCameraVelocity - _minCameraVelocity ); }
	}
	public int Quality {
		get{ return _quality; }
		set{ _quality = value; }
	}
}
