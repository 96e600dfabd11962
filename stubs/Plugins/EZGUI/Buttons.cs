// Stands in for EZ GUI's control base and buttons: AutoSpriteControlBase, UIButton, UIButton3D, UIBtnChangePanel.
using UnityEngine;

/// <summary>
/// Base of the controls: enabled state, text, layers shown per state, input and value-changed delegates, and
/// the method invoked by name (scriptWithMethodToInvoke + methodToInvoke) when the control is activated.
/// </summary>
public abstract class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	/// <summary>Sprites drawn over the control; stateIndices[layer, state] is the frame each shows, -1 hides it.</summary>
	public SpriteRoot[] layers = new SpriteRoot[0];
	public int[,] stateIndices;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	/// <summary>Set in a scene: a drag that starts on the control moves it, and drops it on the control under it.</summary>
	public bool isDraggable;

	protected bool m_controlIsEnabled = true;
	protected bool deleted;
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;

	private string _text = "";

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public bool DropHandled { get; set; }

	/// <summary>The text of the control's label (its first SpriteText below it).</summary>
	public string Text
	{
		get
		{
			SpriteText label = GetComponentInChildren<SpriteText>();
			return label != null ? label.Text : _text;
		}
		set
		{
			_text = value;
			SpriteText label = GetComponentInChildren<SpriteText>();
			if (label != null) label.Text = value;
		}
	}

	public virtual void Start() { }

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }
	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }

	/// <summary>
	/// An enabled, shown control shows the layer state the event gives, is activated by a tap, and passes the
	/// event to its input delegates.
	/// </summary>
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (deleted || !m_controlIsEnabled || IsHidden()) return;
		ShowPointerState(ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) Activate();
		if (inputDelegate != null) inputDelegate(ref ptr);
	}

	/// <summary>Shows what a pointer event gives the control (its layer state, a slider's value); none here.</summary>
	protected virtual void ShowPointerState(POINTER_INFO ptr) { }

	/// <summary>
	/// The layer state of a pointer event for a control with hover states: over_ when the pointer moves over,
	/// active_ when it presses or drags (neither when noHover_), rest_ when it releases or leaves; -1 for none.
	/// </summary>
	protected static int HoverLayerState(POINTER_INFO.INPUT_EVENT evt, bool noHover_, int over_, int active_, int rest_)
	{
		switch (evt)
		{
			case POINTER_INFO.INPUT_EVENT.MOVE:
				return noHover_ ? -1 : over_;
			case POINTER_INFO.INPUT_EVENT.PRESS:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				return noHover_ ? -1 : active_;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				return rest_;
			default:
				return -1;
		}
	}

	/// <summary>Activates the control as a click would; a disabled control is not activated.</summary>
	public void ActivateManually() { if (m_controlIsEnabled) Activate(); }

	/// <summary>Calls the value-changed delegate and invokes the method by name.</summary>
	protected virtual void Activate()
	{
		if (changeDelegate != null) changeDelegate(this);
		InvokeMethod();
	}

	protected void InvokeMethod()
	{
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		}
	}

	/// <summary>Shows each layer's frame for the given state column, hiding layers that have none.</summary>
	protected void ShowLayers(int state)
	{
		if (stateIndices == null) return;
		for (int i = 0; i < layers.Length && i < stateIndices.GetLength(0); i++)
		{
			if (layers[i] == null || state >= stateIndices.GetLength(1)) continue;
			int frame = stateIndices[i, state];
			layers[i].Hide(frame == -1);
			if (frame != -1) layers[i].SetState(frame);
		}
	}

	protected virtual void OnDestroy() { deleted = true; }
}

/// <summary>A push button; its layers follow its state.</summary>
public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public AudioSource soundOnOver;
	/// <summary>When true, the state leaves the layers as they are.</summary>
	public bool layersIndependantFromState;

	protected CONTROL_STATE m_ctrlState;

	public override void Start() { SetControlState(m_controlIsEnabled ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED);
		}
	}

	protected override void ShowPointerState(POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.MOVE:
				// The pointer coming over plays the hover sound.
				if (m_ctrlState != CONTROL_STATE.OVER && soundOnOver != null) soundOnOver.PlayOneShot(soundOnOver.clip);
				SetControlState(CONTROL_STATE.OVER);
				break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				SetControlState(CONTROL_STATE.ACTIVE);
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				SetControlState(ptr.type != POINTER_INFO.POINTER_TYPE.TOUCHPAD ? CONTROL_STATE.OVER : CONTROL_STATE.NORMAL);
				break;
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				SetControlState(CONTROL_STATE.NORMAL);
				break;
		}
	}

	private void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
		if (!layersIndependantFromState) ShowLayers((int)s);
	}
}

/// <summary>A button that is a 3D object rather than a sprite.</summary>
public class UIButton3D : AutoSpriteControlBase
{
}

/// <summary>A button that also brings in a panel of its panel manager (or of UIPanelManager.instance), by name.</summary>
public class UIBtnChangePanel : UIButton
{
	public UIPanelManager panelManager;
	public string panel = "";

	protected override void Activate()
	{
		base.Activate();
		UIPanelManager manager = panelManager != null ? panelManager : UIPanelManager.instance;
		if (manager != null) manager.BringIn(panel);
	}
}
