using System;

/// <summary>
/// The start: reads the typed commands from standard input, one a line, and prints the screen to
/// standard output; the log goes to standard error.
/// </summary>
public static class Program
{
	public static void Main()
	{
		var session = new Session();
		string line;
		while (!session.Ended && (line = Console.ReadLine()) != null)
		{
			Console.Out.Write(session.Execute(line));
			Console.Out.Flush();
		}
		session.Quit();
	}
}
