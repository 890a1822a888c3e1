// Stand-in of the game's statistics server, which is not rebuilt: each request the game sends is
// appended, one line with its name and JSON body, to StatisticsServer.log under
// Application.persistentDataPath, so a run shows what was sent.
using System.IO;
using UnityEngine;

public static class StatisticsServer
{
    public const string FileName = "StatisticsServer.log";

    public static void Send(string request, string json)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.AppendAllText(Path.Combine(Application.persistentDataPath, FileName), request + " " + json + "\n");
    }
}
