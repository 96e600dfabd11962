using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset engine, with its own data folders.</summary>
public abstract class GameTest : System.IDisposable
{
	protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(Folder, "persistent");
		Application.dataPath = Path.Combine(Folder, "Data");
		Directory.CreateDirectory(Application.persistentDataPath);
		Directory.CreateDirectory(Application.dataPath);
		CYREVIO_LocalizationManager.Language = "English";
	}

	/// <summary>A scene's UI and the managers, as RALSAVO_Start instantiates them, after their first frame.</summary>
	protected static void Managers()
	{
		Program.BuildUI();
		Object.Instantiate(Program.ManagersPrefab());
		Engine.Step();
	}

	/// <summary>Runs frames until the condition holds; fails past the given seconds.</summary>
	public static void RunUntil(System.Func<bool> condition_, float seconds_)
	{
		for (int n = (int)(seconds_ / Engine.FrameTime); !condition_(); n--)
		{
			Assert.True(n > 0, "condition not reached in " + seconds_ + " s");
			Engine.Step();
		}
	}

	/// <summary>Presses a key (or mouse button) for one frame, then releases it the next.</summary>
	public static void Tap(KeyCode key_)
	{
		Engine.Press(key_);
		Engine.Step();
		Engine.Release(key_);
		Engine.Step();
	}

	/// <summary>A field's value (of the object's class or a base class), as the inspector would show it.</summary>
	public static T Field<T>(object target_, string name_)
	{
		for (System.Type t = target_.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo f = t.GetField(name_, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(target_);
		}
		throw new System.ArgumentException(name_);
	}

	/// <summary>The first object of the scene holding this component.</summary>
	public static T Find<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}

	/// <summary>The text under the object of that name, at that path.</summary>
	public static SpriteText Text(string object_, string path_)
	{
		return GameObject.Find(object_).transform.Find(path_).GetComponent<SpriteText>();
	}

	/// <summary>The heard track of the music manager.</summary>
	public static AudioSource MusicTrack()
	{
		return CYREVIO_Mgr.Music.Components.GetComponent<AudioSource>();
	}

	public static AudioClip Sound(string name_, float length_ = 1f)
	{
		AudioClip clip = new AudioClip();
		clip.name = name_;
		clip.length = length_;
		return clip;
	}

	public static AnimationClip Clip(string name_, float length_ = 1f)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name_;
		clip.length = length_;
		return clip;
	}

	/// <summary>An object (a prefab when prefab_) whose Animation holds one-second clips of those names, the first as its clip.</summary>
	public static GameObject Animated(string name_, bool prefab_, params string[] clips_)
	{
		GameObject go = prefab_ ? Engine.NewPrefab(name_) : new GameObject(name_);
		Animation anim = go.AddComponent<Animation>();
		foreach (string c in clips_) anim.AddClip(Clip(c), c);
		anim.clip = anim.GetClip(clips_[0]);
		return go;
	}

	/// <summary>No script threw while the test ran.</summary>
	public virtual void Dispose()
	{
		Assert.Empty(Engine.Errors);
	}
}
