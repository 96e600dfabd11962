// Stands in for EZ GUI's panels: UIPanel with its transitions (EZTransition, AnimParams) and UIPanelManager.
// Nothing is drawn; a panel writes "[panel in] Name" or "[panel out] Name" to the console when it comes in or goes.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The timing of one animation of a transition.</summary>
[Serializable]
public class AnimParams
{
	public float duration;
}

/// <summary>A panel's transition for one show mode: it lasts as long as its longest animation.</summary>
public class EZTransition
{
	public delegate void OnTransitionEndDelegate(EZTransition transition);

	public AnimParams[] animParams;

	private readonly UIPanel _panel;
	private OnTransitionEndDelegate _onEnd;

	internal EZTransition(UIPanel panel, float duration)
	{
		_panel = panel;
		animParams = new AnimParams[] { new AnimParams { duration = duration } };
	}

	internal float Duration
	{
		get
		{
			float d = 0f;
			foreach (AnimParams p in animParams) d = Mathf.Max(d, p.duration);
			return d;
		}
	}

	public void AddTransitionEndDelegate(OnTransitionEndDelegate del) { _onEnd += del; }

	/// <summary>Ends the transition now, if it is running.</summary>
	public void End() { _panel.EndTransition(this); }

	internal void CallEndDelegates()
	{
		if (_onEnd != null) _onEnd(this);
	}
}

/// <summary>
/// A panel that is brought in and dismissed through transitions. The Forward modes last 0.3 s of real time,
/// the Back modes are immediate. A panel with deactivateAllOnDismiss is deactivated when a dismissal ends; a
/// bring-in activates it again.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public bool deactivateAllOnDismiss;

	private EZTransition[] _transitions;
	private EZTransition _running;
	private float _endTime;
	private bool _shown;
	private readonly List<GameObject> _children = new List<GameObject>();

	public bool IsTransitioning
	{
		get
		{
			CheckEnd();
			return _running != null;
		}
	}

	public void BringIn() { StartTransition(UIPanelManager.SHOW_MODE.BringInForward); }
	public void Dismiss() { StartTransition(UIPanelManager.SHOW_MODE.DismissForward); }

	/// <summary>Adds an object that comes in and goes with the panel.</summary>
	public void AddChild(GameObject go)
	{
		if (!_children.Contains(go)) _children.Add(go);
	}

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		if (_transitions == null)
		{
			_transitions = new EZTransition[] {
				new EZTransition(this, 0.3f), new EZTransition(this, 0f), new EZTransition(this, 0.3f), new EZTransition(this, 0f) };
		}
		return _transitions[(int)mode];
	}

	/// <summary>Starts the mode's transition, stopping the one running (which then does not end).</summary>
	public void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool bringIn = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack;
		if (bringIn)
		{
			if (deactivateAllOnDismiss) gameObject.SetActiveRecursively(true);
			foreach (GameObject go in _children) if (go != null && !go.active) go.SetActiveRecursively(true);
			if (!_shown) Debug.Log("[panel in] " + name);
		}
		else if (_shown)
		{
			Debug.Log("[panel out] " + name);
		}
		_shown = bringIn;
		_running = GetTransition(mode);
		_endTime = Time.realtimeSinceStartup + _running.Duration;
		CheckEnd();
	}

	internal void EndTransition(EZTransition transition)
	{
		if (_running != transition) return;
		_running = null;
		if (!_shown && deactivateAllOnDismiss)
		{
			foreach (GameObject go in _children) if (go != null) go.SetActiveRecursively(false);
			gameObject.SetActiveRecursively(false);
		}
		transition.CallEndDelegates();
	}

	private void CheckEnd()
	{
		if (_running != null && Time.realtimeSinceStartup >= _endTime) EndTransition(_running);
	}

	private void Update() { CheckEnd(); }
}

/// <summary>Shows one of its child panels at a time.</summary>
public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }
	public enum MENU_DIRECTION { Forwards }

	private static UIPanelManager s_instance;
	private UIPanel _current;

	/// <summary>The panel manager awoken last (or any in the scene).</summary>
	public static UIPanelManager instance
	{
		get
		{
			if (s_instance == null) s_instance = (UIPanelManager)FindObjectOfType(typeof(UIPanelManager));
			return s_instance;
		}
	}

	private void Awake() { s_instance = this; }

	/// <summary>Brings in the child panel with that name.</summary>
	public void BringIn(string panelName)
	{
		foreach (UIPanel p in Panels())
		{
			if (p.name == panelName) { BringIn(p, MENU_DIRECTION.Forwards); return; }
		}
		Debug.LogWarning("UIPanelManager " + name + " has no panel " + panelName);
	}

	/// <summary>Brings in the child panel at that place among the children that are panels.</summary>
	public void BringIn(int index, MENU_DIRECTION dir) { BringIn(Panels()[index], dir); }

	/// <summary>Dismisses the current panel and brings in this one.</summary>
	public void BringIn(UIPanel panel, MENU_DIRECTION dir)
	{
		if (_current != null && _current != panel) _current.StartTransition(SHOW_MODE.DismissForward);
		panel.StartTransition(SHOW_MODE.BringInForward);
		_current = panel;
	}

	/// <summary>Dismisses the current panel.</summary>
	public void Dismiss(MENU_DIRECTION dir)
	{
		if (_current != null) _current.StartTransition(SHOW_MODE.DismissForward);
		_current = null;
	}

	private List<UIPanel> Panels()
	{
		List<UIPanel> panels = new List<UIPanel>();
		foreach (Transform child in transform)
		{
			UIPanel p = child.GetComponent<UIPanel>();
			if (p != null) panels.Add(p);
		}
		return panels;
	}
}
