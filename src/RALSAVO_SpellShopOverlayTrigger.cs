/*
 * Shows the shop's spell tooltip beside a spell button, filled for the spell held by the button's
 * RALSAVO_BuySpell component. Start takes the panel from the shop manager and records its z. A
 * display request is refused while a dialog box is open, and cost and cooldown come from the
 * shop's spell manager prefab.
 */
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_SpellShopOverlayTrigger")]
public class RALSAVO_SpellShopOverlayTrigger : RALSAVO_UIOverlayTrigger
{	
	protected UIPanel _panel;
	protected SpriteText _nameLabel;
	protected SpriteText _descLabel;
	
	private float _zOrder;
	private Vector3 _currentOffset;
	private Vector3 _leftUpOffset = new Vector3(200,-150,0);
	private Vector3 _rightUpOffset = new Vector3(-200,-150,0);
	private Vector3 _leftDownOffset = new Vector3(200,150,0);
	private Vector3 _rightDownOffset = new Vector3(-200,150,0);
	
	string _colorTag = "[#FFD92EFF]";
	
	public void Start()
	{
		_panel = RALSAVO_ShopManager.Instance.SpellShopOverlayPanel;
		_zOrder = _panel.transform.position.z;
	}
	
	protected override void Update()
	{
		base.Update();
		
		bool isInside = UIManager.instance.GetPointer(_uiObject, out _ptrInfos);
		if(_overlayDisplayed)
		{
			// This is checked every frame, since the pointer can leave, or a dialog box can open,
			// while the tooltip is up.
			if(RALSAVO_ShopManager.Instance.DialogBoxEnabled || isInside == false)
			{
				_overlayDisplayed = false;
				HideOverlay();
			}
		}
	}
	
	protected override void DisplayOverlay()
	{
		if(null != _panel && !RALSAVO_ShopManager.Instance.DialogBoxEnabled)
		{
			_panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			// The spell comes from the RALSAVO_BuySpell component on this object, and cost and
			// cooldown are read from the shop's spell manager prefab.
			int spellNumber = (int)(GetComponent<RALSAVO_BuySpell>()).Spell;
			RALSAVO_ShopManager.Instance.SpellNameLabel.Text = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.SPELL_NAME[spellNumber]);
			RALSAVO_ShopManager.Instance.SpellDescLabel.Text = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.SPELL_DESC[spellNumber]);
			RALSAVO_ShopManager.Instance.SpellCostLabel.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID133") + " : " + _colorTag;
			RALSAVO_ShopManager.Instance.SpellCostLabel.Text += RALSAVO_ShopManager.Instance.SpellManagerPrefab.Cost(spellNumber).ToString() + " " + CYREVIO_LocalizationManager.Translate("OVERLAY_ID144");
			RALSAVO_ShopManager.Instance.SpellCooldownLabel.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID152") + " : " + _colorTag;
			RALSAVO_ShopManager.Instance.SpellCooldownLabel.Text += RALSAVO_ShopManager.Instance.SpellManagerPrefab.Cooldown(spellNumber).ToString() + " sec";
			
			Camera camera = UIManager.instance.uiCameras[0].camera;
			
			Vector3 uiScreenPos = camera.WorldToScreenPoint(_uiObject.transform.position);
			
			// The panel is placed toward the screen centre, according to which quarter holds the
			// button. A button at (700, 200) on a 1024 by 768 screen is right and low, so it gets
			// (-200, 150, 0).
			if(uiScreenPos.x > Screen.width * 0.5f)
			{
				if(uiScreenPos.y > Screen.height * 0.5f)
				{
					_currentOffset = _rightUpOffset;
				}
				else
				{
					_currentOffset = _rightDownOffset;
				}
			}
			else
			{
				if(uiScreenPos.y > Screen.height * 0.5f)
				{
					_currentOffset = _leftUpOffset; 
				}
				else
				{
					_currentOffset = _leftDownOffset;
				}
			}
			_panel.transform.position = _uiObject.transform.position + _currentOffset;
			// The new position takes the button's depth, so z is set back to the panel's own value
			// from Start.
			Vector3 screenpos = _panel.transform.localPosition;
			screenpos.z = _zOrder;
			_panel.transform.localPosition = screenpos;
		}
		else
		{
			_overlayDisplayed = false;
		}
	}
	
	protected override void HideOverlay()
	{
		if(null != _panel)
		{
			_panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		}
	}
	
}
