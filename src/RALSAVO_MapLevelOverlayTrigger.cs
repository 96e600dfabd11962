/*
 * Fills the shared map overlay panel with the title, vignette and reward texts for the map level
 * on this object, then brings the panel in. The panel reference is fetched only one second after
 * Start. A display request before then clears _overlayDisplayed, so nothing is shown. Each display
 * first blanks the map manager's title fields. Then a setup method for the level type writes the
 * fields that type uses, choosing the vignette and texts from the player's recorded state for that
 * level.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("Scripts/HUD/RALSAVO_MapLevelOverlayTrigger")]
public class RALSAVO_MapLevelOverlayTrigger : RALSAVO_UIOverlayTrigger
{
	#region Editable parameters
	[SerializeField]
	private string _name;
	
	[SerializeField]
	private string _description;
	#endregion
	
	private UIPanel _panel;
	private RALSAVO_MapLevel _level;
	
	
	public void Start()
	{
		_level = GetComponent<RALSAVO_MapLevel>();
		StartCoroutine(InitializationCoroutine());
	}
	
	IEnumerator InitializationCoroutine()
	{
		yield return new WaitForSeconds(1.0f);
		_panel = RALSAVO_MapManager.Instance.MapLevelOverlayPanel;
	}
	
	protected override void DisplayOverlay()
	{
		if(_panel != null)
		{
			RALSAVO_MapManager.Instance.RewardSprite.Hide(true);
			
			// Level and Boss clear all eight fields. Other types leave the three bonus fields to
			// BonusSetUp, which rewrites all of them.
			if(_level.Type == LevelType.Level || _level.Type == LevelType.Boss)
			{
				RALSAVO_MapManager.Instance.BonusTitle = string.Empty;
				RALSAVO_MapManager.Instance.BonusRewardTitle = string.Empty;
				RALSAVO_MapManager.Instance.BonusRewardDesc = string.Empty;
				RALSAVO_MapManager.Instance.NightmareSucceededTitle = string.Empty;
				RALSAVO_MapManager.Instance.NightmareUnlockedTitle = string.Empty;
				RALSAVO_MapManager.Instance.NightmareUnlockedDesc = string.Empty;
				RALSAVO_MapManager.Instance.NightmareTitle = string.Empty;
				RALSAVO_MapManager.Instance.LevelTitle = string.Empty;
			}
			else
			{
				RALSAVO_MapManager.Instance.NightmareTitle = string.Empty;
				RALSAVO_MapManager.Instance.NightmareSucceededTitle = string.Empty;
				RALSAVO_MapManager.Instance.NightmareUnlockedTitle = string.Empty;
				RALSAVO_MapManager.Instance.NightmareUnlockedDesc = string.Empty;
				RALSAVO_MapManager.Instance.LevelTitle = string.Empty;
			}
			
			
			
			switch(_level.Type)
			{
			case LevelType.Level:
				LevelSetUp();
				break;
			case LevelType.Boss:
				BossSetUp();
				break;
			case LevelType.Bonus:
				BonusSetUp();
				break;
			default:
				break;
			}
			
			_panel.BringIn();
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
			_panel.Dismiss();
		}
	}
	
	void LevelSetUp()
	{
		// Levels are numbered from 1 and vignette states from 0, so level 3 shows vignette 2.
		RALSAVO_MapManager.Instance.VignettesToggle.SetToggleState(_level.Num-1);
		// An accessible level gets the plain title. A won level gets the nightmare title with the
		// unlocked texts. A huge win also shows the reward sprite that DisplayOverlay hid. Any
		// other state leaves every field blank.
		switch(CYREVIO_Mgr.Profile.GetLevelState(_level.Type, _level.Num))
		{
		case LevelState.Accessible:
			RALSAVO_MapManager.Instance.LevelTitle = CYREVIO_LocalizationManager.Translate(_name).ToUpper();
			break;
		case LevelState.JustWon:
		case LevelState.Won:
			RALSAVO_MapManager.Instance.NightmareTitle = CYREVIO_LocalizationManager.Translate(_name).ToUpper();
			RALSAVO_MapManager.Instance.NightmareUnlockedTitle = CYREVIO_LocalizationManager.Translate("MENU_ID093");
			RALSAVO_MapManager.Instance.NightmareUnlockedDesc = CYREVIO_LocalizationManager.Translate("MENU_ID094");
			break;
		case LevelState.JustHugeWon:
		case LevelState.HugeWon:
			RALSAVO_MapManager.Instance.NightmareTitle = CYREVIO_LocalizationManager.Translate(_name).ToUpper();
			RALSAVO_MapManager.Instance.RewardSprite.Hide(false);
			RALSAVO_MapManager.Instance.NightmareSucceededTitle = CYREVIO_LocalizationManager.Translate("MENU_ID095");
			break;
		default:
			break;
		}
	}
	
	void BossSetUp()
	{
		// Boss vignettes follow on from the level ones, so boss 1 uses state 15.
		RALSAVO_MapManager.Instance.VignettesToggle.SetToggleState(_level.Num + 14);
		RALSAVO_MapManager.Instance.LevelTitle = CYREVIO_LocalizationManager.Translate(_name).ToUpper();
	}
	
	void BonusSetUp()
	{
		// Bonus levels share two vignettes by parity: bonus 2 uses state 19 and bonus 3 uses state
		// 18.
		if(_level.Num % 2 == 0)
		{
			RALSAVO_MapManager.Instance.VignettesToggle.SetToggleState(19);
		}
		else
		{
			RALSAVO_MapManager.Instance.VignettesToggle.SetToggleState(18);
		}
		
		RALSAVO_MapManager.Instance.BonusTitle = CYREVIO_LocalizationManager.Translate("MENU_ID096").ToUpper();
		
		// Only the reward title and the description colour depend on the state; the description
		// text is the same in both branches.
		if(CYREVIO_Mgr.Profile.GetLevelState(_level.Type, _level.Num) == LevelState.Accessible)
		{
			RALSAVO_MapManager.Instance.BonusRewardTitle = CYREVIO_LocalizationManager.Translate("MENU_ID097");
			RALSAVO_MapManager.Instance.BonusRewardDesc = CYREVIO_LocalizationManager.Translate(_description);
			RALSAVO_MapManager.Instance.BonusRewardDescSpriteText.Color = RALSAVO_GlobalEnums.HARD_GREY;
		}
		else
		{
			RALSAVO_MapManager.Instance.BonusRewardTitle = CYREVIO_LocalizationManager.Translate("MENU_ID098");
			RALSAVO_MapManager.Instance.BonusRewardDesc = CYREVIO_LocalizationManager.Translate(_description);
			RALSAVO_MapManager.Instance.BonusRewardDescSpriteText.Color = Color.white;
		}
	}
}
