// Stands in for EZ GUI's pointer types: POINTER_INFO, the control interfaces, the delegates and drag-and-drop parameters.
using UnityEngine;

/// <summary>What a pointer did this frame and what it is over.</summary>
public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }
	public enum POINTER_TYPE { MOUSE, TOUCHPAD }

	public INPUT_EVENT evt;
	public POINTER_TYPE type;
	/// <summary>True while the button is held.</summary>
	public bool active;
	public Ray ray;
	public RaycastHit hitInfo;
	/// <summary>The control the pointer is over, or null.</summary>
	public IUIObject targetObj;
}

/// <summary>A control that takes pointer input.</summary>
public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	/// <summary>Set by a drop target to keep a dragged object where it was dropped.</summary>
	bool DropHandled { get; set; }
	void OnInput(ref POINTER_INFO ptr);
}

/// <summary>An object drawn through a camera.</summary>
public interface IUseCamera
{
	Camera RenderCamera { get; set; }
}

/// <summary>Called when a control's value changes or it is activated.</summary>
public delegate void EZValueChangedDelegate(IUIObject obj);

/// <summary>Called with each pointer event a control receives.</summary>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public enum EZDragDropEvent { Begin, Dropped }

/// <summary>Sent with the OnEZDragDrop message.</summary>
public struct EZDragDropParams
{
	public EZDragDropEvent evt;
	public IUIObject dragObj;
}
