/// <summary>
/// Progress of one level in the profile. Inaccessible must stay 0 (new profile arrays); the code
/// compares by order: ">= JustWon" means won, ">= Won" means won before. The last three names are the
/// same states as the challenges call them.
/// </summary>
public enum LevelState
{
	Inaccessible = 0,
	Accessible,
	JustWon,
	Won,
	JustHugeWon,
	HugeWon,

	Locked		= Inaccessible,	// UNLOCK_ALL_LEVELS
	Unlocked	= Won,			// WIN_ALL_SPECIALS
	HardMode	= HugeWon		// WIN_ALL_HARD_MODES
}
