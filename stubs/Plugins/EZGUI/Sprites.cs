// Stands in for EZ GUI's sprites: SpriteRoot, SimpleSprite, SpriteText and EZScreenPlacement. Nothing is drawn;
// a SpriteText writes the text it takes to the console while its object is active.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>Base of EZ GUI's sprites: shown or hidden, with a frame state and a render camera.</summary>
public class SpriteRoot : MonoBehaviour, IUseCamera
{
	private bool _hidden;

	public Camera RenderCamera { get; set; }

	/// <summary>Hides or shows the sprite (its renderer, when it has one).</summary>
	public void Hide(bool tf)
	{
		_hidden = tf;
		if (renderer != null) renderer.enabled = !tf;
	}

	public bool IsHidden() { return _hidden; }

	/// <summary>Shows the given frame state of the sprite (frames are not drawn here).</summary>
	public void SetState(int index) { }
}

/// <summary>A still sprite.</summary>
public class SimpleSprite : SpriteRoot
{
	public void SetMaterial(Material mat)
	{
		if (renderer != null) renderer.material = mat;
	}
}

/// <summary>
/// A text on screen. `Text` and `text` are one text. A non-empty textId gives the text through the game's
/// localization manager (CYREVIO_LocalizationManager.Translate, found by name: the game's copy of EZ GUI reads
/// its texts there); Refresh takes it again, e.g. after the language changes.
/// </summary>
public class SpriteText : MonoBehaviour, IUseCamera
{
	public float maxWidth;

	[SerializeField] private string _text = "";
	[SerializeField] private string _textId = "";
	[SerializeField] private Color _color = Color.white;

	public string Text
	{
		get { return _text; }
		set
		{
			string v = value ?? "";
			if (v == _text) return;
			_text = v;
			if (_text.Length > 0 && gameObject.active) Debug.Log("[text] " + name + ": " + _text.Replace("\n", " / "));
		}
	}

	/// <summary>The localization id of the text; setting a non-empty one sets the text.</summary>
	public string textId
	{
		get { return _textId; }
		set
		{
			_textId = value ?? "";
			Refresh();
		}
	}

	public Color Color { get { return _color; } set { _color = value; } }

	public Camera RenderCamera { get; set; }

	/// <summary>Takes the text again from textId, when it has one.</summary>
	public void Refresh()
	{
		if (_textId.Length > 0) Text = Translate(_textId);
	}

	/// <summary>Clears the text without showing anything.</summary>
	public void Clean() { _text = ""; }

	private void Start() { Refresh(); }

	private static MethodInfo s_translate;

	private static string Translate(string id)
	{
		if (s_translate == null)
		{
			Type t = Type.GetType("CYREVIO_LocalizationManager, Assembly-CSharp", false);
			if (t == null) return id;
			s_translate = t.GetMethod("Translate", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null);
			if (s_translate == null) return id;
		}
		return (string)s_translate.Invoke(null, new object[] { id });
	}
}

/// <summary>Places an object on screen relative to its render camera.</summary>
public class EZScreenPlacement : MonoBehaviour, IUseCamera
{
	public Camera RenderCamera { get; set; }

	/// <summary>Takes the main camera when no render camera is set.</summary>
	public void SetCamera()
	{
		if (RenderCamera == null) RenderCamera = Camera.main;
	}
}
