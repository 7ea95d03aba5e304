// The start: the engine's part (builds each scene's objects, runs the frame loop, feeds input).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
