/*
 * Builds the nightmare selection screen from the profile's nightmare list. For each entry it
 * enables or disables the matching button, writes its wave count next to a translated label, shows
 * one medal layer chosen from per-index gold, silver and bronze wave thresholds, and registers
 * CheckPopup as that button's input delegate. While the pointer moves over a button, CheckPopup
 * fills a tip panel once, with either the threshold table or a locked message. When the pointer
 * moves off, it dismisses the panel. Start also aims the back button at one of two main-menu
 * panels, depending on whether the first tutorial has been played.
 */
using UnityEngine;

/**
 * Menu des cauchemars, représentation graphique des cauchemars débloqués ou non, 
 * qu'on peut commencer par la suite.
 */
public class RALSAVO_MenuNightmare : MonoBehaviour
{
    #region Fields

#region Serializable fields

    /// <summary>
    /// Indexed in parallel with the profile's Nightmares array, so it needs at least as many
    /// entries as there are nightmares; CheckPopup looks only at the first three.
    /// </summary>
    [SerializeField]
    private RALSAVO_NightmareComponents[] nightmareGUI;

    /// <summary>
    /// Per-nightmare wave thresholds, indexed by the same i as Nightmares, so each of these three
    /// arrays must cover every nightmare index.
    /// </summary>
    [SerializeField]
    private int[] _goldWaves = new int[3];

    [SerializeField]
    private int[] _silverWaves = new int[3];

    [SerializeField]
    private int[] _bronzeWaves = new int[3];

    /// <summary>
    /// Tip panel that follows the pointer; its two SpriteTexts below are filled so that only one of
    /// them is non-empty at a time.
    /// </summary>
    [SerializeField]
    private UIPanel _unlockTip;

    [SerializeField]
    private UIBtnChangePanel _backButton;

    [SerializeField]
    private SpriteText _unlockTipSpriteText;

    [SerializeField]
    private SpriteText _medalTipSpriteText;

#endregion Serializable fields

    private UIPanelManager _panelManager;

    /// <summary>
    /// True while the tip is shown, so the text is built and BringIn is called only on the first
    /// MOVE of a hover, not on every pointer move.
    /// </summary>
    private bool _showUnlockTip;
    /// <summary>
    /// Cached by InterpretData and read again by CheckPopup to know whether the hovered nightmare
    /// is unlocked.
    /// </summary>
    private RALSAVO_NightmareParams[] _nightmares;

#endregion Fields

    //-----------------------------------------------------

    private void Start()
    {
        InterpretData();
        if (CYREVIO_Mgr.Profile.FirstTutoPlayed)
            _backButton.panel = "MainMenu";
        else
            _backButton.panel = "MainMenu_New";
    }

    //-----------------------------------------------------

    /**
     * Permet d'interpréter chaque bouton par rapport à l'état effectif de déblocage,
     * et pouvoir ouvrir la pop up si cauchemar débloqué.
     */
    private void InterpretData()
    {
        _nightmares = CYREVIO_Mgr.Profile.Nightmares;

        int medalLevel;

        for (int i = 0; i < _nightmares.Length; i++)
        {
            medalLevel = 0;

            // A locked nightmare's button is disabled but still gets the delegate below, so
            // hovering it can still show the locked message.
            nightmareGUI[i]._button.controlIsEnabled = _nightmares[i].Enabled;

            if (_nightmares[i].Enabled)
            {
                string temp = _nightmares[i].NbWaves.ToString() + "   " + CYREVIO_LocalizationManager.Translate("MENU_ID017");
                nightmareGUI[i]._infos.Text = temp;
            }
            else
                nightmareGUI[i]._infos.Text = string.Empty;

            // Adds the delegate on each call; InterpretData runs only from Start, so each button
            // receives it once.
            nightmareGUI[i]._button.AddInputDelegate(CheckPopup);

            // Hides every medal layer first, so at most one layer is visible after this loop.
            for (int j = 0; j < nightmareGUI[i]._medal.layers.Length; j++)
                nightmareGUI[i]._medal.layers[j].Hide(true);

            // Gold is tested first, so the highest reached tier wins. For example, with gold 20,
            // silver 10, bronze 5 and NbWaves 12, silver gives medalLevel 2; below 5, medalLevel
            // stays 0 and no medal shows.
            if (_nightmares[i].NbWaves >= _goldWaves[i])
            {
                medalLevel = 3;
            }
            else if (_nightmares[i].NbWaves >= _silverWaves[i])
            {
                medalLevel = 2;
            }
            else if (_nightmares[i].NbWaves >= _bronzeWaves[i])
            {
                medalLevel = 1;
            }

            // Layers are ordered bronze, silver, gold, so medalLevel 1..3 maps to layer index
            // 0..2.
            if (medalLevel > 0)
                nightmareGUI[i]._medal.layers[medalLevel - 1].Hide(false);
        }
    }

    //-----------------------------------------------------

    /**
     * Permet d'afficher un popup différent en fonction d'un bouton verrouillé ou non.
     * Si le cauchemar est débloqué, on affiche les paliers de médaille, sinon
     * un message de verrouillage.
     */
    private void CheckPopup(ref POINTER_INFO ptr)
    {
        // Only MOVE and MOVE_OFF are handled; every other pointer event leaves the tip as it is.
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.MOVE:
                // Repositions the tip at the pointer's hit point on every move, shifted one unit
                // along -z.
                _unlockTip.transform.position = ptr.hitInfo.point + new Vector3(0f, 0f, -1f);

                if (!_showUnlockTip)
                {
                    // Stays -1 when the target is none of the first three buttons; the texts then
                    // keep their previous content, but the panel is still brought in.
                    int index = -1;

                    if (ptr.targetObj.Equals(nightmareGUI[0]._button))
                        index = 0;
                    else if (ptr.targetObj.Equals(nightmareGUI[1]._button))
                        index = 1;
                    else if (ptr.targetObj.Equals(nightmareGUI[2]._button))
                        index = 2;

                    if (index >= 0)
                    {
                        if (_nightmares[index].Enabled)
                        {
                            string waves = CYREVIO_LocalizationManager.Translate("MENU_ID060");

                            // One line per tier, each holding the translated tier name, its wave
                            // threshold and the translated waves word, separated by tabs.
                            string temp = CYREVIO_LocalizationManager.Translate("MENU_ID071") + "\t: " + _goldWaves[index] + "\t" + waves + "\n";
                            temp += CYREVIO_LocalizationManager.Translate("MENU_ID072") + "\t: " + _silverWaves[index] + "\t" + waves + "\n";
                            temp += CYREVIO_LocalizationManager.Translate("MENU_ID073") + "\t: " + _bronzeWaves[index] + "\t" + waves + "\n";

                            _medalTipSpriteText.Text = temp;
                            _unlockTipSpriteText.Text = string.Empty;
                        }
                        else
                        {
                            _medalTipSpriteText.Text = string.Empty;
                            _unlockTipSpriteText.Text = CYREVIO_LocalizationManager.Translate("MENU_ID018");
                        }
                    }

                    _unlockTip.BringIn();
                }
                _showUnlockTip = true;
                break;

            case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                if (_showUnlockTip)
                {
                    Debug.Log("##### MOVE OFF #####");
                    // Finishes any running bring-in transition at once, then dismisses, so leaving
                    // mid-animation still hides the panel.
                    _unlockTip.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).End();
                    _unlockTip.Dismiss();
                }
                _showUnlockTip = false;
                break;
        }
    }
}
