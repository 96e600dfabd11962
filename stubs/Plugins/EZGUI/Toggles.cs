// Stands in for EZ GUI's radio and toggle buttons: UIRadioBtn with RadioBtnGroup, UIPanelTab and UIStateToggleBtn.
using System;
using UnityEngine;

/// <summary>A button that is true or false; setting one true sets the others of its group false.</summary>
public class UIRadioBtn : AutoSpriteControlBase
{
	/// <summary>The layer states: True, False and Disabled follow the value; Over and Active the pointer.</summary>
	public enum CONTROL_STATE { True, False, Disabled, Over, Active }

	public int radioGroup;
	public bool disableHoverEffect;

	[SerializeField] private bool _value;

	protected CONTROL_STATE layerState;

	public bool Value
	{
		get { return _value; }
		set
		{
			if (_value == value) return;
			_value = value;
			if (value)
			{
				foreach (UIRadioBtn other in FindObjectsOfType(typeof(UIRadioBtn)))
				{
					if (other != this && other.radioGroup == radioGroup) other.Value = false;
				}
			}
			SetLayerState(state);
			if (changeDelegate != null) changeDelegate(this);
		}
	}

	/// <summary>The state the value and the enabled flag give.</summary>
	protected CONTROL_STATE state
	{
		get { return !m_controlIsEnabled ? CONTROL_STATE.Disabled : (_value ? CONTROL_STATE.True : CONTROL_STATE.False); }
	}

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			SetLayerState(state);
		}
	}

	public override void Start() { SetLayerState(state); }

	protected override void ShowPointerState(POINTER_INFO ptr)
	{
		int s = HoverLayerState(ptr.evt, disableHoverEffect, (int)CONTROL_STATE.Over, (int)CONTROL_STATE.Active, (int)state);
		if (s >= 0) SetLayerState((CONTROL_STATE)s);
	}

	/// <summary>Activation selects the button, then invokes its method.</summary>
	protected override void Activate()
	{
		Value = true;
		InvokeMethod();
	}

	protected void SetLayerState(CONTROL_STATE s)
	{
		layerState = s;
		ShowLayers((int)s);
	}
}

/// <summary>The radio groups, by number.</summary>
public static class RadioBtnGroup
{
	/// <summary>The button of the group that is true, or null.</summary>
	public static UIRadioBtn GetSelected(int group)
	{
		foreach (UIRadioBtn btn in UnityEngine.Object.FindObjectsOfType(typeof(UIRadioBtn)))
		{
			if (btn.radioGroup == group && btn.Value) return btn;
		}
		return null;
	}
}

/// <summary>A tab: a radio button standing for a panel.</summary>
public class UIPanelTab : UIRadioBtn
{
}

/// <summary>
/// A button with named states (the last one is the disabled state); activation moves to the next state.
/// Layer states: one per state, then Over and Active.
/// </summary>
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = { "State 1", "State 2", "Disabled" };
	public bool disableHoverEffect;

	protected int curStateIndex;
	protected int layerState;

	private int _shown;

	/// <summary>The name of the current state.</summary>
	public string StateName { get { return states[curStateIndex]; } }

	protected int overLayerState { get { return states.Length; } }
	protected int activeLayerState { get { return states.Length + 1; } }

	/// <summary>What each state shows, by state; curAnim is the one showing.</summary>
	protected string[] animations { get { return states; } }
	protected string curAnim { get { return states[_shown]; } }

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			if (value) SetToggleState(curStateIndex); else DisableMe();
		}
	}

	public override void Start()
	{
		if (m_controlIsEnabled) SetToggleState(curStateIndex); else DisableMe();
	}

	public void SetToggleState(int s)
	{
		curStateIndex = Mathf.Clamp(s, 0, states.Length - 1);
		_shown = curStateIndex;
		SetLayerState(curStateIndex);
	}

	public void SetToggleState(string stateName)
	{
		int s = Array.IndexOf(states, stateName);
		if (s >= 0) SetToggleState(s);
	}

	/// <summary>Shows the disabled state, keeping the current one.</summary>
	protected void DisableMe()
	{
		_shown = states.Length - 1;
		SetLayerState(_shown);
	}

	protected override void ShowPointerState(POINTER_INFO ptr)
	{
		int s = HoverLayerState(ptr.evt, disableHoverEffect, overLayerState, activeLayerState, curStateIndex);
		if (s >= 0) SetLayerState(s);
	}

	/// <summary>Activation moves to the next state (the disabled one excepted), then calls the delegate and method.</summary>
	protected override void Activate()
	{
		int count = Math.Max(1, states.Length - 1);
		SetToggleState((curStateIndex + 1) % count);
		base.Activate();
	}

	protected void SetLayerState(int s)
	{
		layerState = s;
		ShowLayers(s);
	}
}
