using System;
using System.IO;

// Boots the game through the start's host on a fresh data folder, like a first launch.
public static class Play
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		return dir;
	}

	public static Host Boot(string dataDir = null)
	{
		if (dataDir == null) NewDataDir();
		else Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		var host = new Host();
		host.Boot();
		return host;
	}

	// Runs command lines and returns what the last one printed.
	public static string Do(this Host host, params string[] lines)
	{
		string output = "";
		foreach (string line in lines) output = host.Run(line);
		return output;
	}
}
