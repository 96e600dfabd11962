/*
 * Shows a translated help panel for the time acceleration control as this trigger's overlay. Start
 * dismisses the panel and sets its text. While the panel is enabled, each Update keeps it at
 * _accelerationGao's position shifted by -165 on x.
 */
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_ToggleTimeScaleOverlayTrigger")]
public class RALSAVO_ToggleTimeScaleOverlayTrigger : RALSAVO_UIOverlayTrigger
{
	#region Editable parameters
	[SerializeField]
	protected UIPanel _panel;
	
	[SerializeField]
	protected SpriteText _text;
	
	[SerializeField]
    private GameObject _accelerationGao;
	#endregion
	
	private Vector3 _offset = new Vector3(-165, 0, 0);
	
	public void Start()
	{
		_panel.Dismiss();
		_text.Text = CYREVIO_LocalizationManager.Translate("MENU_ID099");  
	}
	
	protected override void HideOverlay()
	{
		if(null != _panel)
		{
			_panel.Dismiss();
		}
	}
	
	protected override void DisplayOverlay()
	{
		if(null != _panel)
		{
			_panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		if(_panel.enabled == true)
			_panel.transform.position = _accelerationGao.transform.position + _offset;
	}
}
