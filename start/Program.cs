// The start: does the host's part and starts the game, then runs the commands it reads, one a line, until `quit` or
// the end of its input. Options: --server ADDRESS (default 127.0.0.1), --fast (game time five times quicker).
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        string server = "127.0.0.1";
        bool fast = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
            else if (args[i] == "--fast") fast = true;
        }
        Scenes.Start(server);
        var commands = new Commands(fast);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            string output = commands.Run(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
    }
}
