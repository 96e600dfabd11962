/// <summary>
/// The RALSAVO_GlobalEnums.NUMBER_OF_ENEMY_TYPES (14) enemy types, one per shadow class, in the order
/// of their RALSAVO_*Shadow files. The value indexes the wave sequencer's enemy parameters, so the
/// parameters container must list them in this order.
/// </summary>
public enum TypeOfShadow
{
	ArmoredGiant		= 0,
	Basic				= 1,
	Bowler				= 2,
	Crier				= 3,
	Deceiver			= 4,
	EggShell			= 5,
	ExplosiveNoiraude	= 6,
	Fury				= 7,
	Giant				= 8,
	Leader				= 9,
	Noiraude			= 10,
	Poisoner			= 11,
	Ravens				= 12,
	Slider				= 13
}
