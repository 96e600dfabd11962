/*
 * Serves as the per-level settings component, exposed through a static Instance that is set in
 * Awake. The starting light and energy come from normal or hard-mode fields depending on the
 * profile's challenge-mode flag. It tracks one focused shadow, moving its target marker and
 * raising TargetToFocusChanged when the focus changes. On Start, the puzzle sprite gets a
 * sharpness material, but only on boss level 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



[AddComponentMenu("Scripts/Managers/RALSAVO_LevelData")]
public class RALSAVO_LevelData : MonoBehaviour
{
	//################################
	// EVENT TARGET TO FOCUS   //
	//################################
	public delegate void TargetToFocusEventHandler();
	/// <summary>
	/// Starts with an empty handler so the event can be raised without checking for subscribers.
	/// </summary>
	public event TargetToFocusEventHandler TargetToFocusChanged = delegate { return;};
	//

	[SerializeField]
	private int _energy;
	[SerializeField]
	private int _energyHardMode;
	[SerializeField]
	private int _resources = 100;
	[SerializeField]
	private int _resourcesHardMode = 100;
	[SerializeField]
	private int _startUniverse;
	[SerializeField]
	private int _startMusicId;
	[SerializeField]
	private int _puzzlePicture;
	[SerializeField]
	private bool[] _debugSpellEnabled = new bool[10] { true, true, true, true, true, true, true, true, true, true };
	[SerializeField]
	private UIPanel _puzzlePanel;
	[SerializeField]
	private List<int> _debugBonusPackEnabled;
	/// <summary>
	/// Both upgrade tables start as ten zeros and can be replaced through their properties.
	/// </summary>
	private int[] _upgradeLvl2 = new int[10];
	private int[] _upgradeLvl3 = new int[10];
	[SerializeField]
	private bool _playIntro;
	[SerializeField]
	private AudioSource _audioSourceToMute;

	private RALSAVO_BasicShadow _targetToFocus;

	private static RALSAVO_LevelData _instance = null;
	
	public static RALSAVO_LevelData Instance
	{
		get { return _instance; }
	}
	
	public int StartUniverse
	{
		get { return _startUniverse; }
		set { _startUniverse = value; }
	}
	
	public int InitialLight
	{
		get
		{
			if (CYREVIO_Mgr.Profile.ChallengeModeActivated)
				return _resourcesHardMode;
			else
				return _resources;
		}
	}
	
	public int InitialEnergy
	{
		get
		{
			if (CYREVIO_Mgr.Profile.ChallengeModeActivated)
				return _energyHardMode;
			else
				return _energy;
		}
	}
	
	public RALSAVO_BasicShadow TargetToFocus
	{
		get { return _targetToFocus; }
		// Always turns off the old target's marker. A null value leaves the stored target
		// unchanged and raises no event. For a new target, subscribers are notified before its
		// marker turns on.
		set
		{
			if(_targetToFocus)
				_targetToFocus.SetTargetMarker(false);
			if ( value)
			{
				_targetToFocus = value;
				TargetToFocusChanged(); 
				_targetToFocus.SetTargetMarker(true);
			}
		}
	}



	
	public int StartMusicId { get { return _startMusicId; } }
	public bool PlayIntro { get { return _playIntro; } }

	public int PuzzlePicture
	{
		get { return _puzzlePicture; }
	}

	public UIPanel PuzzlePanel
	{
		get { return _puzzlePanel; }
	}

	public List<int> DebugBonusPackEnabled
	{
		get{return _debugBonusPackEnabled;}
	}

	public bool[] DebugSpellEnabled
	{
		get { return _debugSpellEnabled; }
	}

	public int NbShadowsReachingMemory { get; set; }
	
	/// <summary>
	/// Counts kills that did not reach the memory: 12 killed with 3 reaching the memory gives 9.
	/// </summary>
	public int NbShadowsRightfullyKilled { get { return RALSAVO_LevelManager.Instance.NbKilledShadows - NbShadowsReachingMemory; } }

	public AudioSource AudioSourceToMute { get { return _audioSourceToMute; } }

	public int[] UpgradeLvl2 { get{return _upgradeLvl2;} set{_upgradeLvl2 = value;}}
	public int[] UpgradeLvl3 { get { return _upgradeLvl3; } set { _upgradeLvl3 = value; } }

	public int NbLaunchedSpells {get;set;}
	
	
	void Awake()
	{
		_instance = this;

	}
	
	/// <summary>
	/// Ends right after the material setup, so all the work happens on the first Start call.
	/// </summary>
	IEnumerator Start()
	{
		SetSharpnessMaterial();
		yield break;
	}
	
	#region Sharpness
	
	private void SetSharpnessMaterial()
	{
        int sharpnessToUnlock = CYREVIO_Mgr.Profile.UnlockedSharpnessPictures;

        if ( CYREVIO_Mgr.Profile.CurrentLevelType == LevelType.Boss && CYREVIO_Mgr.Profile.CurrentLevelNum == 3 
			 )
		{
			// The resource name pads the unlocked count to two digits, so 7 loads "Sharpness_07".
			// If no such material exists, the panel keeps its current one.
			Material sharpeningMat = Resources.Load("Sharpness_" + sharpnessToUnlock.ToString("00"), typeof(Material)) as Material;
			if (sharpeningMat != null)
			{
				_puzzlePanel.GetComponentInChildren<SimpleSprite> ().SetMaterial (sharpeningMat);
			}
		}
	}
	
	#endregion
	
	/// <summary>
	/// Returns true if any entry is set, and false for an all-false or empty array.
	/// </summary>
	public bool IsADebugSpellEnabled()
	{
		foreach( bool bo in _debugSpellEnabled )
		{
			if( bo )
			{
				return true;
			}
		}
		return false;
	}


	public void SaveLevelInfos ()
	{
	}

}
