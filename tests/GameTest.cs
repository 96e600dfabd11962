using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset engine, with its own data folders.</summary>
public abstract class GameTest
{
	protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(Folder, "persistent");
		Application.dataPath = Path.Combine(Folder, "Data");
		Directory.CreateDirectory(Application.persistentDataPath);
		Directory.CreateDirectory(Application.dataPath);
	}
}
