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

    // The battle end GameOverCtrl sends after a won match of that mode.
    static void Won(StartedGame game, GameMode mode)
    {
        ProtoManager.Instance.Send3002(1, true, 1, 1, 0, (int)mode, 0, 3, 0, 0, false, null);
        Answered(game);
    }

    // A box's click animation, then its opening in the box panel, as their clip events end them; the reward panel's Next.
    static string Opened(StartedGame game, string box, string id)
    {
        game.Do("event " + box + "/box_" + id + "(Clone) FinishClick");
        game.WaitFor(() => GameObject.Find("BoxPanel(Clone)") != null, 5f, "the box panel");
        game.Do("event BoxPanel(Clone)/box/box_" + id + "(Clone) FinishOpen");
        game.WaitFor(() => GameObject.Find("Button_Next") != null, 5f, "the reward");
        return game.Do("wait 2", "screen");
    }

    [Fact]
    public void TheTimedTasksShowTheWonMatchesClaimAFinishedOneAndRefreshOneAfterAnAd()
    {
        using (var game = Lobby(2))
        {
            for (int i = 0; i < 3; i++) Won(game, GameMode.PVP);
            string tasks = game.Do("click Button_Task", "wait 1.5", "screen");
            Assert.Contains("[click] TotalTaskPanel(Clone)/tasks/task0/reward", tasks);
            Assert.Contains("task1/doing/description: Defeat 10 fighters", tasks);
            Assert.Contains("task1/doing/progress: 3/10", tasks);
            Assert.Contains("task2/doing/description: Land 5 headshots", tasks);
            Assert.Contains("task2/doing/progress: 3/5", tasks);
            Assert.NotNull(Object.FindObjectOfType<TotalTaskCtrl>().transform.Find("tasks/task2/doing/box/box_102(Clone)"));
            Assert.Equal("nothing to click at task1/reward", game.Do("click task1/reward"));

            // The finished task's box, after the interstitial, is claimed (0x3010), opened and shown; its slot then waits.
            game.Do("click task0/reward");
            string reward = Opened(game, "task0/reward/box", "101");
            Assert.Contains("RewardPanel(Clone)/items/RewardCoin(Clone)/num: x50", reward);
            Assert.Equal(1, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM));
            Answered(game, "click Button_Next");
            tasks = game.Do("wait 1", "screen");
            Assert.Matches(@"task0/finish/timer: \d+H \d+Min", tasks);

            // A refresh after its interstitial (0x3009) turns the slot to a new task; the day's refresh is then used.
            Answered(game, "click task2/doing/Button_Refresh");
            tasks = game.Do("wait 1", "screen");
            Assert.Contains("task2/doing/description: Win a battle with 2 fighters standing", tasks);
            Assert.Contains("task2/doing/progress: 0/2", tasks);
            Assert.DoesNotContain("task2/doing/Button_Refresh", tasks);
            string used = game.Do("click task1/doing/Button_Refresh", "wait 1", "screen");
            Assert.Contains("box/content: You have used today's task refresh.", used);
            Assert.Contains("task1/doing/description: Defeat 10 fighters", used);
            Assert.Equal(1, RecordDatas.S.GetValueByKey(Key.KEY_RESET_ACTIVITY_NUM));

            // The claimed coins are the player's; Back hands them to the lobby for its next entry.
            Assert.StartsWith("== PvpSelectPanel(Clone)\n", game.Do("click Button_Yes", "click Button_Back", "wait 1", "screen"));
            Assert.Equal(1250, RecordDatas.S.GetGoldNum());
        }
    }
}
