/// <summary>
/// Type of a RALSAVO_ChallengeManager.Challenge. No challenge sets or reads a value by name (each
/// challenge is its own class), so it holds none.
/// </summary>
public enum ChallengeType
{
}
