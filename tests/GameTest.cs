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
	protected static void RunUntil(System.Func<bool> condition_, float seconds_)
	{
		for (int n = (int)(seconds_ / Engine.FrameTime); !condition_(); n--)
		{
			Assert.True(n > 0, "condition not reached in " + seconds_ + " s");
			Engine.Step();
		}
	}

	/// <summary>No script threw while the test ran.</summary>
	public virtual void Dispose()
	{
		Assert.Empty(Engine.Errors);
	}
}
