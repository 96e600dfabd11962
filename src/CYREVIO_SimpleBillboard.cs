/*
 * Keeps a UIPanel turned to match the main camera and, once a target is set through
 * SetRefTransform, moves it with that target plus an offset that is either world-space or relative
 * to the target's rotation. Start shifts the panel by the serialized offset, shows it, disables
 * its SimpleSprite and assigns the main camera to it. Update then repositions and rotates the
 * panel every frame. Remove dismisses the panel and destroys its GameObject one second later.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// CYREVIO simple billboard.
/// </summary>

[RequireComponent(typeof(UIPanel))]
[AddComponentMenu("Scripts/HUD/CYREVIO_SimpleBillboard")]
public class CYREVIO_SimpleBillboard : MonoBehaviour
{
	[SerializeField]
	private	Vector3			_panelOffset;

	private SimpleSprite 	_sprite;
	private UIPanel			_panel;
	private Transform		_followTransform;
	private Vector3			_followOffset;
	private bool			_offsetIsGlobal;
	
	void Start()
	{
		_panel = GetComponent<UIPanel>();
		_panel.transform.localPosition += _panelOffset;
		
		_panel.BringIn();
		
		_sprite = _panel.GetComponent<SimpleSprite>();
		_sprite.enabled = false;
		_sprite.RenderCamera = Camera.main;
	}
	
	void Update()
	{
		if (_followTransform)
		{
			if (_offsetIsGlobal)
			{
				transform.position = _followTransform.position + _followOffset;
			}
			else
			{
				// TransformDirection applies the target's rotation but not its scale, so a local
				// offset of (0, 2, 0) stays two units "above" the target even when the target
				// tilts.
				transform.position = _followTransform.position + _followTransform.TransformDirection(_followOffset);
			}
		}
		
		// The panel takes the camera's own forward and up axes instead of looking at the camera's
		// position, so every billboard stays parallel to the view plane.
		_panel.transform.LookAt(_panel.transform.position + Camera.main.transform.rotation * Vector3.forward, 
		                        Camera.main.transform.rotation * Vector3.up);
	}
	
	public void SetRefTransform(Transform trans_, Vector3 offset_, bool offsetIsGlobal_)
	{
		_followTransform = trans_;
		_followOffset = offset_;
		_offsetIsGlobal = offsetIsGlobal_;
	}

	public void Hide()
	{
		_panel.Dismiss();
	}
	
	public void Show()
	{
		_panel.BringIn();
	}
	
	public void Remove()
	{
		_panel.Dismiss();
		StartCoroutine(HideCoroutine());
	}
	
	private IEnumerator HideCoroutine()
	{
		yield return new WaitForSeconds(1f);
		OnDestroy();
	}
	
	public void OnDestroy()
	{
		if (_panel)
		{
			Destroy(_panel.gameObject);
		}
	}
}
