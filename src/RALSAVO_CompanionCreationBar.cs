/*
 * Greys out or enables the companion-creation buttons each frame, and exposes the shared overlay
 * panel, its labels and level stars to the overlay triggers through a singleton. Awake sets the
 * singleton, sizes the per-button state arrays and looks up the labels by child name.
 * PositionButtons decides which buttons stay active and writes their prices, and Cooldown marks
 * one button busy for its configured time. Update combines the disabled and cooldown flags, the
 * light resources and the global switch into each button's state. It indexes the level manager's
 * prices by button position.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// @class RALSAVO_CompanionCreationBar
/// Description : class that enable/disable compagnon selection buttons and manage overlay connection
[AddComponentMenu("Scripts/HUD/RALSAVO_CompanionCreationBar")]
public class RALSAVO_CompanionCreationBar : MonoBehaviour
{
    /// Singleton instance
    private static RALSAVO_CompanionCreationBar _instance = null;
    public static RALSAVO_CompanionCreationBar Instance { get { return _instance; } }
	
    /// <summary>
    /// When true, every button is shown disabled in Update regardless of its own flags or
    /// resources.
    /// </summary>
    public bool buttonsAreDisable{get;set;}
	
	[SerializeField]
	private UIRadioBtn[] _buttonsList;
    public UIRadioBtn[] ButtonsList { get { return _buttonsList; } }

    /// <summary>
    /// Seconds per button index. An index with no entry logs an error in the cooldown coroutine and
    /// never enters cooldown.
    /// </summary>
    [SerializeField]
    private float[] _cooldown;
    /// <summary>
    /// Both flag arrays are created in Awake with one entry per button, so any index valid for
    /// _buttonsList is valid here.
    /// </summary>
    private bool[] _inCooldown;
    private bool[] _disabled;
    private int                         _maxButtons;

    /// <summary>
    /// Indexed by the level data's StartUniverse; each entry is how many leading buttons stay
    /// active in that universe.
    /// </summary>
    [SerializeField]
    private int[]                       _nbButtonsByUniverse;
    [SerializeField]
    private UIPanel                     _overlayPanel;
    public UIPanel                      OverlayPanel { get { return _overlayPanel; } }

    [SerializeField]
    private SimpleSprite                _level1StarFull;
    [SerializeField]
    private SimpleSprite                _level21StarFull;
    [SerializeField]
    private SimpleSprite                _level22StarEmpty;
    [SerializeField]
    private SimpleSprite                _level31StarFull;
    [SerializeField]
    private SimpleSprite                _level32StarEmpty;
    [SerializeField]
    private SimpleSprite                _level33StarEmpty;
    public SimpleSprite                 Level1StarFull { get { return _level1StarFull; } }
    public SimpleSprite                 Level21StarFull { get { return _level21StarFull; } }
    public SimpleSprite                 Level22StarEmpty { get { return _level22StarEmpty; } }
    public SimpleSprite                 Level31StarFull { get { return _level31StarFull; } }
    public SimpleSprite                 Level32StarEmpty { get { return _level32StarEmpty; } }
    public SimpleSprite                 Level33StarEmpty { get { return _level33StarEmpty; } }
    public bool[]                     Disabled { get { return _disabled; } set { _disabled = value; } }

    public SpriteText                   LifeLabel { get; set; }
    public SpriteText                   Param1Label { get; set; }
    public SpriteText                   Param2Label { get; set; }
    public SpriteText                   Param3Label { get; set; }
    public SpriteText                   CompanionNameLabel { get; set; }
    public SpriteText                   CompanionDescLabel { get; set; }

    /// <summary>
    /// A button's look is swapped by moving layers: the visible layer goes to _overPosition and the
    /// other moves to _outOfSpace, far off-screen.
    /// </summary>
    private Vector3      _overPosition = new Vector3(0, 0, -1);
    private Vector3      _outOfSpace = new Vector3(10000, 10000, 10000);

    private void Awake()
    {
        // Set in Awake so overlay triggers can read the singleton and its panel from their Start.
        _instance = this;
        _maxButtons = this._buttonsList.Length;
        _inCooldown = new bool[_maxButtons];
        _disabled = new bool[_maxButtons];

        // Labels are matched by exact GameObject name. A missing child leaves that property null,
        // and SpriteText children with other names are ignored.
        SpriteText []  arayOfLabel = _overlayPanel.GetComponentsInChildren<SpriteText>();
        foreach(SpriteText i in arayOfLabel)
        {
            switch(i.name)
            {
                case "NameLabel":
                    CompanionNameLabel = i;
                    break;

                case "DescLabel":
                    CompanionDescLabel = i;
                    break;

                case "LifeLabel":
                    LifeLabel = i;
                    break;

                case "Param1Label":
                    Param1Label = i;
                    break;

                case "Param2Label":
                    Param2Label = i;
                    break;
                case "Param3Label":
                    Param3Label = i;
                    break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < _maxButtons; i++)
        {
            // A button counts as disabled when it is flagged, cooling down or unaffordable, or
            // when buttonsAreDisable is set. For example, with 40 light and a price of 50, button
            // i stays disabled until resources reach 50.
            UIRadioBtn   Btn = _buttonsList[i];
            // if not enough ligth resources
            if ((_disabled[i] || _inCooldown[i] || RALSAVO_LevelManager.Instance.LightResources < RALSAVO_LevelManager.Instance.Prizes[i]) || this.buttonsAreDisable)
            {
                // Layers move only when controlIsEnabled actually changes, with layer 1 as the
                // disabled look and layer 0 as the enabled one, so a button already in the right
                // state is left alone.
                if (null != Btn && Btn.controlIsEnabled)
                {
                    Btn.controlIsEnabled = false;
                    Btn.layers[0].transform.localPosition = this._outOfSpace;
                    Btn.layers[1].transform.localPosition = this._overPosition;
                }
            }
            else
            {
                if (null != Btn && !Btn.controlIsEnabled)
                {
                    Btn.controlIsEnabled = true;
                    Btn.layers[0].transform.localPosition = this._overPosition;
                    Btn.layers[1].transform.localPosition = this._outOfSpace;
                }
            }
        }
    }

    public void PositionButtons()
    {
        int maxCount = 0;
        // Everything is activated and reset to the enabled look first, so the branches below only
        // need to deactivate buttons.
        this.gameObject.SetActiveRecursively(true);
        for (int i = 0; i < _maxButtons; i++)
        {
            _buttonsList[i].layers[0].transform.localPosition = _overPosition;
            _buttonsList[i].layers[1].transform.localPosition = _outOfSpace;
        }
        // With the unlock cheat, no button is deactivated.
        if (RALSAVO_LevelManager.Instance.UnlockFeatureCheat)
        {
            maxCount = _maxButtons;
        }
        // if we come from the free ship. map 
        else if (CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap)
        {
            // Only companions with a saved level above 0 keep their button, so the shown set can
            // have gaps. For example, levels {1, 0, 2} keep buttons 0 and 2 and give maxCount 2.
            for (int i = 0; i < _maxButtons; i++)
            {
                if (CYREVIO_Mgr.Profile.CompanionsLvl[i] > 0)
                {
                    maxCount++;
                }
                else
                    this._buttonsList[i].gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            int i = 0;
            maxCount = _nbButtonsByUniverse[RALSAVO_LevelData.Instance.StartUniverse];
            // This empty loop only advances i to maxCount, so the next loop deactivates every
            // button from that index on. With 8 buttons and a count of 3, buttons 3 to 7 go
            // inactive.
            for (; i < maxCount; i++) ;
            for (; i < _maxButtons; i++)
            {
                this._buttonsList[i].gameObject.SetActiveRecursively(false);
            }
        }

        // Prices are written only when at least one button remains, and then the loop covers every
        // button index.
        if (maxCount > 0)
            UpdateBuyingPrice();
    }

    private void UpdateBuyingPrice()
    {
        for (int i = 0; i < _maxButtons; i++)
        {
            // The first SpriteText found under each button receives the price as plain text.
            SpriteText text = _buttonsList[i].GetComponentInChildren<SpriteText>();
            if(null != text && null != RALSAVO_LevelManager.Instance)
                text.Text = "" + RALSAVO_LevelManager.Instance.Prizes[i];
        }
    }

    /// put the i-eme button in cooldown
    /// @param i index of cooldown tab
    public void Cooldown(int i)
    {
        // Update reads the flag the coroutine sets, so the button is greyed from the next frame
        // until the wait ends.
        StartCoroutine(CooldownCoroutine(i));
    }

    /// cooldown coroutine: wait t and end cooldown
    private IEnumerator CooldownCoroutine(int i)
    {
        // The index is checked only against _cooldown's length, not against the button list.
        if (i >= _cooldown.Length)
        {

            Debug.LogError("Companion Cooldown not set (" + i + ")");
            yield break;
        }

        _inCooldown[i] = true;

        // The wait uses scaled time, so a _cooldown[i] of 5 keeps button i disabled for 5 scaled
        // seconds.
        yield return new WaitForSeconds(_cooldown[i]);

        _inCooldown[i] = false;
    }
}
