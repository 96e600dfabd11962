using UnityEngine;

[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_Firefly")]
public class RALSAVO_Firefly : MonoBehaviour, RALSAVO_IFogInteractor 
{		
	[SerializeField]		protected	GameObject					_lightCookie;
		
	private	bool					_lightoff;
	private ParticleEmitter			_particleEmitter;
	private	float					_range = 0.0F;
	
	/// <summary>
	/// The setter also toggles the light zone, cookie and particles together.
	/// </summary>
	public virtual bool Lightoff
	{
		get {return _lightoff;}
		set 
		{
			_lightoff = value;
			SwitchLight(!_lightoff);
		}
	}
	
	public bool  FogOvercast { get { return false; } }
	public Vector3 Position { get { return transform.position; } }
	public float Range { get { return _range; } }
	
	
	protected	virtual void Awake() 
	{
		_particleEmitter = GetComponentInChildren<ParticleEmitter>();
		_range = RALSAVO_LevelManager.GetLightRangeFromTaggedObject(gameObject);
	}
	
	protected	virtual void Start ()
	{
		// Ajout du feu follet dans la liste de gestion de brouillard
		RALSAVO_LevelManager.Instance.AddFireflyToList(this);
	}
	
	
	protected	void ActiveLightZone(bool active_)
	{
		RALSAVO_LightZone lightzone = GetComponentInChildren<RALSAVO_LightZone>();
		if(lightzone != null)
			lightzone.enabled = active_;
	}

	protected	void SwitchLight(bool onoff_)
	{
		// Active / desactive la zone d'efficacite de la lampe
		ActiveLightZone(onoff_);
		
		// Change l'etat du cookie de vision du feu follet
		_lightCookie.renderer.enabled = onoff_;
		
		// Active la particle du feu follet en meme temps
		if(_particleEmitter)
			_particleEmitter.emit = onoff_;
	}
	
	private	void OnDestroy()
	{
		RALSAVO_LevelManager.Instance.RemoveFireflyFromList(this);
	}
	
}
