// Stand-in for the Google Play expansion-file (OBB) downloader plugin: answers for the machine it runs on.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	private const string kObbFolderEnv = "EXTERNAL_STORAGE";
	private const string kPackageName = "com.example.mom";

	public static bool RunningOnAndroid()
	{
		return OperatingSystem.IsAndroid();
	}

	// The folder holding the game's expansion files, or null when there is no external storage (not Android).
	public static string GetExpansionFilePath()
	{
		if (!RunningOnAndroid())
			return null;

		string storage = Environment.GetEnvironmentVariable(kObbFolderEnv);
		if (string.IsNullOrEmpty(storage) || !Directory.Exists(storage))
			return null;
		return Path.Combine(storage, "Android", "obb", kPackageName);
	}

	// The main expansion file (main.<version>.<package>.obb) in that folder, or null when it is not there.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (string.IsNullOrEmpty(expansionFilePath) || !Directory.Exists(expansionFilePath))
			return null;

		string[] files = Directory.GetFiles(expansionFilePath, "main.*.obb");
		return files.Length > 0 ? files[0] : null;
	}

	// Asks the store to download the expansion file; there is no store to ask off Android.
	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: no expansion-file download outside Android");
	}
}
