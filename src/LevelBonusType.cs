/// <summary>
/// Kind of a bonus level's rules (RALSAVO_LevelBonus and its subclasses).
/// </summary>
public enum LevelBonusType
{
	Economy,
	Gauging,
	Gobbler,
	Surprise,
	Test
}
