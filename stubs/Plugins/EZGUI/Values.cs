// Stands in for EZ GUI's value controls: UISlider and UIProgressBar (a value from 0 to 1), and UIScrollList.
using UnityEngine;

/// <summary>A control holding a value from 0 to 1; a change calls the value-changed delegate.</summary>
public abstract class UIValueControl : AutoSpriteControlBase
{
	[SerializeField] private float _value;

	public float Value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == _value) return;
			_value = v;
			if (changeDelegate != null) changeDelegate(this);
		}
	}
}

/// <summary>A slider holding a value from 0 to 1.</summary>
public class UISlider : UIValueControl { }

/// <summary>A bar showing a value from 0 to 1.</summary>
public class UIProgressBar : UIValueControl { }

/// <summary>A scrolling list of items placed in the scene.</summary>
public class UIScrollList : MonoBehaviour
{
	public GameObject[] sceneItems = new GameObject[0];
}
