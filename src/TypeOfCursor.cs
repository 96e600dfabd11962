/// <summary>
/// The mouse cursors the cursor manager shows.
/// </summary>
public enum TypeOfCursor
{
	Normal,
	PickAxe,
	Target
}
