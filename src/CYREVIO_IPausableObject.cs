/// <summary>
/// An object the game manager pauses and resumes with the game.
/// </summary>
public interface CYREVIO_IPausableObject
{
	void Pause( bool state_ );
}
