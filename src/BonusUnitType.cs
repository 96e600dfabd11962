/// <summary>
/// How a bonus pack's value applies: Unit adds it, Percent adds that fraction of the value.
/// </summary>
public enum BonusUnitType
{
	Unit,
	Percent
}
