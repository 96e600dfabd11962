/*
 * Fills and shows the companion-creation overlay for one companion type chosen in the Inspector.
 * The panel, labels and star sprites it uses belong to the RALSAVO_CompanionCreationBar singleton.
 * Start caches the bar's panel, so the bar's Awake, which sets the singleton and finds the labels,
 * must have run first. DisplayOverlay blanks the three parameter labels and writes name,
 * description, life and per-type stats from the prefab's first-level entries. It then shows the
 * star set that matches the level saved in the profile. HideOverlay only plays the dismiss
 * transition, so the labels keep their last text until the next display.
 */
using UnityEngine;

/// @class RALSAVO_CompagnonCreationOverlayTrigger
/// Description : class that manage compagnon creation overlay display and hide
[AddComponentMenu("Scripts/HUD/RALSAVO_CompagnonCreationOverlayTrigger")]
public class RALSAVO_CompagnonCreationOverlayTrigger : RALSAVO_UIOverlayTrigger
{
	/// <summary>
	/// Cast to int, this value is the single index into the prefab list, the name and description
	/// key tables and the profile's level table, so all four must follow the same order.
	/// </summary>
	[SerializeField]
    protected TypeOfCompanion _type;
	
    /// Panel handling this overlay
    protected UIPanel _panel;
    /// <summary>
    /// Placed between each translated caption and its value, so the value text follows this tag in
    /// the label.
    /// </summary>
    private string _colorTag = "[#FFD92EFF]";

    /// Use this for initialization
    public void Start ()
    {
        // Only the panel reference is cached here; labels and stars are read through the singleton
        // each time the overlay is shown. If the bar has no overlay panel, _panel stays null and
        // both DisplayOverlay and HideOverlay do nothing.
        _panel = RALSAVO_CompanionCreationBar.Instance.OverlayPanel;
    }

    /// Display overlay content
    protected override void DisplayOverlay()
	{
	    // Without a panel the whole method is skipped, leaving labels and stars as they were.
	    if (null != _panel)
	    {
			int id = (int)_type;
			// Stats come from the mode selector's prefab rather than a live companion, so the
			// overlay shows the prefab's configured values.
			RALSAVO_BasicCompanion companion = RALSAVO_ModeSelector.Instance.CompanionPrefabs[id];
	        _panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
            RALSAVO_CompanionCreationBar.Instance.CompanionNameLabel.Text     = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.COMPANION_NAME[id]);
            RALSAVO_CompanionCreationBar.Instance.CompanionDescLabel.Text     = CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.COMPANION_DESC[id]);
            // The life line is caption, a space, the tag, then MaxLifeTab[0]. Index 0 is used
            // whatever the saved level, unlike the stars below.
            RALSAVO_CompanionCreationBar.Instance.LifeLabel.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID134") + " " +_colorTag;
            RALSAVO_CompanionCreationBar.Instance.LifeLabel.Text += companion.MaxLifeTab[0].ToString();
            // All three parameter labels are blanked first because types fill different counts.
            // Collecteur, Shooter, Taupe and Sonar set two lines and Bouffe_Tout sets one, so
            // without this, text from a previously shown type would stay behind. A type not listed
            // in the switch leaves all three empty.
            RALSAVO_CompanionCreationBar.Instance.Param1Label.Text = ""; RALSAVO_CompanionCreationBar.Instance.Param2Label.Text = ""; RALSAVO_CompanionCreationBar.Instance.Param3Label.Text = "";

            // The switch reads the prefab's own Type, while the prefab itself was picked by _type.
            // Each case casts the prefab to the matching subclass to reach its stat fields.
            switch (companion.Type)
            {
                case TypeOfCompanion.Collecteur:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID135") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Collector).CollectRatesByLevel[0].ToString();
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Collector).CollectTickDelayByLevel[0] + " sec";
                    break;
                case TypeOfCompanion.Shooter:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Shooter).DirectLightDamageByLevel[0].ToString();
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Shooter).ShootTimeByLevel[0] + " sec";
                    break;
                case TypeOfCompanion.Projecteur:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID140") + " " + _colorTag;
                    // "0.##" keeps at most two decimals and drops trailing zeros, so a range of
                    // 2.50 shows as "2.5" and 3.0 as "3".
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Projector).RangeByLevel[0].ToString("0.##");
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Projector).DirectLightDamageByLevel[0].ToString();
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    // The interval for this type is a fixed text, not a prefab value.
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text += "1 sec";
                    break;
                case TypeOfCompanion.Frappeur:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID138") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Puncher).DirectPhysicalDamageByLevel[0].ToString();
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID139") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Puncher).SlowDownDurationByLevel[0] + " sec";
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text += (companion as RALSAVO_Puncher).TimeBetweenPunchByLevel[0] + " sec";
                    break;
                case TypeOfCompanion.Doc:
                    {
                        RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID150") + " " + _colorTag;
                        // DirectCare and BubbleRechargingTime are single values, so only the
                        // bubble count is read from a per-level array.
                        string bonus = (companion as RALSAVO_Doc).DirectCare.ToString();
                        RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += bonus;
                        RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID145") + " " + _colorTag;
                        RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Doc).NbBubbleByLevel[0].ToString();
                        RALSAVO_CompanionCreationBar.Instance.Param3Label.Text = CYREVIO_LocalizationManager.Translate("OVERLAY_ID146") + " " + _colorTag;
                        RALSAVO_CompanionCreationBar.Instance.Param3Label.Text += (companion as RALSAVO_Doc).BubbleRechargingTime + " sec";
                        break;
                    }
                case TypeOfCompanion.Arc_En_Ciel:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID151") + " " + _colorTag;
                    // Rebound damage and TimeBetweenAttacks are single values; only the rebound
                    // count is taken from a per-level array.
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Rainbow).DirectLightDamagesByRebound.ToString();
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID148") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Rainbow).NbReboundsByLevel[0].ToString();
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text += (companion as RALSAVO_Rainbow).TimeBetweenAttacks + " sec";
                    break;

                case TypeOfCompanion.Pulsor:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text   = CYREVIO_LocalizationManager.Translate("OVERLAY_ID137") + " " + _colorTag;
                    // Both Pulsor damages are single values appended by string concatenation; only
                    // DelayBeforeCharge is indexed.
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  += (companion as RALSAVO_Pulsor).DirectLightDamage;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text   = CYREVIO_LocalizationManager.Translate("OVERLAY_ID138") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  += (companion as RALSAVO_Pulsor).DirectPhysicalDamage;
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text   = CYREVIO_LocalizationManager.Translate("OVERLAY_ID136") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param3Label.Text  += (companion as RALSAVO_Pulsor).DelayBeforeCharge[0] + " sec";
                    break;

                case TypeOfCompanion.Bouffe_Tout:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID147") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Gobbler).ChewingTimeByLevel[0] + " sec";
                    break;
                case TypeOfCompanion.Taupe:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID143") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Mole).DiggingTimeByLevel[0] + " sec";
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID144") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Mole).NbSoulsToEject[0].ToString();
                    break;
                
                case TypeOfCompanion.Sonar:
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID141") + " " + _colorTag;
                    // The "%" format multiplies by 100 before formatting, so a coefficient of 0.25
                    // shows as "25%" and 1.125 as "112.5%".
                    RALSAVO_CompanionCreationBar.Instance.Param1Label.Text += (companion as RALSAVO_Sonar).BoostCoeffs[0].ToString("#0.##%");
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text  = CYREVIO_LocalizationManager.Translate("OVERLAY_ID142") + " " + _colorTag;
                    RALSAVO_CompanionCreationBar.Instance.Param2Label.Text += (companion as RALSAVO_Sonar).SonarDistanceByLevel[0].ToString();
                    break;
            }
            // The saved level for this companion only chooses which stars appear; the stats above
            // stay at index 0.
            int lvl = CYREVIO_Mgr.Profile.CompanionsLvl[id];
            // All six sprites are hidden first so that, after the branch below, only the set for
            // the current level is visible.
            RALSAVO_CompanionCreationBar.Instance.Level1StarFull.Hide(true);
            RALSAVO_CompanionCreationBar.Instance.Level21StarFull.Hide(true);
            RALSAVO_CompanionCreationBar.Instance.Level22StarEmpty.Hide(true);
            RALSAVO_CompanionCreationBar.Instance.Level31StarFull.Hide(true);
            RALSAVO_CompanionCreationBar.Instance.Level32StarEmpty.Hide(true);
            RALSAVO_CompanionCreationBar.Instance.Level33StarEmpty.Hide(true);
            // Level 2 shows one full and one empty star, and level 3 shows one full and two empty.
            // Every other value, including 0, 1 or anything above 3, falls to the else branch and
            // shows the single full star.
            if (2 == lvl)
            {
                RALSAVO_CompanionCreationBar.Instance.Level21StarFull.Hide(false);
                RALSAVO_CompanionCreationBar.Instance.Level22StarEmpty.Hide(false);
            }
            else if (3 == lvl)
            {
                RALSAVO_CompanionCreationBar.Instance.Level31StarFull.Hide(false);
                RALSAVO_CompanionCreationBar.Instance.Level32StarEmpty.Hide(false);
                RALSAVO_CompanionCreationBar.Instance.Level33StarEmpty.Hide(false);
            }
            else
            {
                RALSAVO_CompanionCreationBar.Instance.Level1StarFull.Hide(false);
            }
        }
	}

    /// Hide overlay content
    protected override void HideOverlay()
	{
	    // Hiding plays DismissBack and leaves label texts and star visibility untouched.
	    if (null != _panel)
	    {
	        _panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
	    }
	}
}
