/// <summary>
/// Kind of target a companion weighs when it picks one (keys of its priorities).
/// </summary>
public enum PriorityType
{
	Physical,
	Lighting,
	Flying,
	Boss
}
