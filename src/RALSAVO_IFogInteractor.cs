using UnityEngine;

/// <summary>
/// Something that opens or clears the fog around it: VolumeFogEffect draws a light zone of Range at
/// Position, and leaves it out while FogOvercast is true.
/// </summary>
public interface RALSAVO_IFogInteractor
{
	bool FogOvercast { get; }
	Vector3 Position { get; }
	float Range { get; }
}
