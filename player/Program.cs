// The start: the engine's part (builds each scene's objects, runs the frame loop, feeds input, shows the labels).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Player.Boot();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Player.Type(line);
		}
		return 0;
	}
}
