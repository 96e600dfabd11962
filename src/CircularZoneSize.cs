/// <summary>
/// Size of a companion's light zone; the value, plus amplifier and bonus steps, indexes
/// RALSAVO_GlobalEnums.LIGHT_ZONE_SIZE (five radii, smallest first).
/// </summary>
public enum CircularZoneSize
{
	VerySmall	= 0,
	Small		= 1,
	Medium		= 2,
	Large		= 3,
	VeryLarge	= 4
}
