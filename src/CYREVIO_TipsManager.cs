/*
 * Shows localized tips on an EZGUI panel, with or without a title, and can hide them after a set
 * time. Update counts _elapsedTime only while _timed is set, and hides the panel once the time
 * passes _singleDuration. _enable and _savedTextId record which tip is on screen, so showing the
 * same visible tip again is ignored or only restarts its timer.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Global/CYREVIO_TipsManager")]
public class CYREVIO_TipsManager : MonoBehaviour
{
	#region Static
	private static CYREVIO_TipsManager _instance = null; 
	public static CYREVIO_TipsManager Instance
	{
		get { return _instance; }
	}
	#endregion

	[SerializeField] private GameObject _tipsComponents;
	[SerializeField] private SpriteText _title;
	[SerializeField] private SpriteText _description;
    [SerializeField] private float _defaultDuration = 5.0f;

    private UIPanel _panel;
	private EZScreenPlacement _screenPlacement;

	/// <summary>
	/// Set only by the timed Show overloads, and cleared when the time runs out or by the untimed
	/// overload.
	/// </summary>
	private bool _timed;
	private float _elapsedTime = 0.0f;
	private float _singleDuration;
	private bool _enable;
	private string _savedTextId = string.Empty;

	private void Awake()
	{
		_instance = this;

		
		_screenPlacement = _tipsComponents.GetComponent<EZScreenPlacement>();
		_panel = _tipsComponents.GetComponent<UIPanel>();
	}

	private void Start()
	{
		SetEZGuiDependencies();
	}

	private void OnLevelWasLoaded(int level)
	{
		SetEZGuiDependencies();
	}

	private void Update()
	{
		if(_timed)
		{
            _elapsedTime += Time.deltaTime;
            if (_elapsedTime > _singleDuration)
            {
                _timed = false;
                Hide();
            }
		}
	}

	public void Show(string textId_)
	{
		// Showing the visible tip again is ignored; once hidden, the same tip can be shown again.
		if(_enable && _savedTextId.Equals(textId_)) return;

		_savedTextId = textId_;
		// Clears the timer so an untimed tip stays up; the timed overload sets it again after
		// calling this method.
		_timed = false;

		Vector3 tmpVect;
		tmpVect =  _description.transform.localPosition;
		// With no title, the description sits at y 0; the titled overload moves it to -15 and the
		// title to 15.
		tmpVect.y = 0;
		_description.transform.localPosition = tmpVect;

		_description.textId = textId_;
		_description.Text = CYREVIO_LocalizationManager.Translate(textId_);
		
		_title.textId = string.Empty;
		_title.Text = string.Empty;

		Show();
	}

	public void Show(string textId_, float duration_)
	{
		// A repeat call for the visible tip restarts its timer instead of showing it again.
		if(_enable && _savedTextId.Equals(textId_))
		{
			_elapsedTime = 0.0f;
			return;
		}

		// Example: a duration of 0 gives the 5 s default, and 3 gives 3 s.
		if (duration_ <= 0) _singleDuration = _defaultDuration;
		else _singleDuration = duration_;

		_elapsedTime = 0.0f;
		Show(textId_);
		_timed = true;
	}

	public void Show(string titleId_, string textId_, float duration_)
	{
		if(_enable && _savedTextId.Equals(textId_))
		{
			_elapsedTime = 0.0f;
			return;
		}

		_savedTextId = textId_;
		
		if (duration_ <= 0) _singleDuration = _defaultDuration;
		else _singleDuration = duration_;

		_timed = true;
		_elapsedTime = 0.0f;
		
		Vector3 tmpVect;
		tmpVect =  _description.transform.localPosition;
		tmpVect.y = -15;
		_description.transform.localPosition = tmpVect;

		tmpVect =  _title.transform.localPosition;
		tmpVect.y = 15;
		_title.transform.localPosition = tmpVect;

		_description.textId = textId_;

		_title.textId = titleId_;
		_title.Text = CYREVIO_LocalizationManager.Translate(titleId_);
		_description.Text = CYREVIO_LocalizationManager.Translate(textId_);

		Show();
	}

	public void Show()
	{
        // Plays the AudioSource on the tips root each time a tip is brought in.
        CYREVIO_Mgr.Sound.Play(_tipsComponents.audio);
		_panel.BringIn();
		_enable = true;
	}

	public void Hide()
	{
		_panel.Dismiss();
		_enable = false;
	}

	private void SetEZGuiDependencies()
	{
		// Hiding here means a tip never carries over a level load.
		Hide();

		if (UIManager.Exists() && UIManager.instance.uiCameras.Length > 0)
		{
			_screenPlacement.RenderCamera = UIManager.instance.uiCameras[0].camera;
			_description.RenderCamera = UIManager.instance.uiCameras[0].camera;
			_title.RenderCamera = UIManager.instance.uiCameras[0].camera;
		}
		else
		{
			_screenPlacement.RenderCamera = (Camera.mainCamera != null) ? Camera.mainCamera : null;
			_description.RenderCamera = (Camera.mainCamera != null) ? Camera.mainCamera : null;
			_title.RenderCamera = (Camera.mainCamera != null) ? Camera.mainCamera : null;
		}
	}

}
