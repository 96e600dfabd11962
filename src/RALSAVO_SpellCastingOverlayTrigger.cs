/*
 * Fills and shows the shared spell tooltip for the spell set in _type, and passes launch requests
 * on to the spell manager. The panel and labels belong to the spell-casting bar, whose Awake must
 * have run before Start here; Start then sends the panel away. On display, the spell number
 * indexes the name and description key tables and the manager's cost and cooldown. Each value is
 * written after a colour tag.
 */
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_SpellCastingOverlayTrigger")]
public class RALSAVO_SpellCastingOverlayTrigger : RALSAVO_UIOverlayTrigger
{
	#region Editable parameters
	[SerializeField]
	protected TypeOfSpell _type;
	#endregion
	
	protected UIPanel _panel;
	protected SpriteText _nameLabel;
	protected SpriteText _descLabel;
	protected SpriteText _costLabel;
	protected SpriteText _cooldownLabel;
	
	string _colorTag = "[#FFD92EFF]";
	
	public void Start()
	{
		_panel = RALSAVO_SpellCastingBar.Instance.OverlayPanel;
		_panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
	}
	
	protected override void DisplayOverlay()
	{
		if(null != _panel)
		{
			_panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			// The enum value is used directly as an index, so its order must match the key tables
			// and the manager's spell numbering.
			int spellNumber = (int)_type;
			RALSAVO_SpellCastingBar.Instance.NameLabel.Text = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.SPELL_NAME[spellNumber]);
			RALSAVO_SpellCastingBar.Instance.DescLabel.Text = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.SPELL_DESC[spellNumber]);
			RALSAVO_SpellCastingBar.Instance.CostLabel.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID133") + " : " + _colorTag;
			RALSAVO_SpellCastingBar.Instance.CostLabel.Text += RALSAVO_SpellManager.Instance.Cost(spellNumber).ToString() + " " + CYREVIO_LocalizationManager.Translate("OVERLAY_ID144");
			RALSAVO_SpellCastingBar.Instance.CooldownLabel.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID152") + " : " + _colorTag;
			// A cooldown of 5 gives a line that ends with the colour tag followed by "5 sec".
			RALSAVO_SpellCastingBar.Instance.CooldownLabel.Text += RALSAVO_SpellManager.Instance.Cooldown(spellNumber).ToString() + " sec";
		}
	}
	
	protected override void HideOverlay()
	{
		if(null != _panel)
		{
			_panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		}
	}
	
	#region spells triggers
	void LaunchTransparentFog()
	{
		RALSAVO_SpellManager.Instance.LaunchTransparentFog();
	}
	void LaunchCuddleTreatment()
	{
		RALSAVO_SpellManager.Instance.LaunchCuddleTreatment();
	}
	void LaunchStillness()
	{
		RALSAVO_SpellManager.Instance.LaunchStillness();
	}
	void LaunchSacrifice()
	{
		RALSAVO_SpellManager.Instance.LaunchSacrifice();
	}
	void LaunchBoostCollecting()
	{
		RALSAVO_SpellManager.Instance.LaunchBoostCollecting();
	}
	void LaunchSwap()
	{
		RALSAVO_SpellManager.Instance.LaunchSwap();
	}
	void LaunchEarthquake()
	{
		RALSAVO_SpellManager.Instance.LaunchEarthquake();
	}
	void LaunchFlash()
	{
		RALSAVO_SpellManager.Instance.LaunchFlash();
	}
	void LaunchFatalMemory()
	{
		RALSAVO_SpellManager.Instance.LaunchFatalMemory();
	}
	void LaunchProtection()
	{
		RALSAVO_SpellManager.Instance.LaunchProtection();
	}
	#endregion
}
