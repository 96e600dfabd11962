/// <summary>
/// State of one grid tile. Unavailable must stay 0, the value of a tile never set.
/// </summary>
public enum TileState
{
	Unavailable = 0,
	Free,
	Busy,
	Collector,
	Amplifier
}
