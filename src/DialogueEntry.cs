/// <summary>
/// One line of a dialogue: its localization id and the side of the speaker.
/// </summary>
[System.Serializable]
public class DialogueEntry {
	public string _id;
	public Align _align;
}
