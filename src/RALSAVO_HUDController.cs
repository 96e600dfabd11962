/*
 * Keeps the HUD counters in step with the level manager and shows a short-lived bonus counter.
 * Each frame, Update copies the light resource and energy values into their text labels. Awake
 * registers the single instance. Start must run before ShowIncrementCounter: it fetches the
 * panel's text and hooks the end of the panel's bring-in transition, so every shown counter is
 * dismissed again once that transition finishes.
 */
using UnityEngine;
using LumenWorks.Framework.IO.Csv;
using C5;

[AddComponentMenu("Scripts/HUD/RALSAVO_HUDController")]
public class RALSAVO_HUDController : MonoBehaviour
{
	#region Editable parameters
	[SerializeField]
	private SpriteText _resourceText;
	
	[SerializeField]
	private SpriteText _energyText;
	
	[SerializeField]
	private UIPanel _bonusResourcePanel;
	
	[SerializeField]
	private GameObject _targetMarkerPrefab;
	#endregion

	private SpriteText _bonusResourceText;
	
	private static RALSAVO_HUDController _instance = null;
	public static RALSAVO_HUDController Instance
	{
		get {return _instance;}
	}
	
	/// <summary>
	/// Reads and writes straight through to the level manager, so the HUD keeps no copy of its own.
	/// </summary>
	public int LightResources
	{
		get {return RALSAVO_LevelManager.Instance.LightResources;}
		set{RALSAVO_LevelManager.Instance.LightResources = value;}
	}
	
	public GameObject TargetMarkerPrefab
	{
		get{return _targetMarkerPrefab;}
	}
	

	void Awake()
   	{
		_instance = this; 
   	}
	
	void Start () 
	{
		_bonusResourceText = _bonusResourcePanel.GetComponent<SpriteText>();
		_bonusResourceText.enabled = false;
		
		EZTransition trans = _bonusResourcePanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
		trans.AddTransitionEndDelegate(new EZTransition.OnTransitionEndDelegate(DismissCounter));
	}
	
	void Update () 
	{
		DataUpdate();
	}
	
	void DataUpdate()
	{
		_resourceText.Text = RALSAVO_LevelManager.Instance.LightResources.ToString();
		_energyText.Text = RALSAVO_LevelManager.Instance.Energy.ToString();
	}
	
	public void ShowIncrementCounter(float value_)
	{
		// A value of 12.5 shows as "+ 12.5".
		_bonusResourceText.Text = "+ " + value_.ToString();
		
		_bonusResourceText.enabled = true;
		_bonusResourcePanel.BringIn();
	}
	
	void DismissCounter(EZTransition trans)
	{
		_bonusResourcePanel.Dismiss();
	}
}
