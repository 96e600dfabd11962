/*
 * Cycles through a list of model prefabs, keeping one spawned instance at the origin, and reacts
 * to the viewer GUI's messages. Each model change destroys the current instance, spawns the next
 * one and pushes its description to the GUI. The change also reapplies the animation state. The
 * lights and the two camera effects are switched on or off as a group.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Viewer/CYREVIO_ViewerScript")]
public class ModelParams
{
	public GameObject _prefab;
	public string _description;
}

public class CYREVIO_ViewerScript : MonoBehaviour
{
	/// <summary>
	/// Start reads index 0, so this array must hold at least one entry.
	/// </summary>
	public ModelParams[] _models;
	
	public Light[] _lights;
	
	CYREVIO_ViewerGUI _gui;
	GlowEffect _glow;
	SSAOEffect _ssaoe;
	
	/// <summary>
	/// Index into _models of the instance in _currentGAO.
	/// </summary>
	int _modelId = 0;
	bool _isAnimating = false;
	
	GameObject _currentGAO;
	
	/// <summary>
	/// Needs a CYREVIO_ViewerGUI on this object, and GlowEffect and SSAOEffect on the main camera.
	/// </summary>
	void Start()
	{
		_gui = GetComponent<CYREVIO_ViewerGUI>();
		_glow = Camera.main.GetComponent<GlowEffect>();
		_ssaoe = Camera.main.GetComponent<SSAOEffect>();
        
		_currentGAO = (GameObject) Instantiate(_models[0]._prefab, Vector3.zero, Quaternion.identity);
		_gui.CurrentText = _models[0]._description;
        
        // Spawned models start with their animation stopped, which matches the GUI's animation
        // toggle starting off.
        ToggleAnimation(false);
	}
	
	public void NextModel()
	{
		Debug.Log("Next Model");
		
		// Wraps at the end. With 3 models, index 2 goes back to 0.
		if(_modelId < _models.Length - 1)
			++_modelId;
		else
			_modelId = 0;
		
		Destroy(_currentGAO);
		_currentGAO = (GameObject) Instantiate(_models[_modelId]._prefab, Vector3.zero, Quaternion.identity);
			
		// A new instance is stopped only when animation is off; when it is on, the new model is
		// left as spawned.
		if(!_isAnimating)
			ToggleAnimation(false);
		
		_gui.CurrentText = _models[_modelId]._description;
	}
	
	public void PreviousModel()
	{
		Debug.Log("Previous Model");
		
		// Wraps at the start. Index 0 goes to the last model, Length - 1.
		if(_modelId > 0)
			--_modelId;
		else
			_modelId = _models.Length - 1;
		
		Destroy(_currentGAO);
		_currentGAO = (GameObject) Instantiate(_models[_modelId]._prefab, Vector3.zero, Quaternion.identity);
			
		if(!_isAnimating)
			ToggleAnimation(false);
		
		_gui.CurrentText = _models[_modelId]._description;
	}
	
	public void ToggleLights(bool toggle_)
	{
		if(toggle_)
			Debug.Log("Active lights");
		else
			Debug.Log("Desactive lights");
		
		for(int i = 0; i < _lights.Length; ++i)
			_lights[i].enabled = toggle_;
	}
	
	public void ToggleEffects(bool toggle_)
	{
		_glow.enabled = toggle_;
		_ssaoe.enabled = toggle_;
	}
	
	public void ToggleAnimation(bool toggle_)
	{
		// Checks the root's Animation first, then the first one found among its children.
		Animation anim = _currentGAO.animation;
		
		if(!anim)
			anim = _currentGAO.GetComponentInChildren<Animation>();

        // If there is no Animation, _isAnimating keeps its previous value.
        if(!anim)
            return;

		if(toggle_)
		{
			anim.Play();
			_isAnimating = true;
		}
		else
		{
			anim.Stop();
			_isAnimating = false;
		}
	}
}
