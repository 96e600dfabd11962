/*
 * Shows a stat overlay for a shop companion entry while the pointer stays on its control, and
 * places the shared overlay panel beside that control. The companion type and level come from a
 * RALSAVO_BuyCompanion, and the buy state from a RALSAVO_UIStateToggleBtn, both on the same
 * GameObject, so both components must be present. DisplayOverlay writes name, description, life
 * and per-type stats at that level into the RALSAVO_ShopManager labels and records the level and
 * buy state on the manager. It then picks one of four fixed offsets by the screen quadrant the
 * control is in. Update hides the overlay once a dialog box opens or the pointer test fails, and
 * DisplayOverlay refuses to show while a dialog is open.
 */
using UnityEngine;

/// @class RALSAVO_CompagnonShopOverlayTrigger
/// Description : class that manage compagnon shop overlay display and hide
[AddComponentMenu("Scripts/HUD/RALSAVO_CompagnonShopOverlayTrigger")]
public class RALSAVO_CompagnonShopOverlayTrigger : RALSAVO_UIOverlayTrigger {
    /// Panel handling this overlay
    protected UIPanel _panel;
    [SerializeField]
    private string _description;

    /// <summary>
    /// The depth is read in Start from the panel's position and written back as the panel's local z
    /// after each reposition, so moving the panel beside the control never changes that coordinate.
    /// </summary>
    private float _zOrder;
    private Vector3 _currentOffset;
    /// <summary>
    /// Each offset's x sign is opposite to the horizontal half named by the field, and its y sign
    /// is opposite to the vertical half. For example, a control in the left-up quarter gets +200 in
    /// x and -150 in y.
    /// </summary>
    private Vector3 _leftUpOffset = new Vector3(200, -150, 0);
    private Vector3 _rightUpOffset = new Vector3(-200, -150, 0);
    private Vector3 _leftDownOffset = new Vector3(200, 150, 0);
    private Vector3 _rightDownOffset = new Vector3(-200, 150, 0);
    private string _colorTag = "[#FFD92EFF]";

    /// Use this for initialization
	public void Start () {
        // The panel comes from the shop manager singleton, which must already exist. Its z is read
        // only here, so later depth changes to the panel are not picked up.
        _panel = RALSAVO_ShopManager.Instance.CompanionShopOverlayPanel;
        _zOrder = _panel.transform.position.z;
	}

    protected override void Update()
    {
        // The base update runs first, then the pointer test is repeated here on every frame.
        base.Update();

        // GetPointer fills _ptrInfos and returns the bool used below; a false result while the
        // overlay is shown hides it.
        bool isPointerOnQuest = UIManager.instance.GetPointer(_uiObject, out _ptrInfos);
        if (_overlayDisplayed)
        {
            // An open dialog box also closes the overlay, even while the pointer is still on the
            // control.
            if (RALSAVO_ShopManager.Instance.DialogBoxEnabled || !isPointerOnQuest)
            {
                // Clearing the flag before hiding makes this branch run only once per display.
                _overlayDisplayed = false;
                HideOverlay();
            }
        }
    }

    /// Display overlay content
    protected override void DisplayOverlay()
	{
	    // The dialog check is repeated here, so an attempt to display while a dialog is open goes
	    // to the else branch instead.
	    if (null != _panel && !RALSAVO_ShopManager.Instance.DialogBoxEnabled)
	    {
            // Level is one-based on the buy component and becomes a zero-based index for the
            // per-level arrays: Level 1 reads entry 0 and Level 3 reads entry 2.
            int lvl = this.GetComponent<RALSAVO_BuyCompanion>().Level - 1;
            TypeOfCompanion companion = this.GetComponent<RALSAVO_BuyCompanion>().Companion;
            RALSAVO_BasicCompanion companionPrefab = RALSAVO_ShopManager.Instance.CompanionPrefabs[(int)companion];
            // Cleared before filling because Collecteur, Shooter, Taupe and Sonar set two lines
            // and Bouffe_Tout sets one. Types not listed leave all three blank.
            RALSAVO_ShopManager.Instance.Param1Label.Text = ""; RALSAVO_ShopManager.Instance.Param2Label.Text = ""; RALSAVO_ShopManager.Instance.Param3Label.Text = "";

            _panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            RALSAVO_ShopManager.Instance.CompanionNameLabel.Text = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.COMPANION_NAME[(int)companion]);
            RALSAVO_ShopManager.Instance.CompanionDescLabel.Text = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.COMPANION_DESC[(int)companion]);
            // Stored back one-based, so the manager holds the same number as the buy component.
            RALSAVO_ShopManager.Instance.CompanionLevel = lvl + 1;
            // The toggle button's current state name is handed to the manager along with the
            // level.
            RALSAVO_ShopManager.Instance.CompanionBuyState = this.GetComponent<RALSAVO_UIStateToggleBtn>().StateName;
            RALSAVO_ShopManager.Instance.LifeLabel.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID134") + " " + _colorTag;
            // Unlike the creation overlay, each per-level array here is indexed by the bought
            // level instead of 0.
            RALSAVO_ShopManager.Instance.LifeLabel.Text += companionPrefab.MaxLifeTab[lvl].ToString();
            switch (companion)
            {
                case TypeOfCompanion.Collecteur:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID135") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Collector).CollectRatesByLevel[lvl].ToString();
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Collector).CollectTickDelayByLevel[lvl] + " sec";
                    break;
                case TypeOfCompanion.Shooter:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Shooter).DirectLightDamageByLevel[lvl].ToString();
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Shooter).ShootTimeByLevel[lvl] + " sec";
                    break;
                case TypeOfCompanion.Projecteur:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID140") + " " + _colorTag;
                    // At most two decimals are kept, so a range of 1.25 shows as "1.25" and 4 as
                    // "4".
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Projector).RangeByLevel[lvl].ToString("0.##");
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Projector).DirectLightDamageByLevel[lvl].ToString();
                    RALSAVO_ShopManager.Instance.Param3Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param3Label.Text += "1 sec";
                    break;
                case TypeOfCompanion.Frappeur:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID138") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Puncher).DirectPhysicalDamageByLevel[lvl].ToString();
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID139") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Puncher).SlowDownDurationByLevel[lvl] + " sec";
                    RALSAVO_ShopManager.Instance.Param3Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param3Label.Text += (companionPrefab as RALSAVO_Puncher).TimeBetweenPunchByLevel[lvl] + " sec";
                    break;
                case TypeOfCompanion.Doc:
                    {
                        RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID150") + " " + _colorTag;
                        // DirectCare and BubbleRechargingTime are single values, so the Doc shows
                        // the same care and recharge time at every level.
                        string bonus = (companionPrefab as RALSAVO_Doc).DirectCare.ToString();
                        RALSAVO_ShopManager.Instance.Param1Label.Text += bonus;
                        RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID145") + " " + _colorTag;
                        RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Doc).NbBubbleByLevel[lvl].ToString();
                        RALSAVO_ShopManager.Instance.Param3Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID146") + " " + _colorTag;
                        RALSAVO_ShopManager.Instance.Param3Label.Text += (companionPrefab as RALSAVO_Doc).BubbleRechargingTime + " sec";
                        break;
                    }
                case TypeOfCompanion.Arc_En_Ciel:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID151") + " " + _colorTag;
                    // Only the rebound count changes with level for this type.
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Rainbow).DirectLightDamagesByRebound.ToString();
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID148") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Rainbow).NbReboundsByLevel[lvl].ToString();
                    RALSAVO_ShopManager.Instance.Param3Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param3Label.Text += (companionPrefab as RALSAVO_Rainbow).TimeBetweenAttacks + " sec";
                    break;
                case TypeOfCompanion.Pulsor:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " " + _colorTag;
                    // Pulsor damages are the same at every level; only DelayBeforeCharge is read
                    // at lvl.
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Pulsor).DirectLightDamage;
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID138") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Pulsor).DirectPhysicalDamage;
                    RALSAVO_ShopManager.Instance.Param3Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param3Label.Text += (companionPrefab as RALSAVO_Pulsor).DelayBeforeCharge[lvl] + " sec";
                    break;

                case TypeOfCompanion.Bouffe_Tout:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID147") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Gobbler).ChewingTimeByLevel[lvl] + " sec";
                    break;
                case TypeOfCompanion.Taupe:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID143") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Mole).DiggingTimeByLevel[lvl] + " sec";
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID144") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Mole).NbSoulsToEject[lvl].ToString();
                    break;
                case TypeOfCompanion.Sonar:
                    RALSAVO_ShopManager.Instance.Param1Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID141") + " " + _colorTag;
                    // The percent format multiplies by 100, so 0.3 shows as "30%".
                    RALSAVO_ShopManager.Instance.Param1Label.Text += (companionPrefab as RALSAVO_Sonar).BoostCoeffs[lvl].ToString("#0.##%");
                    RALSAVO_ShopManager.Instance.Param2Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID142") + " " + _colorTag;
                    RALSAVO_ShopManager.Instance.Param2Label.Text += (companionPrefab as RALSAVO_Sonar).SonarDistanceByLevel[lvl].ToString();
                    break;
            }

            // The first UI camera projects the control's world position to screen pixels, with the
            // origin at the bottom-left, so a larger y means higher on screen.
            Camera HUD = UIManager.instance.uiCameras[0].camera;
            Vector3 screenPos = HUD.WorldToScreenPoint(_uiObject.transform.position);
            // On a 1024×768 screen, a control at screen (800, 200) is past x 512 and below y 384,
            // so it gets _rightDownOffset (-200, 150, 0). A point exactly on a midline counts as
            // left or down.
            if (screenPos.x > Screen.width * 0.5f)
            {
                if (screenPos.y > Screen.height * 0.5f) _currentOffset = _rightUpOffset;
                else _currentOffset = _rightDownOffset;
            }
            else
            {
                if (screenPos.y > Screen.height * 0.5f) _currentOffset = _leftUpOffset;
                else _currentOffset = _leftDownOffset;
            }


            // The offset is added in world space to the control's position, then the local z is
            // replaced by _zOrder.
            _panel.transform.position = _uiObject.transform.position + _currentOffset;
            Vector3 pos = _panel.transform.localPosition;
            pos.z = _zOrder;
            _panel.transform.localPosition = pos;
	    }
        else
        {
            // Nothing was shown, so the flag is cleared to match and Update has nothing to hide.
            _overlayDisplayed = false;
        }
	}

    /// Hide overlay content
    protected override void HideOverlay()
	{
	    // This overlay leaves with DismissForward, whereas the creation overlay uses DismissBack.
	    if (null != _panel)
	    {
	        _panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	    }
	}
}
