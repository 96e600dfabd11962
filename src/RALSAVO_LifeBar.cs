/*
 * Floats a progress bar over an object to show its life as a fraction of a total. Awake spawns the
 * bar from a prefab, and Update keeps it at the reference transform plus an offset. Visibility
 * combines four things: an auto-hide countdown, a hide-at-zero rule, a forced hide and a tutorial
 * mode. HideAll applies the result to both the bar and its level button.
 */
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_LifeBar")]
public class RALSAVO_LifeBar : MonoBehaviour
{

	#region Editable parameters
	[SerializeField]
	private UIProgressBar _barPrefab;
	
	[SerializeField]
	private Transform _barRefTransform;
	
	[SerializeField]
	private Vector3 _barOffset;
	
	[SerializeField]
	private bool _autoHiding;

	[SerializeField]
	private float _timeBeforeAutoHiding = 2f;
	
	[SerializeField]
	private bool _hideOnlyWhenFull = true;
	
	[SerializeField]
	private bool _hideAtZero = true;
	
	[SerializeField]
	private bool _showLevelOnBar = true;
	
	[SerializeField]
	private bool _showTextPrefix;
	
	[SerializeField]
	private bool _renderInFrontOfFX;
	#endregion
	
	private UIProgressBar _lifeBar;
	private SpriteText _sprText;
	private UIStateToggleBtn _levelBtn;
	
	private float _totalLife;
	
	private float _autoHidingTimer;
	
	private bool _forceHide;
	
	private bool _tutoMode;
	
	public Transform BarRefTransform
	{
		get{return _barRefTransform;}
	}

	
	void Awake()
	{
		if(_barRefTransform == null)
		{
			_barRefTransform = transform;
		}
		
		SetProgressBar();
	}
	
	void SetProgressBar()
	{
		_lifeBar = (UIProgressBar)Instantiate(_barPrefab);
		_lifeBar.transform.position = _barRefTransform.position + _barOffset;
		if(_renderInFrontOfFX)
		{
			_lifeBar.renderer.material.renderQueue = 3500;
		}
		_lifeBar.transform.localScale = new Vector3(0.06f, 0.06f, 0.06f);
		_lifeBar.Value = 1f;
		
		if(_autoHiding)
		{
			HideAll(true);
		}
		
		_sprText = _lifeBar.GetComponentInChildren<SpriteText>();
		_levelBtn = _lifeBar.GetComponentInChildren<UIStateToggleBtn>();
		
		if(!_showLevelOnBar)
		{
			_levelBtn.gameObject.active = false;
		}
	}
	
	void SetTotalLife(float totalLife_)
	{
		_totalLife = totalLife_;
	}
	
	void Update()
	{
		Vector3 pos = _barRefTransform.position + _barOffset;
		_lifeBar.transform.position = pos;
		
		if(_autoHiding)
		{
			if(!_lifeBar.IsHidden())
			{
				// The countdown runs only while the bar is visible. With _hideOnlyWhenFull it also
				// runs only while the bar is exactly full. UpdateLife refills it.
				if(!_hideOnlyWhenFull || (_hideOnlyWhenFull && _lifeBar.Value == 1f))
				{
					_autoHidingTimer -= Time.deltaTime;
					if(_autoHidingTimer <= 0)
					{
						HideAll(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The value is life over the total, clamped to 0..1: 30 of 120 gives 0.25, and 150 of 120
	/// gives 1. Each update restarts the auto-hide countdown, and an empty bar is hidden unless
	/// tutorial mode is on.
	/// </summary>
	void UpdateLife(float life_)
	{
		_lifeBar.Value  = Mathf.Clamp01(life_ / _totalLife);
		
		if(_hideAtZero && _lifeBar.Value == 0f && !_tutoMode)
		{
			HideAll(true);
		}
		else
		{
			HideAll(_forceHide);
		}
		_autoHidingTimer = _timeBeforeAutoHiding;
	}
	
	public void OnDestroy()
	{
		if(_lifeBar)
			Destroy((_lifeBar).gameObject);
	}
	
	void SetPrefixText(string text_)
	{
		if(_showTextPrefix)
		{
			_sprText.Text = text_;
		}
	}
	
	void SetLevel(string state_)
	{
		if(_levelBtn == null)
			return;
		
		_levelBtn.SetToggleState(state_);
	}
	
	void SetOffsetCoeff(float scaleCoeff_)
	{
		_barOffset *= scaleCoeff_;
	}
	
	void ForceHide(bool force_)
	{
		if(_lifeBar)
		{
			_forceHide = force_;
			// Forcing hides the bar at once. Lifting the force shows it again only if two things
			// are both false: an empty bar under _hideAtZero, and an expired auto-hide timer.
			HideAll((!_forceHide && ((_hideAtZero && _lifeBar.Value == 0f) || (_autoHiding && _autoHidingTimer <= 0)))? true : _forceHide);
		}
	}
	
	public void Show()
	{
		if(_lifeBar)
		{
			// Tutorial mode keeps a zero-life bar visible in UpdateLife until Hide clears the
			// mode.
			_tutoMode = true;
			_forceHide = false;
			HideAll(false);
		}
	}
	
	public void Hide()
	{
		if(_lifeBar)
		{
			_tutoMode = false;
			ForceHide(true);
		}
	}
	
	void HideAll(bool hide_)
	{
		if(_lifeBar)
			_lifeBar.Hide(hide_);
		
		if(_levelBtn)
			_levelBtn.Hide(hide_);
	}
}
