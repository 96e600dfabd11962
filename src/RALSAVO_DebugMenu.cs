/*
 * Draws a debug menu with a level-intro toggle and buttons that load the "Viewer" or "Proto01"
 * level asynchronously. Only the Proto01 button hands the toggle's value to Game.LevelIntro before
 * loading.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Global/RALSAVO_DebugMenu")]
public class RALSAVO_DebugMenu : MonoBehaviour {

    bool _showDebugMenu;
    bool _levelIntro=true;

    // Use this for initialization
    void Start ()
    {
        _showDebugMenu = true;
    }
	
    void OnGUI()
    {

        if (!_showDebugMenu) return;

        GUILayout.BeginArea(new Rect(10, 10, 200, 80));
        GUI.Box(new Rect(0f,0f,200,80),"Level parameters");
        GUILayout.Space(40);
        GUILayout.BeginHorizontal();

        // The toggle only records a choice; it takes effect when the Proto01 button is pressed.
        _levelIntro = GUILayout.Toggle(_levelIntro,"Level Intro");

        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(Screen.width / 2f - 100, Screen.height / 2f - 100, 200, 120));
        GUI.Box(new Rect(0f, 0f, 200, 100), "Select Level");
        GUILayout.BeginVertical();

        GUILayout.Space(40);
       
        if (GUILayout.Button("Viewer", GUILayout.ExpandWidth(true)))
        {
            CYREVIO_Mgr.Game.LoadLevelAsync("Viewer", false);
        }

       
        GUILayout.Space(10);

        if (GUILayout.Button("Proto01", GUILayout.ExpandWidth(true)))
        {
            CYREVIO_Mgr.Game.LevelIntro = _levelIntro;
            CYREVIO_Mgr.Game.LoadLevelAsync("Proto01", false);
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
