// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): nothing is drawn; a button returns true in the frame a
// run clicks it by its text (Engine.ClickGUI); a layout slider returns the value a run drags it to by the label
// drawn before it (Engine.SlideGUI); other sliders, toggles and text fields return the value passed in.
namespace UnityEngine
{
	/// <summary>How DrawTexture fits a texture into its rect.</summary>
	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleToFit = 2
	}

	/// <summary>An option of a GUILayout control (size or expansion); held, not used.</summary>
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	/// <summary>Immediate-mode controls at given rects.</summary>
	public static class GUI
	{
		/// <summary>The window function GUI.Window calls with the window's id.</summary>
		public delegate void WindowFunction(int id_);

		/// <summary>Unity keeps this private; the game reads it by reflection. No window has the focus here.</summary>
#pragma warning disable 0414
		private static int focusedWindow = -1;
#pragma warning restore 0414

		public static Color color = Color.white;
		public static int depth;

		/// <summary>True when a run has clicked the control with this text; the click is used up.</summary>
		internal static bool Clicked(string text_)
		{
			if (text_ == null || Engine.PendingGUIClick != text_) return false;
			Engine.PendingGUIClick = null;
			return true;
		}

		/// <summary>An image button is clicked by its texture's name.</summary>
		public static bool Button(Rect position_, Texture image_) { return image_ != null && Clicked(image_.name); }

		public static void Box(Rect position_, string text_) { }
		public static void Label(Rect position_, string text_) { }
		public static void DrawTexture(Rect position_, Texture image_, ScaleMode scaleMode_) { }

		/// <summary>A toggle: flips when a run clicks it by its text.</summary>
		public static bool Toggle(Rect position_, bool value_, string text_) { return Clicked(text_) ? !value_ : value_; }

		/// <summary>Calls the window's function once, as a frame's draw would.</summary>
		public static Rect Window(int id_, Rect clientRect_, WindowFunction func_, string text_)
		{
			func_(id_);
			return clientRect_;
		}
	}

	/// <summary>Immediate-mode controls laid out automatically; groups and areas only bracket them.</summary>
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width_) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand_) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect_) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options_) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options_) { }
		public static void EndVertical() { }
		public static void Space(float pixels_) { }

		/// <summary>The last label drawn, which names the slider after it.</summary>
		private static string _lastLabel;

		public static void Label(string text_, params GUILayoutOption[] options_) { _lastLabel = text_; }
		public static bool Button(string text_, params GUILayoutOption[] options_) { return GUI.Clicked(text_); }
		public static bool Toggle(bool value_, string text_, params GUILayoutOption[] options_) { return GUI.Clicked(text_) ? !value_ : value_; }
		public static string TextField(string text_, int maxLength_, params GUILayoutOption[] options_) { return text_; }
		public static float HorizontalSlider(float value_, float leftValue_, float rightValue_, params GUILayoutOption[] options_)
		{
			if (Engine.PendingGUISlider == null || _lastLabel == null || _lastLabel.Trim() != Engine.PendingGUISlider) return value_;
			Engine.PendingGUISlider = null;
			return Engine.PendingGUISliderValue;
		}
	}
}
