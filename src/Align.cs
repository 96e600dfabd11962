/// <summary>
/// Side of a dialogue entry's portrait and text.
/// </summary>
public enum Align
{
	Left,
	Right
}
