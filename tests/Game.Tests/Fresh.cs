using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine with its own data folder.
public static class Fresh
{
	public static string Engine()
	{
		Host.Reset();
		// A game an earlier test set up at the title but never began stays in GameData's static model; a new process has none.
		typeof(GameData).GetField("s_model", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Host.SetDataPath(dir);
		return dir;
	}
}
