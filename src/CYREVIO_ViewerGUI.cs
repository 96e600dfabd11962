/*
 * Draws the viewer's immediate-mode overlay: two edge buttons step through models, and an options
 * box holds three toggles. Each control sends a Unity message to the components on the same
 * GameObject. Another component sets the caption text through CurrentText, and the caption is
 * drawn beside the box.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Viewer/CYREVIO_ViewerGUI")]
public class CYREVIO_ViewerGUI : MonoBehaviour
{
	#region Members
	public Texture2D leftIcon;
	public Texture2D rightIcon;
	
	bool _toggleEffects = false;
	bool _toggleAnimation = false;
	bool _toggleLights = true;
    string _currentText = string.Empty;
    #endregion
    #region Properties
    public string CurrentText
    {
        // Write-only. The caption is read back only when OnGUI draws the label.
        set { _currentText = value; }
    }

    #endregion
    #region Unity
    void OnGUI()
	{
		// The 40-pixel-tall button starts 25 pixels above the screen's middle. On a 600-pixel
		// screen it spans y = 275 to 315.
		if(GUI.Button(new Rect(0, Screen.height / 2 - 25, 50, 40), leftIcon))
			SendMessage("PreviousModel");
		
		if(GUI.Button(new Rect(Screen.width - 50, Screen.height / 2 - 25, 50, 40), rightIcon))
			SendMessage("NextModel");
		
		GUI.Box(new Rect(10, 10, 100, 120), "Options");
		
		// OnGUI runs several times per frame, so the old value is kept and a message goes out only
		// when the toggle actually changes.
		bool temp = _toggleLights;
		_toggleLights = GUI.Toggle(new Rect(20, 40, 80, 20), _toggleLights, "Lights");
		if(_toggleLights != temp)
			SendMessage("ToggleLights", _toggleLights, SendMessageOptions.DontRequireReceiver);

		temp = _toggleEffects;
		_toggleEffects = GUI.Toggle(new Rect(20, 70, 80, 20), _toggleEffects, "Effects");
		if(_toggleEffects != temp)
			SendMessage("ToggleEffects", _toggleEffects, SendMessageOptions.DontRequireReceiver);
		
		temp = _toggleAnimation;
		_toggleAnimation = GUI.Toggle(new Rect(20, 100, 80, 20), _toggleAnimation, "Animation");
		if(_toggleAnimation != temp)
			SendMessage("ToggleAnimation", _toggleAnimation, SendMessageOptions.DontRequireReceiver);
		
		GUI.Label(new Rect(120, 10, 250, 50), _currentText);
	}
    #endregion
}
