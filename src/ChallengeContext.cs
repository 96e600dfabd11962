/// <summary>
/// When a challenge is checked: on the map, at the end of a level, at once, or anywhere.
/// </summary>
public enum ChallengeContext
{
	Map,
	EndOfLevel,
	Immediate,
	General
}
