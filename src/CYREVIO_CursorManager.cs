using UnityEngine;

/// <summary>
/// The game's mouse cursor: shown or hidden by the game (showCursor), or forced by the pause menu;
/// an action cursor (pick-axe, target) with an "over" look when it points at something it can act on;
/// and the companion under the pointer.
/// </summary>
[AddComponentMenu("Scripts/Global/CYREVIO_CursorManager")]
public class CYREVIO_CursorManager : MonoBehaviour
{
	/// <summary>
	/// The cursor pictures, by TypeOfCursor, plain and over.
	/// </summary>
	[SerializeField] private Texture2D[] _cursors;
	[SerializeField] private Texture2D[] _overCursors;
	[SerializeField] private LayerMask _companionLayer = -1;
	[SerializeField] private float _rayCastLength = 1000.0f;

	/// <summary>
	/// Whether the game shows the cursor (off during movies, fades and scripted sequences).
	/// </summary>
	public bool showCursor = true;

	private TypeOfCursor _currentType = TypeOfCursor.Normal;
	private bool _over;
	private bool _forced;
	private bool _forcedShow;
	private bool _forcedAction;

	public TypeOfCursor CurrentType
	{
		get { return _currentType; }
	}

	/// <summary>
	/// Overrides showCursor with show_ until UnforceCursor; the action cursor stays drawn only if
	/// action_ (else the normal one is), though CurrentType keeps it.
	/// </summary>
	public void ForceCursor(bool show_, bool action_)
	{
		_forced = true;
		_forcedShow = show_;
		_forcedAction = action_;
	}

	public void UnforceCursor()
	{
		_forced = false;
	}

	/// <summary>
	/// Sets the cursor type, over_ for its look over something it can act on.
	/// </summary>
	public void SetActionCursor(TypeOfCursor type_, bool over_)
	{
		_currentType = type_;
		_over = over_;
	}

	public bool GetCursorOverState()
	{
		return _over;
	}

	/// <summary>
	/// The companion under the pointer, found by a ray from the main camera through the mouse
	/// position on the companion layers; null when none.
	/// </summary>
	public RALSAVO_BasicCompanion PointedCompanion
	{
		get
		{
			Camera cam = Camera.main;
			RaycastHit hit;
			if (cam == null || !Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, _rayCastLength, _companionLayer))
				return null;

			// The collider may be on a child of the companion's object.
			for (Transform t = hit.collider.transform; t != null; t = t.parent)
			{
				RALSAVO_BasicCompanion companion = t.GetComponent<RALSAVO_BasicCompanion>();
				if (companion)
					return companion;
			}
			return null;
		}
	}

	/// <summary>
	/// Draws the cursor's picture at the pointer, over everything.
	/// </summary>
	private void OnGUI()
	{
		if (!(_forced ? _forcedShow : showCursor))
			return;

		TypeOfCursor type = (_forced && !_forcedAction) ? TypeOfCursor.Normal : _currentType;
		Texture2D[] pictures = (_over && type == _currentType) ? _overCursors : _cursors;
		if (pictures == null || (int)type >= pictures.Length || pictures[(int)type] == null)
			return;

		Texture2D picture = pictures[(int)type];
		GUI.depth = -2000;
		GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, picture.width, picture.height), picture, ScaleMode.StretchToFill);
	}
}
