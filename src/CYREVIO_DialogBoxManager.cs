/*
 * Runs modal dialog boxes built from EZGUI panels, where each DialogBoxDef entry holds one panel
 * with its buttons and text fields. ShowDialogBox sets up OK or Yes/No buttons with translated
 * labels and callbacks, fills the text, plays a sound and brings the panel in. A coroutine then
 * clears _transitioningIn once that panel stops moving. HideDialogBox dismisses the panels and
 * sets _dismiss, and Update clears Started when the current panel's transition ends. For OK
 * dialogs, Update also lets Return or keypad Enter press OK once no transition is running.
 */
using System;
using System.Collections;
using UnityEngine;
						
[AddComponentMenu("Scripts/Global/CYREVIO_DialogBoxManager")]
public class CYREVIO_DialogBoxManager : MonoBehaviour
{
	// public:
	
	[Serializable]
	public class DialogBoxDef
	{
		public UIPanel	_parentPanel;
		public UIButton	_buttonOK;
		public UIButton	_buttonYes;
		public UIButton	_buttonNo;
		public SpriteText	_spriteText;
		public SpriteText	_alternateDesc;
		public SpriteText	_alternateTitle;
	}
	
	public enum	DBType
	{
		OK,
		YesNo
	}
	
	public enum	DBSize
	{
		Big,
		Small
	}
	
	public bool	Started
	{
		get;
		set;
	}

	
	// private:
	// -------------------------------------------------------------
	
	private void	Awake()
	{
		// Hides every panel at once, with no sound or coroutine; that call sets _dismiss, so the
		// next line clears it.
		HideDialogBox(true);
		_dismiss			= false;
		_currentPanel		= 0;
		_type				= DBType.OK;
		_transitioningIn	= false;
	}	
		
	private void	OnLevelWasLoaded(int level)
	{
		// After a level load, render cameras are bound again, panels are hidden and the flags are
		// reset, so Update sees no open dialog.
		SetEZGuiDependencies();
		HideDialogBox(true);
		Started				= false;
		_dismiss			= false;
		_transitioningIn	= false;
	}
	
	private void	Start()
	{
		Started = false;
		SetEZGuiDependencies();
	}
	
	public virtual void	ShowDialogBox(DBType type_, DBSize size_, string text_, EZValueChangedDelegate okFunc_, EZValueChangedDelegate nokFunc_)
	{
		// The DBSize value is the array index: Big uses entry 0 and Small entry 1, so Small needs
		// at least two entries.
		int	index = (int)size_;
		switch(type_)
		{
			case DBType.OK:
				{
					_dialogDefs[index]._buttonOK.Text = CYREVIO_LocalizationManager.Translate("MENU_ID044");
					_dialogDefs[index]._buttonYes.Hide(true);
					_dialogDefs[index]._buttonNo.Hide(true);
					_dialogDefs[index]._buttonOK.Hide(false);
					_dialogDefs[index]._buttonOK.SetValueChangedDelegate(okFunc_);
				}
				break;
			case DBType.YesNo:
				{
					_dialogDefs[index]._buttonYes.Text = CYREVIO_LocalizationManager.Translate("MENU_ID009");
					_dialogDefs[index]._buttonNo.Text = CYREVIO_LocalizationManager.Translate("MENU_ID010");
					_dialogDefs[index]._buttonOK.Hide(true);
					_dialogDefs[index]._buttonYes.Hide(false);
					_dialogDefs[index]._buttonNo.Hide(false);
					_dialogDefs[index]._buttonYes.SetValueChangedDelegate(okFunc_);
					_dialogDefs[index]._buttonNo.SetValueChangedDelegate(nokFunc_);
				}
				break;
		}
		
		// Alternate fields are cleared whenever they are assigned, so text from an earlier
		// ShowAlternateDialogBox does not stay on a plain dialog.
		if(_dialogDefs[index]._alternateDesc)
		{
			_dialogDefs[index]._alternateDesc.textId = string.Empty;
			_dialogDefs[index]._alternateDesc.Text = string.Empty;
		}
		if(_dialogDefs[index]._alternateTitle)
		{
			_dialogDefs[index]._alternateTitle.textId = string.Empty;
			_dialogDefs[index]._alternateTitle.Text = string.Empty;
		}
		
		Started = true;
		_dismiss = false;
		
		// An empty key leaves the main text blank instead of translating it.
		if(text_ != string.Empty)
		{
			_dialogDefs[index]._spriteText.Text = CYREVIO_LocalizationManager.Translate(text_);
		}
		else
		{
			_dialogDefs[index]._spriteText.Text = string.Empty;
		}
		
		CYREVIO_Mgr.Sound.Play(_popInClip, _dialogBoxComponents.audio);
		
		_dialogDefs[index]._parentPanel.BringIn();
		_currentPanel = index;
		_transitioningIn = true;
		
		_type = type_;
		
		StartCoroutine(WaitTransitioningCoroutine());
	}
	
	public void	ShowDialogBox(DBType type_, DBSize size_, string text_, EZValueChangedDelegate okFunc_)
	{
		ShowDialogBox(type_, size_, text_, okFunc_, null);
	}
		
	public void ShowAlternateDialogBox(DBType type_, DBSize size_, string textTitle_, string textDesc_, EZValueChangedDelegate okFunc_)
	{
		// The base call clears the alternate fields, so they are filled after it. Unlike
		// ShowDialogBox, nothing here checks that they exist, so both must be assigned for the
		// chosen size.
		ShowDialogBox(type_, size_, string.Empty, okFunc_, null);
		
		_dialogDefs[(int)size_]._alternateDesc.Text = CYREVIO_LocalizationManager.Translate(textDesc_);
		_dialogDefs[(int)size_]._alternateTitle.Text = CYREVIO_LocalizationManager.Translate(textTitle_);
	}

	public void	HideDialogBox()
	{
		HideDialogBox(false);
	}

	/// <summary>
	/// With immediatly_ false, every entry gets the pop-out sound, Dismiss and its own coroutine.
	/// _transitioningIn stays true until the panel at _currentPanel stops transitioning, which
	/// blocks Enter.
	/// </summary>
	private void	HideDialogBox(bool immediatly_)
	{
		_transitioningIn = false;

		for (int i = 0; i < _dialogDefs.Length; i++)
		{
			if(immediatly_)
			{
				_dialogDefs[i]._parentPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
			}
			else
			{
				_transitioningIn = true;
				CYREVIO_Mgr.Sound.Play(_popOutClip, _dialogBoxComponents.audio);
				
				_dialogDefs[i]._parentPanel.Dismiss();
				StartCoroutine(WaitTransitioningCoroutine());
			}
		}
		_dismiss = true;
	}
	
	public	IEnumerator	WaitTransitioningCoroutine()
	{
		// Waits one frame per loop and watches only the panel at _currentPanel.
		while(_dialogDefs[_currentPanel]._parentPanel.IsTransitioning)
		{
			yield return null;
		}
		
		_transitioningIn = false;
	}
	
	
	public void	Update()
	{
		if(Started)
		{
			// Enter counts only for OK dialogs once the panel has settled; returning skips the
			// dismiss check for this frame.
			if(!_transitioningIn && _type == DBType.OK)
			{
				if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
				{
					_dialogDefs[_currentPanel]._buttonOK.ActivateManually();
					return;
				}
			}
			
			// Started stays true through the dismiss animation and clears only when it has
			// finished.
			if(_dismiss && !_dialogDefs[_currentPanel]._parentPanel.IsTransitioning)
			{
				Started = false;
				_dismiss = false;
			}
		}
	}
	
	private void		SetEZGuiDependencies()
	{
		// The true argument includes inactive children.
		Component[]	list	= _dialogBoxComponents.GetComponentsInChildren(typeof(IUseCamera), true);
		if(list != null && list.Length > 0)
		{
			// The first UI camera is used if there is one; otherwise Camera.mainCamera is used.
			if(UIManager.Exists() && UIManager.instance.uiCameras.Length > 0)
			{
				foreach(IUseCamera cam in list)
				{
					cam.RenderCamera	= UIManager.instance.uiCameras[0].camera;
				}
			}
			else
			{
				foreach(IUseCamera cam in list)
				{
					cam.RenderCamera	= Camera.mainCamera;
				}
			}
		}
	}
	
	
	
	[SerializeField]	private	GameObject				_dialogBoxComponents;
	
	/// <summary>
	/// One entry per DBSize value, in enum order.
	/// </summary>
	[SerializeField]	private DialogBoxDef[]				_dialogDefs;
	[SerializeField]	private UIButton					_buttonOK;
	[SerializeField]	private UIButton					_buttonYes;
	[SerializeField]	private UIButton					_buttonNo;
	[SerializeField]	protected SpriteText				_spriteText;
	[SerializeField]	protected SpriteText				_alternateDesc;
	[SerializeField]	protected SpriteText				_alternateTitle;

	[SerializeField]	private AudioClip	_popInClip;
	[SerializeField]	private AudioClip	_popOutClip;
	

	/// <summary>
	/// Index of the last shown entry, read by Update and by the coroutine.
	/// </summary>
	private	int				_currentPanel;
	private	MonoBehaviour	_applicant;
	private	bool			_dismiss;
	/// <summary>
	/// Set during show and hide animations; while true, Enter does nothing.
	/// </summary>
	private	bool			_transitioningIn;
	private	DBType			_type;
}
