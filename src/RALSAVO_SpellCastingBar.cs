/*
 * Runs the in-level row of spell buttons, where button i stands for spell i in the spell manager.
 * PositionButtons must be called before play: it picks the enabled spells, hides the others,
 * points the enabled buttons at the spell manager and writes their costs. Each Update then turns
 * every started button on or off. Awake also finds the tooltip panel's four labels for the overlay
 * triggers.
 */
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_SpellCastingBar")]
public class RALSAVO_SpellCastingBar : MonoBehaviour 
{
	#region Editable parameters
	[SerializeField]
	private UIButton[] _buttonsList;
	
	[SerializeField]
	private UIPanel _overlayPanel;
	#endregion

	private int _maxButtons;
	private bool[] _enabledButtons;
	
	private Vector3 _overPosition = new Vector3(0,0,-1);
	Vector3 _outOfSpace = new Vector3(10000,10000,10000);
	
	private bool _disableButtons = false;
	
	public bool buttonsAreDisable{get; set;}
	
	//for bubble...
	public SpriteText NameLabel{get; set;}
	public SpriteText DescLabel{get; set;}
	public SpriteText CooldownLabel{get; set;}
	public SpriteText CostLabel{get; set;}
	
	private static RALSAVO_SpellCastingBar _instance = null;
	public static RALSAVO_SpellCastingBar Instance
	{
		get {return _instance;}
	}
	
	public UIButton[] ButtonsList
	{
		get {return _buttonsList;}
	}
	
	public UIPanel OverlayPanel
	{
		get {return _overlayPanel;}
	}
	
	
	/// <summary>
	/// Returns true as soon as one enabled spell is off cooldown and affordable. With 40 energy, a
	/// spell costing 50 does not count but one costing 30 does.
	/// </summary>
	public bool IsAnySpellAvailable()
	{
		for(int i = 0 ; i < _maxButtons ; ++i)
		{
			if(_enabledButtons[i] == true && 
				!RALSAVO_SpellManager.Instance.InCooldown(i) && 
				RALSAVO_LevelManager.Instance.Energy >= RALSAVO_SpellManager.Instance.Cost(i))
			{
				return true;
			}
		}
		return false;
	}

	void Awake()
   	{
		_instance = this;
		
		_maxButtons = _buttonsList.Length;
		_enabledButtons = new bool[_maxButtons];
		
		// Labels are matched by child object name. A name found twice keeps the last match, and a
		// name not found leaves its property null.
		SpriteText[] texts = _overlayPanel.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText txt in texts)
		{
			switch(txt.name)
			{
	              case "NameLabel":
	                    NameLabel = txt;
	                    break;
	              case "DescLabel":
	                    DescLabel = txt;
	                    break;
	              case "CooldownLabel":
	                    CooldownLabel = txt;
	                    break;
	              case "CostLabel":
	                    CostLabel = txt;
	                    break;
	              default:
	                    break;
			}
		}
   	}
	
	void Update()
	{
		for(int i = 0; i < _maxButtons ; ++i)
		{
			UIButton btn = _buttonsList[i];
			
			// Buttons that have not run their Start yet are skipped. The cast means every entry
			// must be an RALSAVO_UIButton.
			if(!(btn as RALSAVO_UIButton).Started)
				continue;
			
			// && binds before ||, so the first test is btn && !enabled. A button is turned off if
			// it is disabled, cooling down or too costly, or if all buttons are disabled.
			if(btn && ! _enabledButtons[i] 
				|| RALSAVO_SpellManager.Instance.InCooldown(i)  
				|| RALSAVO_LevelManager.Instance.Energy < RALSAVO_SpellManager.Instance.Cost(i)
				|| buttonsAreDisable == true)
			{
				if(btn && btn.controlIsEnabled == true)
				{
					btn.controlIsEnabled = false;
					// Layer 0 sits at z -1 while the button is off and far out of view while it is
					// on. The controlIsEnabled checks make the move happen only on a change.
					btn.layers[0].transform.localPosition = _overPosition;
				}
			}
			else
			{
				if(btn && btn.controlIsEnabled == false)
				{
					btn.controlIsEnabled = true;
					btn.layers[0].transform.localPosition = _outOfSpace;
				}
			}
		}
	}
	

	public void PositionButtons()
	{
		if(RALSAVO_LevelManager.Instance.UnlockFeatureCheat == true)
		{
			for(int i = 0 ; i < _maxButtons ; ++i)
			{
				_enabledButtons[i] = true;
			}
		}
		else if(CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap == true)
		{
			// Array assignment shares the source array rather than copying it.
			_enabledButtons = CYREVIO_Mgr.Profile.SpellsEnabled;
		}
		else
		{
			_enabledButtons = RALSAVO_LevelData.Instance.DebugSpellEnabled;
		}
		
		// Everything is activated first, so disabling the unused buttons below is not undone.
		gameObject.SetActiveRecursively(true);
		
		int cpt = 0;
		for(int i = 0 ; i < _maxButtons ; ++i)
		{
			if(_enabledButtons[i])
			{
				cpt ++;
				_buttonsList[i].scriptWithMethodToInvoke = RALSAVO_SpellManager.Instance;
			}
			else
			{
				_buttonsList[i].gameObject.SetActiveRecursively(false);
			}
		}
		
		if(cpt > 0)
		{
			UpdateBuyingPrice();
		}
	}
	
	void UpdateBuyingPrice()
	{
		for(int i = 0 ; i < _maxButtons ; ++i)
		{
			SpriteText txt = _buttonsList[i].GetComponentInChildren<SpriteText>();
			if(null != txt
				&& null != RALSAVO_SpellManager.Instance)
			{
				txt.Text = "" + RALSAVO_SpellManager.Instance.Cost(i);
			}
		}
	}
	
	public void StartButtonCooldown(RALSAVO_SpellManager.Spell spell_)
	{
		if(!gameObject.active)
			return;
		
		UIButton btn = _buttonsList[((int)spell_.type)];
			
		CYREVIO_CooldownOverlay overlay = btn.GetComponent<CYREVIO_CooldownOverlay>();
		if(overlay)
		{
			StartCoroutine(overlay.Launch(spell_.cooldown));
		}
	}
	
	public void HideCooldowns()
	{
		foreach(UIButton btn in _buttonsList)
		{
			btn.GetComponent<CYREVIO_CooldownOverlay>().Hide();
		}
	}
}
