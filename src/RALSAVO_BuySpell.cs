/*
 * Drives a shop button for one spell from the profile's SpellsEnabled flags. Start runs
 * OnEnableToggles, which sets whether the button is clickable and, for a bought spell, shows its
 * link sprite and the Bought layer. Buy opens a yes/no dialog; confirming enables the spell and
 * spends the shop point, while refusing restores the ToBuy state.
 */
using UnityEngine;

/// <summary>
/// Shop button to buy a spell.
/// - Updates its state from the spells enabled in the profile
/// - Asks for confirmation before buying
/// </summary>

[AddComponentMenu("Scripts/Buy/RALSAVO_BuySpell")]
public class RALSAVO_BuySpell : MonoBehaviour
{
    [SerializeField]
    private TypeOfSpell _spell = new TypeOfSpell();
    [SerializeField]
    private SimpleSprite _spellLink = null;
	private RALSAVO_UIStateToggleBtn _stateToggleButton;
	/// <summary>
	/// Set in Start, so OnEnableToggles does nothing before Start has run and the toggle button is
	/// known.
	/// </summary>
	private bool _started;
	private Vector3 _overPosition = new Vector3(0f, 0f, -1f);
	private Vector3 _outOfSpace = new Vector3(10000f, 10000f, 10000f);

    public TypeOfSpell Spell
    {
        get
        {
            return _spell;
        }
    }

    protected virtual void Awake()
	{
        _stateToggleButton = GetComponent<RALSAVO_UIStateToggleBtn>();
    }

    protected void Start()
    {
        _started = true;
        OnEnableToggles();
    }

	protected void OnEnableToggles()
	{
        if (!_started)
        {
            return;
        }

		if(CYREVIO_Mgr.Profile)
		{
			// The button is clickable only with a shop point and a spell not yet bought; a bought
			// spell is disabled below anyway.
			if(!CYREVIO_Mgr.Profile.ShopPoint)
			{
				_stateToggleButton.controlIsEnabled = false;
			}
			else
			{
				if(!CYREVIO_Mgr.Profile.SpellsEnabled[(int)_spell])
				{
					_stateToggleButton.controlIsEnabled = true;
				}
			}
		}

		// Layer 1 marks a bought spell and layer 2 one still to buy. Only one of them is kept at
		// the local origin, and the other is moved far out of view.
		if(CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.SpellsEnabled[(int)_spell])
		{
            _spellLink.Hide(false);
			_stateToggleButton.SetToggleState("Bought");
			_stateToggleButton.layers[1].transform.localPosition = _overPosition;
			_stateToggleButton.layers[2].transform.localPosition = _outOfSpace;
			_stateToggleButton.controlIsEnabled = false;
		}
		else
		{
            _spellLink.Hide(true);
			_stateToggleButton.layers[1].transform.localPosition = _outOfSpace;
			_stateToggleButton.layers[2].transform.localPosition = _overPosition;
		}

	}

	public void Buy()
	{
        RALSAVO_ShopManager.Instance.SpellShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        // DialogBoxEnabled stays true until OnBuyYes or OnBuyNo clears it.
        RALSAVO_ShopManager.Instance.DialogBoxEnabled = true;
		RALSAVO_ShopManager.Instance.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.YesNo, "MENU_ID064", _spell.ToString(), 0.9f, OnBuyYes, OnBuyNo);
	}

	public void OnBuyYes(IUIObject obj)
	{
		RALSAVO_ShopManager.Instance.DialogBoxEnabled = false;
		RALSAVO_ShopManager.Instance.DialogBox.HideDialogBox();
        CYREVIO_Mgr.Profile.SpellsEnabled[(int)_spell] = true;
		// Uses up the shop point, so any later OnEnableToggles run leaves buy buttons disabled
		// until ShopPoint is set again.
		CYREVIO_Mgr.Profile.ShopPoint = false;
        _spellLink.Hide(false);
		RALSAVO_ChallengeManager.Instance.Challenges[4].Check();
		StartCoroutine(RALSAVO_ShopManager.Instance.BuyingCoroutine(_stateToggleButton));
	}

	public void OnBuyNo(IUIObject obj)
	{
		RALSAVO_ShopManager.Instance.DialogBoxEnabled = false;
		RALSAVO_ShopManager.Instance.DialogBox.HideDialogBox();
		_stateToggleButton.SetToggleState("ToBuy");
	}
}
