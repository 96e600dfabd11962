/// <summary>
/// The ten companions. The value indexes the arrays of 10 (profile levels, creation bar slots,
/// prefabs, names), so the order must stay as it is. The other names are the same companions as the
/// challenges call them.
/// </summary>
public enum TypeOfCompanion
{
	Collecteur		= 0,
	Shooter			= 1,
	Projecteur		= 2,
	Frappeur		= 3,
	Bouffe_Tout		= 4,
	Taupe			= 5,
	Doc				= 6,
	Pulsor			= 7,
	Sonar			= 8,
	Arc_En_Ciel		= 9,

	Collector				= Collecteur,
	Boss03_Resurrection		= Bouffe_Tout,	// GLUTTON
	Boss01_Sweeper			= Arc_En_Ciel,	// RAINBOW
	Boss03_Transformation	= Pulsor,		// PULSER
	Boss02_Heal				= Doc			// HEAL
}
