/*
 * Spawns a separate text panel from a prefab and keeps it at this object's position plus an
 * offset, turned toward the camera's horizontal heading. The counter path writes "+ value" into
 * the SpriteText, brings the panel in and dismisses it after _delayBeforeFading seconds. The
 * spawned panel is not parented here, so OnDestroy destroys it explicitly.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// RALSAVO bonus inc label.
/// Modified SimpleBillBoard to handle counter drift
/// </summary>

[AddComponentMenu("Scripts/HUD/RALSAVO_BonusIncLabel")]
public class RALSAVO_BonusIncLabel : MonoBehaviour
{
	[SerializeField]
	private UIPanel _panelTextPrefab;
	[SerializeField]
	private Vector3	_panelOffset;
	[SerializeField]
	private float	_delayBeforeFading		= 2f;
	
	private SpriteText 	_sprText;
	private UIPanel		_panel;
	private Camera		_mainCamera;
	
	void Awake()
	{
		_mainCamera = Camera.main;
	}
	
	void Start()
	{
		_panel = (UIPanel)Instantiate(_panelTextPrefab);
		_sprText = _panel.GetComponent<SpriteText>();
		_sprText.enabled = false;	
		_sprText.RenderCamera = _mainCamera;
		// 3500 is above Unity's Transparent queue (3000), so the text draws after ordinary
		// transparent geometry.
		_sprText.renderer.material.renderQueue = 3500;	
	}
	
	void Update()
	{
		_panel.transform.position = transform.position + _panelOffset;
		
		Vector3 lookAt = _mainCamera.transform.rotation * Vector3.forward;
		// Zeroing y flattens the direction, so the label turns only around the vertical axis and
		// stays upright when the camera pitches.
		lookAt.y = 0f;
		_panel.transform.LookAt(_panel.transform.position + lookAt,
		                        Vector3.up);
	}

	private void ShowCounter(float value_)
	{
		_sprText.Text = "+ " + value_.ToString();
		_sprText.enabled = true;
		StartCoroutine(CounterAnimationCoroutine());
	}
	
	private IEnumerator CounterAnimationCoroutine()
	{
		_panel.BringIn();
		
		yield return new WaitForSeconds(_delayBeforeFading);
		
		_panel.Dismiss();
	}
	
	public void OnDestroy()
	{
		if (_panel)
		{
			Destroy(_panel.gameObject);
		}
	}
}
