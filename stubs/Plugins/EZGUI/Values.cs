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

/// <summary>
/// A slider holding a value from 0 to 1: pressing or dragging on it sets the value from the pointer's place along
/// its box collider's width (its local x axis), before its input delegates get the event.
/// </summary>
public class UISlider : UIValueControl
{
	protected override void ShowPointerState(POINTER_INFO ptr)
	{
		BoxCollider box = collider as BoxCollider;
		bool pressed = ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG;
		if (pressed && box != null) Value = transform.InverseTransformPoint(ptr.hitInfo.point).x / box.size.x + 0.5f;
	}
}

/// <summary>A bar showing a value from 0 to 1.</summary>
public class UIProgressBar : UIValueControl { }

/// <summary>A scrolling list of items placed in the scene.</summary>
public class UIScrollList : MonoBehaviour
{
	public GameObject[] sceneItems = new GameObject[0];
}
