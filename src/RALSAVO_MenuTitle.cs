/*
 * Waits on the title screen for any key press, then brings in the panel named by the child
 * UIBtnChangePanel through the serialized panel manager.
 */
using UnityEngine;

/**
 * Classe gérant l'écran d'attente du menu principal.
 */
[AddComponentMenu("Scripts/Menus/RALSAVO_MenuTitle")]
public class RALSAVO_MenuTitle : MonoBehaviour
{
    [SerializeField]
    private UIPanelManager _panelManager;

    private UIBtnChangePanel _pressButton;

    private void Start()
    {
        _pressButton = GetComponentInChildren<UIBtnChangePanel>();
    }
    
    //-----------------------------------------------------

    void Update()
    {
        if (Input.anyKeyDown)
        {
            _panelManager.BringIn(_pressButton.panel);
        }
    }
}
