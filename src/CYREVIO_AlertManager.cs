/*
 * Shows a localized alert panel for a limited time, with a sound. Show(textId, duration, soundId)
 * stores the text id and duration, plays a clip and brings the panel in. Update adds up elapsed
 * time and calls Hide once it passes the duration. At start and on each level load, the panel is
 * hidden and its render cameras are pointed at the first UI camera, or at the main camera if there
 * is none.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Global/CYREVIO_AlertManager")]
public class CYREVIO_AlertManager : MonoBehaviour
{
	[SerializeField]
	private GameObject _alertComponents;
	[SerializeField]
	private SpriteText _text;
	[SerializeField]
	private float _defaultDuration = 2.0f;
	[SerializeField]
	private AudioClip[] _alertClips;

	private UIPanel _panel;
	private EZScreenPlacement _screenPlacement;
	private bool _timed;
	private float _elapsedTime;
	private float _singleDuration;
	private bool _enable;
	private string _savedTextId = string.Empty;
	
	private  AudioSource _audioSource;
	
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one returned.
	/// </summary>
	private static CYREVIO_AlertManager _instance = null;
	public static CYREVIO_AlertManager Instance
	{
		get	{ return _instance; }
	}

	private void Awake()
	{
		_instance = this;
		_timed = false;
		_screenPlacement = _alertComponents.GetComponent<EZScreenPlacement>();
		_panel = _alertComponents.GetComponent<UIPanel>();
		_audioSource = _alertComponents.GetComponent<AudioSource>();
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
		if (_timed)
		{
			_elapsedTime += Time.deltaTime;

			if (_elapsedTime > _singleDuration)
			{
				_timed = false;
				Hide();
			}
		}
	}

	public void Show(string textId_, float duration_, int soundId_)
	{
		// If the same text is already visible, only the timer restarts, and neither the sound nor
		// the panel animation replays.
		if (_enable && _savedTextId.Equals(textId_))
		{
			_elapsedTime = 0.0f;
			return;
		}

		_savedTextId = textId_;

		// A zero or negative duration uses the default: Show("x", 0, 1) stays up 2 seconds with
		// the default of 2.
		if (duration_ <= 0.0f)
			_singleDuration = _defaultDuration;
		else
			_singleDuration = duration_;

		_timed = true;
		_elapsedTime = 0.0f;
		
		// FX
		CYREVIO_Mgr.Sound.Play(_alertClips[soundId_],_audioSource);
		
		Show();
	}

	private void Show()
	{
		var localPosition = _text.transform.localPosition;
		localPosition.y = 0;
		_text.transform.localPosition = localPosition;
		_text.textId = _savedTextId;
		_text.Text = CYREVIO_LocalizationManager.Translate(_savedTextId);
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
		// Hiding first clears _enable, so the first alert after a level load always replays in
		// full.
		Hide();
		if (UIManager.Exists() && UIManager.instance.uiCameras.Length > 0)
		{
			_screenPlacement.RenderCamera = UIManager.instance.uiCameras[0].camera;
			_text.RenderCamera = UIManager.instance.uiCameras[0].camera;
		}
		else
		{
			_screenPlacement.RenderCamera = Camera.mainCamera;
			_text.RenderCamera = Camera.mainCamera;
		}
	}
}
