/// <summary>
/// Portrait expressions; the value is the column of CYREVIO_DialogueController's expression table.
/// </summary>
public enum Expression
{
	Angry		= 0,
	Happy		= 1,
	Neutral		= 2,
	Sad			= 3,
	Surprised	= 4,
	Suspicious	= 5
}
