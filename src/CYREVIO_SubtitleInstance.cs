using UnityEngine;

/// <summary>
/// One subtitle track placed in a scene; CYREVIO_SubtitleManager finds it by its object's name in
/// lower case. Entries are timed in seconds from the start, or by movie frame.
/// </summary>
public class CYREVIO_SubtitleInstance : MonoBehaviour {
	[SerializeField] private CYREVIO_SubtitleEntry[] _entries;
	[SerializeField] private bool _useFrameInsteadOfTime;
	[SerializeField] private bool _isVoiced;
	
	public CYREVIO_SubtitleEntry[] Entries { get { return _entries; } }
	public bool UseFrameInsteadOfTime { get { return _useFrameInsteadOfTime; } }
	public bool IsVoiced { get { return _isVoiced; } }
}
