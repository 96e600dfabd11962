/// <summary>
/// Dialogue speakers; the value is the row of CYREVIO_DialogueController's expression table.
/// </summary>
public enum Character
{
	Will		= 0,
	Doudou		= 1,
	BosHospital	= 2,
	BossCar		= 3,
	BossTree	= 4
}
