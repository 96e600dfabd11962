/// <summary>
/// Kind of a level. Level must stay 0: it is a new profile's current type.
/// </summary>
public enum LevelType
{
	Level = 0,
	Bonus,
	Boss,
	Map,
	Nightmare
}
