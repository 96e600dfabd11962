/// <summary>
/// Where the subtitles are shown: the high or the low vertical offset.
/// </summary>
public enum TypeOfOffset
{
	High,
	Low
}
