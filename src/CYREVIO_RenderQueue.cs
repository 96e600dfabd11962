using UnityEngine;

/// <summary>
/// Script that enables you to change the renderQueue of a gameObject's material
/// </summary>
[AddComponentMenu("Scripts/Tools/CYREVIO_RenderQueue")]
public class CYREVIO_RenderQueue : MonoBehaviour
{ 
    /// <summary>
    /// The value to affect to the gameObject's material renderQueue
    /// </summary>
    public int _renderQueueValue = 100;
	
    // Sets the renderQueue on awake
    void Awake()
    { 
        // Edits the shared material, so every renderer using it gets this queue, not only this
        // object.
        renderer.sharedMaterial.renderQueue = _renderQueueValue;
    }
}
