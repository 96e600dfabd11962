// Stands in for EZ GUI's UIManager: the UI cameras, the input lock and the pointer, cast from the mouse through
// the UI cameras each frame and sent to the control it hits; a draggable control follows a drag and is dropped.
using System;
using UnityEngine;

/// <summary>A camera the UI manager casts the pointer through, with the layers it hits.</summary>
[Serializable]
public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask = -1;
}

/// <summary>The UI's manager: cameras, input lock and pointer dispatch.</summary>
public class UIManager : MonoBehaviour
{
	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
	/// <summary>While true, no control receives input.</summary>
	public bool blockInput;

	private int _lockCount;
	private PointerInfoDelegate _nonUIHit;
	private PointerInfoDelegate _ptrListeners;
	private POINTER_INFO _ptr;
	private IUIObject _over;
	private IUIObject _pressed;
	private Vector3 _lastPos;
	private AutoSpriteControlBase _dragged;
	private Vector3 _dragFrom;
	private Vector3 _grab;

	/// <summary>The scene's UI manager; one is made when there is none.</summary>
	public static UIManager instance
	{
		get
		{
			UIManager m = (UIManager)FindObjectOfType(typeof(UIManager));
			return m != null ? m : new GameObject("UIManager").AddComponent<UIManager>();
		}
	}

	public static bool Exists() { return FindObjectOfType(typeof(UIManager)) != null; }

	public int InputLockCount { get { return _lockCount; } set { _lockCount = value; } }

	public void LockInput()
	{
		_lockCount++;
		blockInput = true;
	}

	public void UnlockInput()
	{
		_lockCount = Math.Max(0, _lockCount - 1);
		blockInput = _lockCount > 0;
	}

	public void ReplaceCamera(int index, Camera cam) { uiCameras[index].camera = cam; }

	public void AddNonUIHitDelegate(PointerInfoDelegate del) { _nonUIHit += del; }
	public void RemoveNonUIHitDelegate(PointerInfoDelegate del) { _nonUIHit -= del; }
	public void AddMouseTouchPtrListener(PointerInfoDelegate del) { _ptrListeners += del; }
	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del) { _ptrListeners -= del; }

	/// <summary>True when the pointer is over the object; gives the pointer.</summary>
	public bool GetPointer(IUIObject obj, out POINTER_INFO ptr)
	{
		ptr = _ptr;
		return _over != null && ReferenceEquals(_over, obj);
	}

	private void Update()
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.active = Input.GetMouseButton(0);
		Vector3 pos = Input.mousePosition;
		bool moved = pos != _lastPos;
		_lastPos = pos;
		bool hit;
		// A dragged control is not cast against, so the pointer finds what lies under it.
		Collider draggedCollider = _dragged != null ? _dragged.collider : null;
		if (draggedCollider != null) draggedCollider.enabled = false;
		IUIObject target = Cast(ref ptr, pos, out hit);
		if (draggedCollider != null) draggedCollider.enabled = true;
		if (blockInput) target = null;

		if (_over != null && !ReferenceEquals(_over, target)) Send(_over, ptr, POINTER_INFO.INPUT_EVENT.MOVE_OFF);
		bool entered = target != null && !ReferenceEquals(_over, target);
		_over = target;

		if (Input.GetMouseButtonDown(0))
		{
			ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
			_pressed = target;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			bool same = target != null && ReferenceEquals(target, _pressed);
			ptr.evt = same ? POINTER_INFO.INPUT_EVENT.TAP : POINTER_INFO.INPUT_EVENT.RELEASE;
			if (_pressed != null && !same) Send(_pressed, ptr, POINTER_INFO.INPUT_EVENT.RELEASE_OFF);
			_pressed = null;
			if (_dragged != null) Drop(target);
		}
		else if (moved || entered)
		{
			ptr.evt = ptr.active ? POINTER_INFO.INPUT_EVENT.DRAG : POINTER_INFO.INPUT_EVENT.MOVE;
			if (ptr.active) Drag(ptr.ray);
		}
		ptr.targetObj = target;
		_ptr = ptr;

		if (target != null) Send(target, ptr, ptr.evt);
		else if (hit) Call(ref _nonUIHit, ptr);
		Call(ref _ptrListeners, ptr);
	}

	/// <summary>
	/// A drag that starts on a draggable control sends it OnEZDragDrop (Begin), then moves it with the pointer in
	/// its own plane.
	/// </summary>
	private void Drag(Ray ray_)
	{
		if (_dragged == null)
		{
			AutoSpriteControlBase control = _pressed as AutoSpriteControlBase;
			if (control == null || !control.isDraggable) return;
			_dragged = control;
			_dragFrom = control.transform.position;
			_grab = OnDragPlane(ray_);
			control.DropHandled = false;
			control.SendMessage("OnEZDragDrop", new EZDragDropParams { evt = EZDragDropEvent.Begin, dragObj = control });
		}
		_dragged.transform.position = _dragFrom + OnDragPlane(ray_) - _grab;
	}

	/// <summary>Where the ray meets the plane of the dragged control at its start.</summary>
	private Vector3 OnDragPlane(Ray ray_)
	{
		Vector3 normal = _dragged.transform.forward;
		return ray_.origin + ray_.direction * (Vector3.Dot(_dragFrom - ray_.origin, normal) / Vector3.Dot(ray_.direction, normal));
	}

	/// <summary>
	/// The control under the pointer gets OnEZDragDrop (Dropped) with the dragged control; a drop it did not handle
	/// puts the dragged control back where it began.
	/// </summary>
	private void Drop(IUIObject target_)
	{
		AutoSpriteControlBase dragged = _dragged;
		_dragged = null;
		if (target_ != null) target_.gameObject.SendMessage("OnEZDragDrop", new EZDragDropParams { evt = EZDragDropEvent.Dropped, dragObj = dragged });
		if (!dragged.DropHandled) dragged.transform.position = _dragFrom;
	}

	/// <summary>Casts through the cameras in order; the first hit decides (a control, or a non-UI hit).</summary>
	private IUIObject Cast(ref POINTER_INFO ptr, Vector3 pos, out bool hit)
	{
		hit = false;
		foreach (EZCameraSettings s in uiCameras)
		{
			if (s == null || s.camera == null || !s.camera.enabled || !s.camera.gameObject.active) continue;
			ptr.ray = s.camera.ScreenPointToRay(pos);
			RaycastHit h;
			if (!Physics.Raycast(ptr.ray, out h, Mathf.Infinity, s.mask)) continue;
			ptr.hitInfo = h;
			hit = true;
			return h.collider.GetComponent(typeof(IUIObject)) as IUIObject;
		}
		return null;
	}

	private static void Send(IUIObject obj, POINTER_INFO ptr, POINTER_INFO.INPUT_EVENT evt)
	{
		if (obj is UnityEngine.Object && (UnityEngine.Object)obj == null) return;
		ptr.evt = evt;
		ptr.targetObj = obj;
		obj.OnInput(ref ptr);
	}

	/// <summary>Calls each delegate, dropping those whose object was destroyed.</summary>
	private static void Call(ref PointerInfoDelegate list, POINTER_INFO ptr)
	{
		if (list == null) return;
		foreach (PointerInfoDelegate d in list.GetInvocationList())
		{
			if (d.Target is UnityEngine.Object && (UnityEngine.Object)d.Target == null) list -= d;
			else d(ptr);
		}
	}
}
