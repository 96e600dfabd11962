/// <summary>
/// The ten spells, in the order of RALSAVO_SpellManager's spell list; the value indexes the arrays
/// of 10 (spell states, durations, enabled spells, names). The Boss names are the same spells as the
/// challenges call them.
/// </summary>
public enum TypeOfSpell
{
	FirstSpell			= 0,
	CuddleTreatment		= 1,
	Stillness			= 2,
	Sacrifice			= 3,
	BoostCollecting		= 4,
	Swap				= 5,
	Earthquake			= 6,
	Flash				= 7,
	FatalMemory			= 8,
	Protection			= 9,
	NbOfSpells			= 10,

	Boss01_Electrocution	= Protection,		// BOSS_01_WITHOUT_ELECTROCUTION
	Boss02_Drain			= CuddleTreatment	// BOSS_02_WITHOUT_HEAL
}
