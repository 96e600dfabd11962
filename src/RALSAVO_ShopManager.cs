/*
 * Runs an in-game shop screen through a static instance. It shows and hides the shop panels, finds
 * the companion and spell overlay labels that other code fills through public properties, and
 * plays the buy, close and exit sequences. Launch opens the shop, pausing the menu and camera and
 * switching the music. When the profile's ShopPoint flag is false, Launch instead opens the shop
 * grayscale with an escape-to-exit path, and a purchase closes it through a grayscale fade.
 * ExitCoroutine undoes what Launch changed.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Buy/RALSAVO_ShopManager")]
public class RALSAVO_ShopManager : MonoBehaviour
{
    private static RALSAVO_ShopManager _instance = null;
    public static RALSAVO_ShopManager Instance { get { return _instance; } }

    [SerializeField] private UIPanel _shopPanel;
    [SerializeField] private UIPanel _companionShopOverlayPanel;
    [SerializeField] private UIPanel _spellShopOverlayPanel;
    [SerializeField] private UIPanel _shopButtonPanel;
    [SerializeField] private UIPanelTab _companionsPanelTab;
    [SerializeField] private UIPanelTab _spellsPanelTab;

    [SerializeField] private SpriteText _companionsTitle;
    [SerializeField] private SpriteText _spellsTitle;

    /// <summary>
    /// Launch hands _musicId to the music manager's Play when the shop opens.
    /// </summary>
    [SerializeField] private int _musicId;

    [SerializeField] private AudioClip _buyClip;
    [SerializeField] private AudioClip _grayscaleAudioClip;
    [SerializeField] private AudioClip _openAudioClip;
    [SerializeField] private AudioClip _closeAudioClip;

    /// <summary>
    /// _fadeDuration sets the length of both the grayscale fade and the music fade-out in
    /// CloseShopCoroutine.
    /// </summary>
    [SerializeField] private float _fadeDuration = 3.0f;

    [SerializeField] private RALSAVO_BasicCompanion[] _companionPrefabs;
    [SerializeField] private RALSAVO_SpellManager _spellManagerPrefab;

    /// <summary>
    /// Awake reads this from the parent's Camera component. Its GrayscaleEffect is switched on by
    /// Launch and the close sequence and off by ExitCoroutine.
    /// </summary>
    private Camera _guiCamera;

    private bool _dialogBoxEnabled;

    /// <summary>
    /// These two flags drive the three Launched properties. Launch sets _inactive when there is no
    /// shop point, and ExitCoroutine clears both flags.
    /// </summary>
    private bool _launched;
    private bool _inactive;

    /// <summary>
    /// Start finds these labels and sprites by child name, so they stay null until Start has run.
    /// </summary>
    private SpriteText _companionNameLabel;
    private SpriteText _companionDescLabel;
    private SpriteText _companionEvoLabel;
    private SpriteText _companionColorLabel;

    private SimpleSprite _companionLevel2Sprite, _companionLevel3Sprite;

    private SpriteText _spellNameLabel;
    private SpriteText _spellDescLabel;
    private SpriteText _spellCostLabel;
    private SpriteText _spellCooldownLabel;

    #region hack
    /// <summary>
    /// These accessors expose the overlays, labels and prefabs to other code, which fills in the
    /// overlay contents.
    /// </summary>
    public UIPanel CompanionShopOverlayPanel
    {
        get { return _companionShopOverlayPanel; }
    }
    public UIPanel SpellShopOverlayPanel
    {
        get { return _spellShopOverlayPanel; }
    }
    public SpriteText CompanionNameLabel
    {
        get { return _companionNameLabel; }
    }
    public SpriteText CompanionDescLabel
    {
        get { return _companionDescLabel; }
    }
    public RALSAVO_BasicCompanion[] CompanionPrefabs
    {
        get { return _companionPrefabs; }
    }
    public RALSAVO_SpellManager SpellManagerPrefab
    {
        get { return _spellManagerPrefab; }
    }

    /// <summary>
    /// Start assigns LifeLabel and the three Param labels from the companion overlay's children,
    /// and other code can also set them.
    /// </summary>
    public SpriteText LifeLabel { get; set; }

    public SpriteText Param1Label { get; set; }

    public SpriteText Param2Label { get; set; }

    public SpriteText Param3Label { get; set; }

    /// <summary>
    /// CompanionLevel only shows or hides stars. A level of 1 hides both, 2 shows only the level-2
    /// star, and 3 shows both. Any other value leaves the stars as they are.
    /// </summary>
    public int CompanionLevel
    {
        set
        {
            switch (value)
            {
                case 1:
                    _companionLevel2Sprite.Hide(true);
                    _companionLevel3Sprite.Hide(true);
                    break;
                case 2:
                    _companionLevel2Sprite.Hide(false);
                    _companionLevel3Sprite.Hide(true);
                    break;
                case 3:
                    _companionLevel2Sprite.Hide(false);
                    _companionLevel3Sprite.Hide(false);
                    break;
            }
        }
    }

    /// <summary>
    /// CompanionBuyState accepts three state strings and writes translated text with a color tag in
    /// front. Any other string leaves the label unchanged.
    /// </summary>
    public string CompanionBuyState
    {
        set
        {
            
            switch (value)
            {
                case "Unbuyable":
                    _companionColorLabel.Text = "[#C80000FF]" + CYREVIO_LocalizationManager.Translate("OVERLAY_ID097");
                    break;
                case "ToBuy":
                    _companionColorLabel.Text = "[#0A7D00FF]" + CYREVIO_LocalizationManager.Translate("OVERLAY_ID095");
                    break;
                case "Bought":
                    _companionColorLabel.Text = "[#646464FF]" + CYREVIO_LocalizationManager.Translate("OVERLAY_ID096");
                    break;
            }
        }
    }
    public SpriteText SpellNameLabel
    {
        get { return _spellNameLabel; }
    }
    public SpriteText SpellDescLabel
    {
        get { return _spellDescLabel; }
    }
    public SpriteText SpellCostLabel
    {
        get { return _spellCostLabel; }
    }
    public SpriteText SpellCooldownLabel
    {
        get { return _spellCooldownLabel; }
    }
    /// <summary>
    /// Setting this to true dismisses whichever overlay panel is enabled. Setting it to false only
    /// stores the flag.
    /// </summary>
    public bool DialogBoxEnabled
    {
        get { return _dialogBoxEnabled; }
        set
        {
            _dialogBoxEnabled = value;
            if (value==true)
            {
                if(_companionShopOverlayPanel.enabled==true)
                {
                    _companionShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
                }
                if (_spellShopOverlayPanel.enabled == true)
                {
                    _spellShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
                }
            }
        }
    }
    public bool Launched
    {
        get { return _launched; }
    }
    /// <summary>
    /// LaunchedInactive is true only while the shop is open without a shop point. LaunchedActive is
    /// true only while it is open with one.
    /// </summary>
    public bool LaunchedInactive
    {
        get { return _launched && _inactive; }
    }
    public bool LaunchedActive
    {
        get { return _launched && !_inactive; }
    }
    #endregion

    public RALSAVO_ShopDialogBoxManager DialogBox { get { return _dialogBoxManager; } }
    private RALSAVO_ShopDialogBoxManager _dialogBoxManager;

    private void Awake()
    {
        // Each Awake overwrites the static instance, so the last shop manager to wake is the one
        // Instance returns.
        _instance = this;

        _guiCamera = transform.parent.GetComponent<Camera>();

        // DialogBox returns whatever this lookup finds on the same GameObject.
        _dialogBoxManager = this.GetComponent<RALSAVO_ShopDialogBoxManager>();
    }

    private void Start()
    {
        // The shop panel starts dismissed, and Launch brings it in.
        _shopPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

        SpriteText[] spriteTextTab;
        spriteTextTab = _companionShopOverlayPanel.GetComponentsInChildren<SpriteText>();

        // Children are matched by exact object name. Both overlays use NameLabel and DescLabel, so
        // each overlay is searched separately to keep its labels apart. A name that is not found
        // leaves its field null.
        foreach (SpriteText t in spriteTextTab)
        {
            switch (t.name)
            {
                case "NameLabel":
                    _companionNameLabel = t;
                    break;
                case "DescLabel":
                    _companionDescLabel = t;
                    break;
                case "ColorLabel":
                    _companionColorLabel = t;
                    break;

                case "LifeLabel":
                    LifeLabel = t;
                    break;
                case "Param1Label":
                    Param1Label = t;
                    break;
                case "Param2Label":
                    Param2Label = t;
                    break;
                case "Param3Label":
                    Param3Label = t;
                    break;
            }
        }

        // These star sprites are what CompanionLevel shows and hides.
        SimpleSprite[] simpleSpriteTab = _companionShopOverlayPanel.GetComponentsInChildren<SimpleSprite>();

        foreach (SimpleSprite t in simpleSpriteTab)
        {
            switch (t.name)
            {
                case "Level2Star":
                    _companionLevel2Sprite = t;
                    break;
                case "Level3Star":
                    _companionLevel3Sprite = t;
                    break;
            }
        }


        spriteTextTab = _spellShopOverlayPanel.GetComponentsInChildren<SpriteText>();

        foreach (SpriteText t in spriteTextTab)
        {
            switch (t.name)
            {
                case "NameLabel":
                    _spellNameLabel = t;
                    break;
                case "DescLabel":
                    _spellDescLabel = t;
                    break;
                case "CooldownLabel":
                    _spellCooldownLabel = t;
                    break;
                case "CostLabel":
                    _spellCostLabel = t;
                    break;
            }
        }

        // Both overlays are dismissed only after their labels have been found.
        _companionShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        _spellShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
    }

    public void Launch()
    {
        _launched = true;
        _inactive = false;

        RALSAVO_MenuPause.Instance.DisableState = true;

        // Without a shop point, the shop opens fully grayscale and inactive, and
        // QuickExitCoroutine lets Escape close it. The coroutine is started by name so that Exit
        // can stop it with StopCoroutine(string).
        if (!CYREVIO_Mgr.Profile.ShopPoint)
        {
            _guiCamera.GetComponent<GrayscaleEffect>().enabled = true;
            _guiCamera.GetComponent<GrayscaleEffect>().effectAmount = 1.0f;
            _inactive = true;
            StartCoroutine("QuickExitCoroutine");
        }
        else
        {
            // The message dialog appears only when ShopTutoPlayed is set, and its OK button calls
            // HideDialogBox.
            if (CYREVIO_Mgr.Profile.ShopTutoPlayed)
                DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, CYREVIO_DialogBoxManager.DBSize.Big, "MENU_ID068", new EZValueChangedDelegate(HideDialogBox));
        }
        
        

        // The shop-button panel goes out as the shop panel comes in, and Exit reverses both
        // transitions.
        _shopButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        CYREVIO_Mgr.Sound.Play(_openAudioClip, this.audio);
        _shopPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        RALSAVO_MapManager.Instance.PlayFogAmbiantSound(false);
        CYREVIO_Mgr.Music.Play(_musicId, true);
        CYREVIO_CameraTD.Instance.PauseActive = true;
    }

    /// <summary>
    /// This polls Escape every frame until Exit stops it by name.
    /// </summary>
    private IEnumerator QuickExitCoroutine()
    {
        while (true)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Exit();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Ramps the effect from 0 to full over _fadeDuration seconds. With 3 seconds, effectAmount is
    /// 0.5 after 1.5 seconds. CloseShopCoroutine waits for this ramp to finish.
    /// </summary>
    private IEnumerator GrayscaleCoroutine()
    {
        float fadeTime = 0.0f;
        GrayscaleEffect effect = _guiCamera.GetComponent<GrayscaleEffect>();
        effect.enabled = true;
        effect.effectAmount = 0.0f;

        while (fadeTime < _fadeDuration)
        {
            fadeTime += Time.deltaTime;
            effect.effectAmount = fadeTime / _fadeDuration;
            yield return null;
        }
    }

    #region DialogBox
    private void HideDialogBox(IUIObject obj_)
    {
        DialogBox.HideDialogBox();
    }

    #endregion
    #region Buying

    /// <summary>
    /// Must be started as a coroutine with the button being bought. That button is disabled at
    /// once. Without a shop point, every toggle button under its great-grandparent is disabled too,
    /// inactive ones included, which blocks further purchases.
    /// </summary>
    public IEnumerator BuyingCoroutine(RALSAVO_UIStateToggleBtn stateToggleButton_)
    {
        stateToggleButton_.controlIsEnabled = false;

        if (!CYREVIO_Mgr.Profile.ShopPoint)
        {
            Component[] stateToggleButtons = stateToggleButton_.transform.parent.parent.parent.GetComponentsInChildren(typeof(RALSAVO_UIStateToggleBtn), true);
            foreach (RALSAVO_UIStateToggleBtn stateToggleButton in stateToggleButtons)
            {
                stateToggleButton.controlIsEnabled = false;
            }
        }

        UIManager.instance.LockInput();

        // Both overlays are dismissed so the purchase shows on the bare shop panel.
        _companionShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        _spellShopOverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

        stateToggleButton_.SetToggleState("Bought");
        CYREVIO_Mgr.Sound.Play(_buyClip, this.audio);

        // Waiting the clip's length lets the buy sound finish before the next step.
        yield return new WaitForSeconds(_buyClip.length);

        if (!CYREVIO_Mgr.Profile.ShopPoint)
        {
            // Without a shop point, the first companion purchase while ShopInfoUpgrade is unset
            // shows an info dialog, and its OK button leads to OnFirstUpgradeOK, which closes the
            // shop. Any other purchase closes the shop after half a second.
            if (!CYREVIO_Mgr.Profile.ShopInfoUpgrade && stateToggleButton_.GetComponent<RALSAVO_BuyCompanion>())
            {
                UIManager.instance.UnlockInput();
                CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, CYREVIO_DialogBoxManager.DBSize.Big, "TUTO_ID058", new EZValueChangedDelegate(OnFirstUpgradeOK));
            }
            else
            {
                yield return new WaitForSeconds(0.5f);

                UIManager.instance.UnlockInput();
                StartCoroutine(CloseShopCoroutine());
            }
        }
    }

    public void OnFirstUpgradeOK(IUIObject obj)
    {
        StartCoroutine(OnFirstUpgradeCoroutine());
    }

    /// <summary>
    /// The flag is set only after the dialog's hide transition ends, so this info dialog is shown
    /// once for the profile.
    /// </summary>
    private IEnumerator OnFirstUpgradeCoroutine()
    {
        CYREVIO_Mgr.DialogBox.HideDialogBox();
        yield return StartCoroutine(CYREVIO_Mgr.DialogBox.WaitTransitioningCoroutine());
        CYREVIO_Mgr.Profile.ShopInfoUpgrade = true;
        StartCoroutine(CloseShopCoroutine());
    }

    /// <summary>
    /// Input stays locked through the grayscale fade and for half a second after it. The music fade
    /// is started alongside and not awaited.
    /// </summary>
    private IEnumerator CloseShopCoroutine()
    {
        UIManager.instance.LockInput();

        CYREVIO_Mgr.Sound.Play(_grayscaleAudioClip, this.audio);

        StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, _fadeDuration, true));

        yield return StartCoroutine(GrayscaleCoroutine());

        // This keeps the effect switched on at full strength until ExitCoroutine turns it off.
        _guiCamera.GetComponent<GrayscaleEffect>().enabled = true;

        yield return new WaitForSeconds(0.5f);

        UIManager.instance.UnlockInput();

        Exit();
    }

    /// <summary>
    /// Exit can be reached from Escape, from the close sequence or from outside. Stopping
    /// QuickExitCoroutine first keeps Escape from calling Exit a second time.
    /// </summary>
    public void Exit()
    {
        StopCoroutine("QuickExitCoroutine");
        CYREVIO_Mgr.Sound.Play(_closeAudioClip, this.audio);

        _shopPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        _shopButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

        StartCoroutine(ExitCoroutine());
    }

    /// <summary>
    /// After half a second this undoes Launch. It turns off grayscale, brings back the map fog
    /// sound and music, clears the flags, and releases the pause menu and camera before unlocking
    /// input.
    /// </summary>
    protected IEnumerator ExitCoroutine()
    {
        UIManager.instance.LockInput();

        yield return new WaitForSeconds(0.5f);
        _guiCamera.GetComponent<GrayscaleEffect>().enabled = false;
        RALSAVO_MapManager.Instance.PlayFogAmbiantSound(true);

        RALSAVO_MapManager.Instance.LaunchMusic();

        _launched = false;
        _inactive = false;

        RALSAVO_MenuPause.Instance.DisableState = false;
        CYREVIO_CameraTD.Instance.PauseActive = false;

        UIManager.instance.UnlockInput();
    }
    #endregion
}
