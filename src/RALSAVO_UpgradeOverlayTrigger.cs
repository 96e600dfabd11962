/*
 * Hover overlay that shows a companion's stats for its next level. Start dismisses the panel and
 * finds its name, life and parameter labels by child object name. DisplayOverlay brings the panel
 * in, picks a side offset from the cursor's screen position and reads the companion selected in
 * the companion panel. It then fills the labels from that companion type's per-level tables at
 * Level + 1. Update runs the base pause handling and keeps an enabled panel following the
 * companion panel at the chosen offset.
 */
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_UpgradeOverlayTrigger")]
public class RALSAVO_UpgradeOverlayTrigger : RALSAVO_UIOverlayTrigger
{

    #region Variables

    [SerializeField]
    protected UIPanel _panel;

    [SerializeField]
    protected SimpleSprite _level3StarEmpty;
    [SerializeField]
    protected SimpleSprite _level3StarFilled;

    // temps displayed infos
    protected SpriteText _nameLabel;
    protected SpriteText _lifeLabel;
    protected SpriteText _lifeValue;
    protected SpriteText _param1Label;
    protected SpriteText _param2Label;
    protected SpriteText _param3Label;
    protected SpriteText _param1Value;
    protected SpriteText _param2Value;
    protected SpriteText _param3Value;
    /// <summary>
    /// Offsets from the companion panel's position: 250 units left or right, 180 up, and -100 on Z
    /// for both.
    /// </summary>
    private Vector3 _leftOffset = new Vector3(-250, 180, -100);
    private Vector3 _rightOffset = new Vector3(250, 180, -100);

    private Vector3 _currentOffset;

    /// <summary>
    /// An inline colour tag placed between a caption and its value, so SpriteText draws the value
    /// in another colour. The Projecteur and Doc captions leave it out.
    /// </summary>
    private string _colorTag = "[#FFD92EFF]";

    private RALSAVO_BasicCompanion _companion;
    #endregion

    #region Unit Methods

    public void Start()
	{
        // activate upgrade panel
        _panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

        // find texts
        SpriteText[] childTexts = _panel.GetComponentsInChildren<SpriteText>();
        // Start dismisses the panel before this search, so it stays hidden until the first hover.
        // Labels are matched by exact GameObject name. The three Param labels must exist, because
        // DisplayOverlay writes to them without a null check.
        foreach (SpriteText text in childTexts)
        {
            switch (text.name)
            {
                case "NameLabel":
                    _nameLabel = text;
                    break;
                case "LifeLabel":
                    _lifeLabel = text;
                    break;
                case "Param1Label":
                    _param1Label = text;
                    break;
                case "Param2Label":
                    _param2Label = text;
                    break;
                case "Param3Label":
                    _param3Label = text;
                    break;
            }
        }
    }

    #endregion

    #region Panel Methods

    protected override void DisplayOverlay()
    {
        if (null != _panel)
        {
            // show panel
            _panel.StartTransition(global::UIPanelManager.SHOW_MODE.BringInForward);

            // chose right offset according to world position
            Vector3 current = RALSAVO_CompanionPanel.Instance.CursorScreenPos;
            // A cursor on the right half of the screen puts the overlay on the left, and the
            // reverse. For example, with a width of 1280, a cursor at x 700 is past 640 and takes
            // _leftOffset.
            if (current.x > Screen.width * 0.5f)
                _currentOffset = _leftOffset;
            else
                _currentOffset = _rightOffset;

            // get companion
            _companion = RALSAVO_CompanionPanel.Instance.Companion;

            // get current level
            int currentCompanionLevel = _companion.Level + 1;

            // ------------------------ get texts ---------------------------

            // get the companion index
            int nameIndex = (int)_companion.Type;

            // name
            if (_nameLabel)
            {
                // The TypeOfCompanion value indexes COMPANION_NAME directly, so that array's order
                // must follow the enum.
                _nameLabel.Text = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.COMPANION_NAME[nameIndex]);
            }

            // life systématique
            if (_lifeLabel)
            {
                // Stats are shown for the level after the current one. A companion at Level 0
                // reads index 1 of each table, so every per-level array needs at least Level + 2
                // entries.
                _lifeLabel.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID134") + " " + _colorTag;
                _lifeLabel.Text += _companion.MaxLifeTab[currentCompanionLevel].ToString();
            }

            // clear texts
            _param1Label.Text = _param2Label.Text = _param3Label.Text = string.Empty;

            // compagnon specific points
            switch (_companion.Type)
            {
                // Each case casts to the class matching the type. A type with no case here keeps
                // all three parameter labels empty after the clearing above.
                case TypeOfCompanion.Collecteur:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID135") + " " + _colorTag;
                    _param1Label.Text += ((RALSAVO_Collector)_companion).CollectRatesByLevel[currentCompanionLevel];
                    _param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    _param2Label.Text += ((RALSAVO_Collector)_companion).CollectTickDelayByLevel[currentCompanionLevel] + " sec";
                    break;

                case TypeOfCompanion.Shooter:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " " + _colorTag;
                    _param1Label.Text += ((RALSAVO_Shooter)_companion).DirectLightDamageByLevel[currentCompanionLevel];
                    _param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    _param2Label.Text += ((RALSAVO_Shooter)_companion).ShootTimeByLevel[currentCompanionLevel] + " sec";
                    break;

                case TypeOfCompanion.Projecteur:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " ";
                    _param1Label.Text += ((RALSAVO_Projector)_companion).DirectLightDamageByLevel[currentCompanionLevel];
                    _param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID140") + " ";
                    // The ##.## format shows at most two decimals and drops trailing zeros and a
                    // leading zero: 7.5 gives "7.5" and 0.5 gives ".5".
                    _param2Label.Text += ((RALSAVO_Projector)_companion).RangeByLevel[currentCompanionLevel].ToString("##.##");
                    break;

                case TypeOfCompanion.Frappeur:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID138") + " " + _colorTag;
                    _param1Label.Text += ((RALSAVO_Puncher)_companion).DirectPhysicalDamageByLevel[currentCompanionLevel];
                    _param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID139") + " " + _colorTag;
                    _param2Label.Text += ((RALSAVO_Puncher)_companion).SlowDownDurationByLevel[currentCompanionLevel] + " sec";
                    _param3Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    _param3Label.Text += ((RALSAVO_Puncher)_companion).TimeBetweenPunchByLevel[currentCompanionLevel] + " sec";
                    break;

                case TypeOfCompanion.Doc:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID145") + " ";
                    _param1Label.Text += ((RALSAVO_Doc)_companion).NbBubbleByLevel[currentCompanionLevel];
                    break;

                case TypeOfCompanion.Arc_En_Ciel:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID148") + " " + _colorTag;
                    _param1Label.Text += ((RALSAVO_Rainbow) _companion).NbReboundsByLevel[currentCompanionLevel];
                    break;

                case TypeOfCompanion.Pulsor:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    _param1Label.Text += ((RALSAVO_Pulsor)_companion).DelayBeforeCharge[currentCompanionLevel] + " sec";
                    break;

                case TypeOfCompanion.Bouffe_Tout:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID147") + " " + _colorTag;
                    _param1Label.Text += ((RALSAVO_Gobbler)_companion).ChewingTimeByLevel[currentCompanionLevel] + " sec";
                    break;

                case TypeOfCompanion.Taupe:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID143") + " " + _colorTag;
                    _param1Label.Text += ((RALSAVO_Mole)_companion).DiggingTimeByLevel[currentCompanionLevel] + " sec";
                    _param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID144") + " " + _colorTag;
                    _param2Label.Text += ((RALSAVO_Mole)_companion).NbSoulsToEject[currentCompanionLevel];
                    break;

                case TypeOfCompanion.Sonar:
                    _param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID141") + " " + _colorTag;
                    // The percent format multiplies by 100: a coefficient of 0.25 shows as 25% and
                    // 0.125 as 12.5%.
                    _param1Label.Text += ((RALSAVO_Sonar)_companion).BoostCoeffs[currentCompanionLevel].ToString("#0.##%");
                    _param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID142") + " " + _colorTag;
                    _param2Label.Text += ((RALSAVO_Sonar)_companion).SonarDistanceByLevel[currentCompanionLevel];
                    break;
            }

            // leveling
            _level3StarEmpty.Hide(true);
            _level3StarFilled.Hide(true);

            // Both stars are hidden just before. The empty star shows from displayed level 1 and
            // the filled star from 2, so a companion at Level 0 shows only the empty star.
            if(currentCompanionLevel > 0)
                _level3StarEmpty.Hide(false);
            if(currentCompanionLevel > 1)
                _level3StarFilled.Hide(false);

        }
    }

    protected override void HideOverlay()
    {
        if (null != _panel)
        {
            // hide panel
            _panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        }
    }

    protected override void Update()
    {
        base.Update();
        // This follows the companion panel on every frame, including while paused, because
        // base.Update doesn't stop it. _panel must be assigned here.
        if (_panel.enabled)
            _panel.transform.position = RALSAVO_CompanionPanel.Instance.transform.position + _currentOffset;
    }

    #endregion
}
