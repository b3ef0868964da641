/*
 * Drives the game from launch through login against a local server object, checking the boot bars,
 * the first login's guide match and heartbeats, players kept across a server restart, the version
 * prompts and the connection's retry and timeout boxes. Each test opens a StartedGame in a using
 * block, sends it text commands through Do, polls conditions through WaitFor with a time limit,
 * and asserts on the returned screen dump or on game singletons. Observers on Facade count server
 * replies by message ID and are registered before the step whose reply they must catch.
 */
using KnifeClientProto;
using Observers;
using UnityEngine;
using UnityEngine.SceneManagement;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using Xunit;

// The first jobs from the start, against the server stand-in: boot, login, the version check and the connection's
// waiting and error boxes.
public class StartTests
{
    /// <summary>
    /// The line a screen dump shows for the clickable start button; tests check for it being
    /// present or absent.
    /// </summary>
    const string StartButton = "[click] MenuPanel(Clone)/Button_Start";

    /// <summary>
    /// Predicate for WaitFor: true once an object named Button_Start exists in the scene.
    /// </summary>
    static bool Started() { return GameObject.Find("Button_Start") != null; }

    // The screen once the version's box is up.
    static string Box(StartedGame game)
    {
        // Waits up to 12 seconds for the message box, then lets another half second of play pass
        // before taking the dump.
        game.WaitFor(() => GameObject.Find("MessageBox(Clone)") != null, 12f, "the version's box");
        return game.Do("wait 0.5", "screen");
    }

    [Fact]
    public void BootFillsTheBarsAndShowsTheStartButtonOnceTheLoginServerHasAnswered()
    {
        // The server starts down, so boot can go no further than the login.
        using (var game = new StartedGame(serverUp: false))
        {
            game.Do("wait 0.5");
            var loading = Object.FindObjectOfType<FirstLoading>();
            // The bar's fill and the sword's x are sampled, then after half a second both must
            // have grown.
            float fill = loading.bar.fillAmount, x = ((RectTransform)loading.sword).anchoredPosition.x;
            game.Do("wait 0.5");
            Assert.True(loading.bar.fillAmount > fill && ((RectTransform)loading.sword).anchoredPosition.x > x);
            game.WaitFor(() => SceneManager.GetActiveScene().name == "KnifeVsKnife", 10f, "KnifeVsKnife opens");

            // No login server yet: the bar holds below 0.9 and there is nothing to start.
            string held = game.Do("wait 3", "screen");
            // Accepts a fill whose text begins 0.7, 0.8 or 0.90.
            Assert.Matches(@"MenuPanel\(Clone\)/loading/bar: fill 0\.(7\d|8\d|90)", held);
            // Two identical dumps 1.5 seconds apart show the bar has stopped moving.
            Assert.Equal(held, game.Do("wait 1.5", "screen"));

            // The silent retry after the first timeout reaches it.
            game.server.Start();
            game.WaitFor(Started, 8f, "the start button");
            string ready = game.Do("screen");
            Assert.Contains(StartButton, ready);
            Assert.DoesNotContain("loading/bar", ready);
        }
    }

    [Fact]
    public void LoginGoesToTheGuideMatchThenOnASecondRunToTheLobbyAsTheSamePlayer()
    {
        using (var game = new StartedGame())
        {
            int heartbeats = 0, configs = 0;
            float login = 0f;
            Facade.Instance.RegisterObserver(MessageID.ID_SC_GetClientGameConfig.ToString(), note => { configs++; return true; });
            Facade.Instance.RegisterObserver(MessageID.ID_SC_LoginTown.ToString(), note => { login = Time.time; return true; });
            game.WaitFor(Started, 12f, "the start button");
            // Hooked only once the start button is up, on ProtoManager's 3015 reply event.
            ProtoManager.Instance.onResult3015 += sc => heartbeats++;
            game.Do("click Button_Start");
            game.WaitFor(() => Object.FindObjectOfType<PanelLoadingCtrl>() != null, 5f, "the guide match's loading");
            Assert.True(GameManager.S.needGuide);
            Assert.Equal(1, configs);
            // The login's heartbeat, then the next 30 seconds on.
            game.WaitFor(() => heartbeats >= 2, 45f, "the second heartbeat's reply");
            Assert.Equal(2, heartbeats);
            Assert.True(Time.time - login >= 30f);

            // The guide is done on the server; the next run logs the same device into the same player.
            string nick = RecordDatas.S.GetPlayerNick();
            // Marks the guide done on the server; Answered follows each request before the next
            // step.
            ProtoManager.Instance.Send3008(KnifeKeyProto.Key.KEY_NEW_PLAYER_TASK_DONE, null);
            game.Answered();
            game.Launch();
            string again = null;
            // Registered after Launch so it catches the second run's login, whose nick must equal
            // the first run's.
            Facade.Instance.RegisterObserver(MessageID.ID_SC_LoginTown.ToString(), note => { again = ((SCLoginTown_0x3000)note.Body).nick; return true; });
            game.WaitFor(Started, 12f, "the start button");
            game.Do("click Button_Start");
            game.WaitFor(() => Object.FindObjectOfType<PanelPvpCtrl>() != null, 5f, "the lobby");
            Assert.Equal(nick, again);
            Assert.False(GameManager.S.needGuide);
        }
    }

    [Fact]
    public void TheServerKeepsItsPlayersInItsFileSoTheNextStartOfBothLogsTheSamePlayerIntoTheLobby()
    {
        using (var game = StartedGame.Lobby(1, 2))
        {
            // A won match's cups and claimed box, and a lineup of three; then the server and the game start again.
            game.Won(GameMode.PVP, 1);
            RecordDatas.S.SetBattledRoles(1, new[] { 1002, 1004, 1001 }, true, null);
            game.Answered();
            ProtoManager.Instance.Send3005(1, null);
            game.Answered();
            // Both the server and the game start again; coins, cups and the lineup's order must
            // survive both.
            game.Restart();
            game.Launch();
            game.Login();
            string lobby = game.Do("screen");
            Assert.Contains("topLeft/coin/txt: 1250", lobby);
            Assert.Contains("topLeft/cup/txt: 10", lobby);
            Assert.Equal(new[] { 1002, 1004, 1001 }, RecordDatas.S.GetBattledRoles(1));
        }
    }

    [Fact]
    public void AnotherVersionAsksToUpdateAndAForcedUpdateOnlyOpensItsAddress()
    {
        using (var game = new StartedGame())
        {
            // A server version different from the client's brings up the box; No dismisses it and
            // start is offered again.
            game.server.Version = "1.0.1";
            string box = Box(game);
            Assert.Contains("MessageBox(Clone)/box/content: A new version is out. Update now?", box);
            Assert.DoesNotContain(StartButton, box);
            game.Do("click Button_No");
            game.WaitFor(Started, 5f, "the start button");

            game.server.ForceUpdate = true;
            game.Launch();
            box = Box(game);
            Assert.DoesNotContain("Button_No", box);
            // With a forced update the box has no No button, Yes only yields the open URL output,
            // and five seconds later start is still not offered.
            Assert.Equal("open URL: " + game.server.UpdateAddress, game.Do("click Button_Yes", "wait 1"));
            Assert.DoesNotContain(StartButton, game.Do("wait 5", "screen"));
        }
    }

    [Fact]
    public void WithNoServerTheBoxesRetryAndAfterARestartTheGameLogsInAgain()
    {
        using (var game = new StartedGame(serverUp: false))
        {
            // The waiting box of the silent retry comes first, then the timeout box; the server is
            // started before Yes so the retry reaches it.
            game.WaitFor(() => GameObject.Find("LoadingBox(Clone)") != null, 15f, "the waiting box of the silent retry");
            game.WaitFor(() => GameObject.Find("MessageBox(Clone)") != null, 12f, "the timeout box");
            Assert.Contains("box/content: The connection timed out. Please try again.", game.Do("screen"));
            game.server.Start();
            game.Do("wait 0.3", "click Button_Yes");
            game.WaitFor(Started, 8f, "the start button");
            game.Do("click Button_Start");
            game.WaitFor(() => Object.FindObjectOfType<PanelLoadingCtrl>() != null, 5f, "the login");

            // Counted only after the first login, so a value of 1 means the game logged in again
            // once the server was back up after being down for five seconds.
            int logins = 0;
            Facade.Instance.RegisterObserver(MessageID.ID_SC_LoginTown.ToString(), note => { logins++; return true; });
            game.server.Stop();
            game.Do("wait 5");
            game.server.Start();
            game.WaitFor(() => logins == 1, 8f, "the login after the restart");
        }
    }
}
