/*
 * Supplies the show and hide steps of the base overlay trigger for a progress bar's text panel,
 * whose text depends on whether a boss instance exists when Start runs. Awake replaces the base
 * setup. It routes the bar's input and the manager's non-UI hits to the base handlers and makes
 * the bar the watched UI object. Start sends the panel away at once.
 */
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_ProgressGaugeOverlayTrigger")]
public class RALSAVO_ProgressGaugeOverlayTrigger : RALSAVO_UIOverlayTrigger
{
	#region Editable parameters
	[SerializeField]
	protected UIPanel _panel;
	
	[SerializeField]
	protected SpriteText _text;
	#endregion
	
	private UIProgressBar _progressBar;
	private Vector3 _zoffset = new Vector3(0,0,-1);
	
	protected override void Awake()
	{
		_progressBar = GetComponent<UIProgressBar>();
		if(null != _progressBar)
		{
			_progressBar.AddInputDelegate(new EZInputDelegate(OnInput));
			_uiObject = _progressBar;
		}
		UIManager.instance.AddNonUIHitDelegate(new UIManager.PointerInfoDelegate(NonUIHitUpdate));
	}
	
	public void Start()
	{
		_panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

		if(RALSAVO_BasicBoss.Instance)
		{
			_text.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID154");
		}
		else
		{
			_text.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID153");		
		}	
	}
	
	protected override void HideOverlay()
	{
		if(null != _panel)
		{
			Debug.Log("Dismiss Gauge Panel");
			_panel.Dismiss();
		}
	}
	
	protected override void DisplayOverlay()
	{
		if(null != _panel)
		{
			Debug.Log("Show Gauge Panel");
			_panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		// While enabled, the panel is pinned to the bar, one unit lower in z.
		if(_panel.enabled == true)
			_panel.transform.position = _progressBar.transform.position + _zoffset;
	}
}
