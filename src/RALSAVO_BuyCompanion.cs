/*
 * Drives a shop button for one level of one companion from the profile's companion level array.
 * Awake caches the state toggle button and attaches arrow scripts to the bought and to-buy link
 * objects. Start hides all links, then OnEnableToggles picks the button state, its visible layer
 * and whether it can be clicked. It then re-enables the links so each arrow decides whether it
 * stays shown. Buy opens a yes/no dialog once the shop tutorial has played and otherwise plays a
 * dialogue; confirming raises the companion level by one and spends the shop point.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shop button to buy the next level of a companion.
/// - Updates its state from the companion level of the profile
/// - Asks for confirmation before buying
/// </summary>

[AddComponentMenu("Scripts/Buy/RALSAVO_BuyCompanion")]
public class RALSAVO_BuyCompanion : MonoBehaviour
{
    [SerializeField]
    private TypeOfCompanion _companion = new TypeOfCompanion();
	[SerializeField]
	private GameObject _linkToBuyPrev = null;
	[SerializeField]
	private GameObject _linkBought = null;
	[SerializeField]
	private GameObject _linkToBuy = null;
    [SerializeField]
    private int _lvl = 1;
    /// <summary>
    /// Fetched in Awake and used by OnEnableToggles and the buy callbacks without a null check, so
    /// the same GameObject must carry this component.
    /// </summary>
    private RALSAVO_UIStateToggleBtn _stateToggleButton;
    /// <summary>
    /// Set in Start, so OnEnableToggles does nothing before Start has run and the toggle button is
    /// known.
    /// </summary>
    private bool _started;
    /// <summary>
    /// The shown layer is placed at the local origin with z -1, and the other layers are moved
    /// 10000 units away on every axis so they sit out of view.
    /// </summary>
    private Vector3 _overPosition = new Vector3(0f, 0f, -1f);
    private Vector3 _outOfSpace = new Vector3(10000f, 10000f, 10000f);

    public TypeOfCompanion Companion
    {
        get
        {
            return _companion;
        }
    }

    public int Level
    {
        get
        {
            return _lvl;
        }
    }

    protected virtual void Awake()
    {
        _stateToggleButton = GetComponent<RALSAVO_UIStateToggleBtn>();
		// Runs in Awake so the arrow scripts exist before Start hides the links and EnableArrow
		// turns them on again.
		InitArrow();
	}

    protected void Start()
    {
        _started = true;
		
		// All links start hidden; EnableArrow at the end of OnEnableToggles turns the bought and
		// to-buy links on again, which runs each arrow's OnEnable check.
		if(_linkToBuyPrev)
		{
			_linkToBuyPrev.active = false;
        }
		
		if(_linkBought)
		{
			_linkBought.active = false;
        }
		
		if(_linkToBuy)
		{
			_linkToBuy.active = false;
		}

        OnEnableToggles();
    }

    protected void OnEnableToggles()
    {
        if (!_started)
        {
            return;
        }

		// A profile level of 0 means no level is owned. This button's level _lvl is buyable only
		// when the profile is exactly one below it.
		int lvl = CYREVIO_Mgr.Profile.CompanionsLvl[(int)_companion];

		if (lvl == 0)
		{
			_stateToggleButton.ChangeStateOnDisabled = true;
			_stateToggleButton.controlIsEnabled = false;
		}
		else
		{
			// Example with _lvl 3: profile level 3 or more shows Bought with layer 1, level 2
			// shows layer 2 as the next buy, and level 1 shows Unbuyable with layer 3. That last
			// case uses layers[3], so the toggle needs four layers.
			if(lvl >= _lvl)
			{
				_stateToggleButton.SetToggleState("Bought");
				_stateToggleButton.layers[1].transform.localPosition = _overPosition;
				
				if (_stateToggleButton.layers.Length > 2)
				{
					_stateToggleButton.layers[2].transform.localPosition = _outOfSpace;
				}

				if (_stateToggleButton.layers.Length > 3)
				{
					_stateToggleButton.layers[3].transform.localPosition = _outOfSpace;
				}
			}
			else if (lvl == _lvl - 1)
			{
				_stateToggleButton.layers[1].transform.localPosition = _outOfSpace;
				_stateToggleButton.layers[2].transform.localPosition = _overPosition;

				if (_stateToggleButton.layers.Length > 3)
				{
					_stateToggleButton.layers[3].transform.localPosition = _outOfSpace;
				}
			}
			else
			{
				_stateToggleButton.SetToggleState("Unbuyable");
				_stateToggleButton.layers[1].transform.localPosition = _outOfSpace;
				_stateToggleButton.layers[2].transform.localPosition = _outOfSpace;
				_stateToggleButton.layers[3].transform.localPosition = _overPosition;
			}

			// Only the next level stays clickable here, and the shop point check below can still
			// turn it off.
			if (lvl != _lvl - 1)
			{
				_stateToggleButton.controlIsEnabled = false;
			}
		}

		EnableArrow();

		// A shop point is needed to buy: without one the button is disabled, and with one only the
		// next level (profile level _lvl - 1, not 0) is enabled again.
		if(CYREVIO_Mgr.Profile)
		{
			if(!CYREVIO_Mgr.Profile.ShopPoint)
			{
				_stateToggleButton.controlIsEnabled = false;
			}
			else
			{
				if(lvl != 0)
				{
					if(lvl == _lvl - 1)
					{
						_stateToggleButton.controlIsEnabled = true;
					}
				}
			}
		}
	}
    public void Buy()
    {
		// Before the shop tutorial has played, buying is refused with a dialogue and the button
		// state is put back to ToBuy.
		if(CYREVIO_Mgr.Profile.ShopTutoPlayed)
		{
	        RALSAVO_ShopManager.Instance.CompanionShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
			// The picture name is the companion name plus _Lvl and this level, so a level 2 button
			// gives <companion>_Lvl2, shown at scale 1.2.
			RALSAVO_ShopManager.Instance.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.YesNo, "MENU_ID067", _companion.ToString() + "_Lvl" + _lvl, 1.2f, OnBuyYes, OnBuyNo);
		}
		else
		{
			StartCoroutine(CantBuyCoroutine());
			_stateToggleButton.SetToggleState("ToBuy");
		}
    }
	
	private IEnumerator CantBuyCoroutine()
	{
		// DialogBoxEnabled is kept true only while the dialogue plays.
		RALSAVO_ShopManager.Instance.DialogBoxEnabled = true;
		yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial("Dial_026", true));
		RALSAVO_ShopManager.Instance.DialogBoxEnabled = false;
	}

    public void OnBuyYes(IUIObject obj)
    {
        RALSAVO_ShopManager.Instance.DialogBox.HideDialogBox();
        // One purchase raises the level by exactly one and uses up the shop point, which blocks
        // further buys until ShopPoint is set again.
        CYREVIO_Mgr.Profile.CompanionsLvl[(int)_companion]++;
		CYREVIO_Mgr.Profile.ShopPoint = false;
		// Reactivates any link an arrow had turned off, so its OnEnable re-checks against the
		// raised level.
		EnableArrow();
		RALSAVO_ChallengeManager.Instance.Challenges[3].Check();
        StartCoroutine(RALSAVO_ShopManager.Instance.BuyingCoroutine(_stateToggleButton));
    }

    public void OnBuyNo(IUIObject obj)
    {
        RALSAVO_ShopManager.Instance.DialogBox.HideDialogBox();
        _stateToggleButton.SetToggleState("ToBuy");
    }

	protected void InitArrow()
	{
		if (null != _linkBought)
		{
			RALSAVO_BuyCompanionArrow script = _linkBought.AddComponent<RALSAVO_BuyCompanionArrow>();
			script.Level = _lvl;
			script.Companion = _companion;
			script.Equal = false;
		}
		
		if (null != _linkToBuy)
		{
			RALSAVO_BuyCompanionArrow script = _linkToBuy.AddComponent<RALSAVO_BuyCompanionArrow>();
			script.Level = _lvl;
			script.Companion = _companion;
			script.Equal = true;
		}
	}
	
	protected void EnableArrow()
	{
		if (null != _linkToBuyPrev)
		{
			_linkToBuyPrev.active = false;
		}
		
		if (null != _linkBought)
		{
			_linkBought.active = true;
		}
		
		if (null != _linkToBuy)
		{
			_linkToBuy.active = true;	
		}
	}
}
