// Stand-ins for Unity's Time, Input, Application, Resources, Debug, Screen, QualitySettings,
// SystemInfo, LayerMask, the yield instructions and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>Fixed-step time: each frame lasts 1/60 s of real time, scaled by timeScale.</summary>
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime;
		public static float timeScale = 1f;
		public static float realtimeSinceStartup;
		public static float timeSinceLevelLoad;

		internal static void BeginFrame(float frame_)
		{
			deltaTime = frame_ * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += frame_;
		}
		internal static void Reset()
		{
			time = deltaTime = fixedTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}

	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32, S = 115,
		Keypad1 = 257, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadMultiply = 268, KeypadEnter = 271, PageUp = 280, PageDown = 281, RightControl = 305,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Keys, mouse buttons, named buttons and axes, pressed and released through the Engine class.</summary>
	public static class Input
	{
		private static readonly HashSet<string> _held = new HashSet<string>();
		private static HashSet<string> _down = new HashSet<string>(), _up = new HashSet<string>();
		private static HashSet<string> _nextDown = new HashSet<string>(), _nextUp = new HashSet<string>();
		internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		internal static void Press(string name_) { _held.Add(name_); _nextDown.Add(name_); }
		internal static void Release(string name_) { _held.Remove(name_); _nextUp.Add(name_); }
		internal static void BeginFrame()
		{
			_down = _nextDown; _up = _nextUp;
			_nextDown = new HashSet<string>(); _nextUp = new HashSet<string>();
		}
		internal static void Reset()
		{
			_held.Clear(); _down.Clear(); _up.Clear(); _nextDown.Clear(); _nextUp.Clear(); _axes.Clear();
			mousePosition = Vector3.zero;
		}
		private static string KeyName(string name_)
		{
			string n = name_.Replace(" ", "");
			foreach (string k in Enum.GetNames(typeof(KeyCode)))
			{
				if (string.Equals(k, n, StringComparison.OrdinalIgnoreCase)) return k;
			}
			return name_;
		}

		public static bool GetKey(KeyCode key_) { return _held.Contains(key_.ToString()); }
		public static bool GetKey(string name_) { return _held.Contains(KeyName(name_)); }
		public static bool GetKeyDown(KeyCode key_) { return _down.Contains(key_.ToString()); }
		public static bool GetKeyUp(KeyCode key_) { return _up.Contains(key_.ToString()); }
		public static bool GetButtonDown(string name_) { return _down.Contains(name_); }
		public static bool GetMouseButton(int button_) { return _held.Contains("Mouse" + button_); }
		public static bool GetMouseButtonDown(int button_) { return _down.Contains("Mouse" + button_); }
		public static bool GetMouseButtonUp(int button_) { return _up.Contains("Mouse" + button_); }
		public static float GetAxis(string name_) { float v; return _axes.TryGetValue(name_, out v) ? v : 0f; }
		public static bool anyKeyDown { get { return _down.Count > 0; } }
	}

	public enum ThreadPriority { Low, Normal = 2 }

	/// <summary>The running program: levels, quitting, paths.</summary>
	public static class Application
	{
		public static string loadedLevelName = "";
		public static bool isPlaying = true;
		public static bool runInBackground;
		public static int targetFrameRate = -1;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>Where the game's data would be; the host and the tests point it at a folder of theirs.</summary>
		public static string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "Data");
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Game");

		public static void LoadLevel(string name_) { Engine.RequestLevel(name_); }
		public static AsyncOperation LoadLevelAsync(string name_) { return Engine.RequestLevel(name_); }
		public static void Quit() { Engine.QuitRequested = true; }
		/// <summary>No renderer draws: the shot is a blank image of the screen's size.</summary>
		public static void CaptureScreenshot(string filename_)
		{
			File.WriteAllBytes(filename_, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}

	public enum SystemLanguage { English }

	/// <summary>
	/// Loads what src/Resources holds (copied next to the build): .txt as TextAsset, other files as blank assets of
	/// the asked type; an untyped load takes the type from the extension (.mov a MovieTexture, .wav an AudioClip).
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Type> _typeByExtension = new Dictionary<string, Type> { { ".mov", typeof(MovieTexture) }, { ".wav", typeof(AudioClip) } };

		public static Object Load(string path_) { return Load(path_, typeof(Object)); }
		public static Object Load(string path_, Type type_)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path_) ?? "");
			if (!Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path_) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path_)) continue;
				Object asset;
				if (file.EndsWith(".txt") && type_.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllText(file));
				else if (type_ == typeof(Object) && _typeByExtension.ContainsKey(Path.GetExtension(file))) asset = (Object)Activator.CreateInstance(_typeByExtension[Path.GetExtension(file)], true);
				else if (type_ == typeof(Object) || type_.IsAbstract) continue;
				else asset = (Object)Activator.CreateInstance(type_, true);
				asset.name = Path.GetFileName(path_);
				return asset;
			}
			return null;
		}
	}

	/// <summary>A text file loaded from Resources.</summary>
	public class TextAsset : Object
	{
		private readonly string _text;
		public TextAsset() : this("") { }
		internal TextAsset(string text_) { _text = text_; }
		public string text { get { return _text; } }
	}

	/// <summary>Writes the game's log lines to the console.</summary>
	public static class Debug
	{
		public static void Log(object message_) { Console.WriteLine(message_); }
		public static void LogWarning(object message_) { Console.WriteLine("Warning: " + message_); }
		public static void LogError(object message_) { Console.WriteLine("Error: " + message_); }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen;
	}

	/// <summary>The project's five quality levels, 0 (very low) to 4 (very high), as the game's labels and fog presets name them.</summary>
	public static class QualitySettings
	{
		private static int _level = 3;
		public static int GetQualityLevel() { return _level; }
		public static void IncreaseLevel() { _level = Math.Min(_level + 1, 4); }
		public static void DecreaseLevel() { _level = Math.Max(_level - 1, 0); }
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects = true;
	}

	/// <summary>Layer names get numbers of their own, after Unity's built-in layers.</summary>
	public struct LayerMask
	{
		private static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "" };
		public int value;
		public static implicit operator int(LayerMask mask_) { return mask_.value; }
		public static implicit operator LayerMask(int value_) { return new LayerMask { value = value_ }; }
		public static int NameToLayer(string name_)
		{
			if (!_names.Contains(name_)) _names.Add(name_);
			return _names.IndexOf(name_);
		}
	}

	public class UnityException : Exception { public UnityException(string message_) : base(message_) { } }
	public enum HideFlags { HideAndDontSave = 13 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	/// <summary>Resumes the coroutine after the given seconds of scaled time.</summary>
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds_) { seconds = seconds_; }
	}
	public sealed class WaitForFixedUpdate { }
	public sealed class WaitForEndOfFrame { }
	/// <summary>A started coroutine; yielding it waits for its end.</summary>
	public sealed class Coroutine { internal bool done; }
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName_) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent_) { m_Type0 = requiredComponent_; }
	}
}
