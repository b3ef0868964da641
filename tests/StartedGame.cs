extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using ValmeVia.Framework.EnumSet;
using Xunit;

// The game as the start runs it (Scenes and Commands), each a fresh process of the game: the engine and the game's
// static state start anew, PlayerPrefs are kept in dataPath. The server stand-in listens on the login port the
// client dials (6666) and on a free town port, its players kept in dataPath too.
public class StartedGame : IDisposable
{
    public server::GameServer.Server server;
    public readonly string dataPath;
    Commands _commands;

    public StartedGame(bool serverUp = true)
    {
        dataPath = Path.Combine(Path.GetTempPath(), "valmevia-start-" + Guid.NewGuid().ToString("N"));
        server = Server();
        if (serverUp) server.Start();
        Launch();
    }

    server::GameServer.Server Server()
    {
        return new server::GameServer.Server(6666, 0, Path.Combine(AppContext.BaseDirectory, "Resources", "ConfigFile"), Path.Combine(dataPath, "players.json"));
    }

    // The server stand-in stops and starts again from its players' file, as on the start's next run.
    public void Restart()
    {
        server.Stop();
        server = Server();
        server.Start();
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

    // A player who has done the guide and whatever else claimed lists (Activity ids), logged into the lobby.
    public static StartedGame Lobby(params uint[] claimed)
    {
        var game = new StartedGame();
        game.server.Claimed.AddRange(claimed);
        game.Login();
        return game;
    }

    // Boot and Start, once the start button shows.
    public void ClickStart()
    {
        WaitFor(() => GameObject.Find("Button_Start") != null, 20f, "the start button");
        Do("click Button_Start");
    }

    // Boot, Start, and the lobby once it has slid in.
    public void Login()
    {
        ClickStart();
        WaitFor(() => UnityEngine.Object.FindObjectOfType<PanelPvpCtrl>() != null, 10f, "the lobby");
        Do("wait 1");
    }

    // A new player's Start: the guide match, held on its first bubble.
    public void Guide()
    {
        ClickStart();
        WaitFor(() => GameManager.S._isGamePause && GameObject.Find("say") != null, 15f, "the guide's bubble");
    }

    // Runs the commands, then frames until the server has answered (the waiting box is gone).
    public void Answered(params string[] lines)
    {
        Do(lines);
        Do("wait 0.3");
        WaitFor(() => GameObject.Find("LoadingBox(Clone)") == null, 10f, "the server's answer");
    }

    // A match of the player's fighters as the lineup starts it: the loading panel, and an AI team for the cups.
    public void Match(params int[] mine) { Match(null, mine); }

    // The same against the AI team given, if one is.
    public void Match(int[] ai, params int[] mine)
    {
        GameManager.S.gamemode = GameMode.PVP;
        var loading = (PanelLoadingView)UIManager.S.PushPanel(UIPanelType.LoadingPanel, true, false);
        loading._ctrl.ResetPlayerID(false, new List<int>(mine));
        loading._ctrl.GenerateAI();
        if (ai != null)
        {
            typeof(PanelLoadingCtrl).GetField("_playerIds", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loading._ctrl, new List<int>(ai));
            loading._ctrl.ResetPlayerID(true, new List<int>(ai));
        }
        WaitFor(() => GameObject.Find("LoadingPanel(Clone)") == null && GameManager.S._isStartAttack, 15f, "the fight starts");
    }

    // The battle end GameOverCtrl sends after a won match of that mode.
    public void Won(GameMode mode, int kills, int headshots = 0)
    {
        ProtoManager.Instance.Send3002(1, true, 1, kills, headshots, (int)mode, 0, 3, 0, 0, false, null);
        Answered();
    }

    // The player's throw, in flight.
    public WeaponKnife3D Throw()
    {
        WeaponKnife3D weapon = null;
        Do("swipe 300 300 380 300");
        WaitFor(() => (weapon = Thrown().FirstOrDefault(w => w._player == GameManager.S._player)) != null, 5f, "the throw");
        return weapon;
    }

    // The weapons in flight.
    public static IEnumerable<WeaponKnife3D> Thrown()
    {
        return Roots().Select(go => go.GetComponent<WeaponKnife3D>()).Where(w => w != null && w.gameObject.activeSelf && w._state == KnifeState.STATE_MOVING);
    }

    // The objects at the root of the open scene.
    public static GameObject[] Roots() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects(); }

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
