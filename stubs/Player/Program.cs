// The stand-in player's start: `dotnet run --project stubs/Player [-- FILE]` opens MainMenu and
// reads commands, one a line, from FILE or standard input, until their end or Application.Quit.
// The saves go into the folder named by the PLAYER_DATA setting (default: data).
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string dataFolder = Environment.GetEnvironmentVariable("PLAYER_DATA");
        if (string.IsNullOrEmpty(dataFolder)) dataFolder = "data";
        TextReader input = args.Length > 0 ? new StreamReader(Path.GetFullPath(args[0])) : Console.In;
        StandInPlayer player = new StandInPlayer(dataFolder);
        player.Start();
        string line;
        while (!player.HasQuit && (line = input.ReadLine()) != null)
        {
            string output = player.Run(line);
            if (output != null) Console.WriteLine(output.TrimEnd('\n'));
        }
        if (player.HasQuit) Console.WriteLine("The game quit.");
        player.Stop();
        return 0;
    }
}
