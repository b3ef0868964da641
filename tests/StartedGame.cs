extern alias server;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game as the start runs it (Scenes and Commands), each a fresh process of the game: the engine and the game's
// static state start anew, PlayerPrefs are kept in dataPath. The server stand-in listens on the login port the
// client dials (6666) and on a free town port.
public class StartedGame : IDisposable
{
    public readonly server::GameServer.Server server;
    public readonly string dataPath;
    Commands _commands;

    public StartedGame(bool serverUp = true)
    {
        dataPath = Path.Combine(Path.GetTempPath(), "valmevia-start-" + Guid.NewGuid().ToString("N"));
        server = new server::GameServer.Server(6666, 0, Path.Combine(AppContext.BaseDirectory, "Resources", "ConfigFile"));
        if (serverUp) server.Start();
        Launch();
    }

    // Ends the game and starts it again, as a second run on the same device.
    public void Launch()
    {
        End();
        Host.dataPath = dataPath;
        Scenes.Start("127.0.0.1");
        _commands = new Commands(true);
    }

    // Runs the commands in turn and returns what the last one printed.
    public string Do(params string[] lines)
    {
        string output = "";
        foreach (string line in lines) output = _commands.Run(line);
        return output;
    }

    // Runs frames until done holds, at most seconds of game time.
    public void WaitFor(Func<bool> done, float seconds, string what)
    {
        Assert.True(Host.RunUntil(done, seconds), what);
    }

    // The game's process ends: its objects, its singletons and its switched-off log go.
    static void End()
    {
        Host.Reset();
        foreach (Type t in new[] { typeof(UIManager), typeof(Observers.Facade), typeof(EventManager), typeof(ValmeVia.Framework.RecordDatas), typeof(DataManager), typeof(PPManager) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
        Debug.logger.logEnabled = true;
    }

    public void Dispose()
    {
        End();
        Host.paced = false;
        Host.speed = 1f;
        server.Stop();
    }
}
