using KnifeCommonProto;
using KnifeKeyProto;
using UnityEngine;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using Xunit;

// The lobby's activities from the start, against the server stand-in: the daily sign-in, the timed tasks, the saw
// mode and the no-ads purchase. New accounts here have played the guide match and seated the second guide's team.
public class ActivityTests
{
    const string Days = "SignInPanel(Clone)/root/days/";

    static StartedGame Lobby(params uint[] claimed)
    {
        var game = new StartedGame();
        game.server.Claimed.AddRange(new uint[] { (uint)Key.KEY_NEW_PLAYER_TASK_DONE, (uint)Key.KEY_NEW_PLAYER_TASK_DONE_STEP_2 });
        game.server.Claimed.AddRange(claimed);
        game.WaitFor(() => GameObject.Find("Button_Start") != null, 20f, "the start button");
        game.Do("click Button_Start");
        game.WaitFor(() => Object.FindObjectOfType<PanelPvpCtrl>() != null, 10f, "the lobby");
        game.Do("wait 1");
        return game;
    }

    // Runs the commands, then frames until the server has answered (the waiting box is gone).
    static void Answered(StartedGame game, params string[] lines)
    {
        game.Do(lines);
        game.Do("wait 0.3");
        game.WaitFor(() => GameObject.Find("LoadingBox(Clone)") == null, 10f, "the server's answer");
    }

    [Fact]
    public void TheSignInOpensOnADayNotYetClaimedClaimsItAndOpensAgainSeenOnTheNextDay()
    {
        using (var game = Lobby())
        {
            // Today's card falls, then Get shows; the other days wait face down, the seventh with its box.
            string panel = game.Do("screen");
            Assert.Contains("== SignInPanel(Clone)", panel);
            Assert.Contains(Days + "day1/coin/txt: x100", panel);
            Assert.Contains(Days + "day2/card/day: 2", panel);
            Assert.Contains(Days + "day7/state: image box_wait", panel);
            Assert.DoesNotContain("Button_Get", panel);
            Assert.Contains("[click] SignInPanel(Clone)/root/Button_Get", game.Do("wait 1.5", "screen"));

            // Get claims day 1 (activity 2): its coins reach the player and the lobby counts them up.
            Answered(game, "click Button_Get");
            string lobby = game.Do("wait 3", "screen");
            Assert.DoesNotContain("SignInPanel", lobby);
            Assert.Contains("topLeft/coin/txt: 1200", lobby);
            Assert.Equal(1, RecordDatas.S.GetValueByKey(2));
            Assert.Equal(-1, RecordDatas.S.GetCurrentSignInCount());

            // A day later in the same run, the lobby shown again opens the panel again: seen, day 1 claimed, day 2 today.
            double now = RecordDatas.S.GetUintTime(RecordDatas.S.GetCurrentTime());
            RecordDatas.S.SetKeyValue(new KeyValue { id = 2, value = 1, startTime = (uint)(now - 86400) });
            game.Do("click Button_PVP", "wait 2", "drag 1002 217 175 667 495", "wait 0.5", "drag 1004 217 175 917 495", "wait 0.5");
            Answered(game, "click Button_Back");
            panel = game.Do("wait 1.5", "screen");
            Assert.Equal(Vector3.one, Object.FindObjectOfType<SignInCtrl>().transform.Find("root").localScale);
            Assert.Contains(Days + "day1/coin/txt: x100", panel);
            Assert.DoesNotContain(Days + "day1/card", panel);
            Assert.Contains(Days + "day2/coin/txt: x150", panel);
        }
    }
}
