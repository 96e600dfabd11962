/*
 * Marks its grid tile as an amplifier and exposes damage and light-zone size modifiers that depend
 * on its type. Start converts the world position to X4 grid coordinates, flags that tile,
 * registers with the level manager and turns particles off. OnDestroy unregisters it again. Types
 * that don't use a field fall back to neutral values: 1.0 for multipliers and 0 for size.
 */
using UnityEngine;

[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_Amplifier")]
public class RALSAVO_Amplifier : MonoBehaviour 
{
	public enum AmplifierType
	{
		Custom = 0,
		LightZone = 2,
	}
	
	protected int _posX = 0;
	protected int _posY = 0;
	[SerializeField]	protected AmplifierType _type;
	[SerializeField]	protected int _lightZoneSizeModifier;
	[SerializeField]	protected float _damagesModifier = 1.0f;
	[SerializeField]	protected float _lightZoneDamagesModifier = 1.0f;
	
	public int PosX {get{return _posX;}}
	public int PosY {get{return _posY;}}
	public float DamagesModifier
	{
		get
		{
			// Only Custom uses its own damage multiplier, so LightZone returns 1.0, which means no
			// change.
			switch(_type)
			{
			case AmplifierType.Custom:
				return _damagesModifier;
			default:
				break;
			}
			return 1.0f;
		}
	}
	public float LightZoneDamagesModifier
	{
		get
		{
			switch(_type)
			{
			case AmplifierType.Custom:
				return _lightZoneDamagesModifier;
			default:
				break;
			}
			return 1.0f;
		}
	}
	public int LightZoneSizeModifier
	{
		get
		{
			switch(_type)
			{
			// Custom and LightZone share the size modifier; any other value returns 0.
			case AmplifierType.Custom:
			case AmplifierType.LightZone:
				return _lightZoneSizeModifier;
			default:
				break;
			}
			return 0;
		}
	}
	public bool ActiveFX
	{
		get
		{
			// Uses the first ParticleEmitter found on this object or its children.
			ParticleEmitter fx = GetComponentInChildren<ParticleEmitter>();
			return fx.emit;
		}
		set
		{
			ParticleEmitter fx = GetComponentInChildren<ParticleEmitter>();
			fx.emit = value;
		}
	}
	
	
	public void Start()
	{
		// The position is read only once, so moving the object later doesn't update the tile.
		RALSAVO_GridController.Instance.GetGridPositionX4(transform.position, out _posX, out _posY);
		RALSAVO_GridController.Instance.SetTileStateX4(_posX, _posY, TileState.Amplifier);
		RALSAVO_LevelManager.Instance.AddAmplifierToDict(this);
		ActiveFX = false;
	}
	
	private void OnDestroy()
	{
		RALSAVO_LevelManager.Instance.RemoveAmplifierFromDict(this);
	}
	
	public void Stop()
	{
		GetComponentInChildren<ParticleEmitter>().emit = false;
		GetComponentInChildren<Projector>().enabled = false;
	}
}
