/// <summary>
/// One subtitle: its localization id (also the name of its voice clip), its start (_time in seconds
/// from the track's start, or _frame of the movie) and how long it stays shown.
/// </summary>
[System.Serializable]
public class CYREVIO_SubtitleEntry {
	public float _time;
	public float _duration;
	public string _textId;
	public int _frame;
}
