/// <summary>
/// The game value an upgrade pack changes (see RALSAVO_BonusPackManager).
/// </summary>
public enum BonusPackType
{
	LightAtBegin,
	EnergyAtBegin,
	LightCollect,
	EnergyDrop,
	BuyingPrice,
	UpdatingPrice,
	SellingPrice,
	SpellCastingPrice,
	CompanionLife,
	ShadowLife,
	LightZoneSize,
	LightZoneDamages,
	LightAttackDamages,
	PhysicalDamages
}
