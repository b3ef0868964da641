using System.Linq;
using KnifeCommonProto;
using KnifeKeyProto;
using UnityEngine;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using Xunit;

// The lobby's activities from the start, against the server stand-in: the daily sign-in, the timed tasks, the saw
// mode and the no-ads purchase. New accounts here have done the guide match and the second guide's step.
public class ActivityTests
{
    const string Days = "SignInPanel(Clone)/root/days/";
    const string Saw = "SawPanel(Clone)/";

    static StartedGame Lobby(params uint[] claimed)
    {
        return StartedGame.Lobby(claimed.Concat(new[] { (uint)Key.KEY_NEW_PLAYER_TASK_DONE, (uint)Key.KEY_NEW_PLAYER_TASK_DONE_STEP_2 }).ToArray());
    }

    // Signed in today with the cups that open the saw mode (five won PvP matches) and these won saw matches, in the
    // lobby of the next run.
    static StartedGame SawLobby(int sawWins)
    {
        var game = Lobby(2);
        for (int i = 0; i < 5; i++) game.Won(GameMode.PVP, 1);
        for (int i = 0; i < sawWins; i++) game.Won(GameMode.DianJu, 1);
        game.Launch();
        game.Login();
        return game;
    }

    [Fact]
    public void TheSignInOpensOnADayNotYetClaimedClaimsItAndOpensAgainSeenOnTheNextDay()
    {
        using (var game = Lobby())
        {
            // The lobby opens the sign-in before its coins fly: today's card falls, then Get shows; the other days
            // wait face down, the seventh with its box.
            string panel = game.Do("screen");
            Assert.Contains("== SignInPanel(Clone)", panel);
            Assert.Contains(Days + "day1/coin/txt: x100", panel);
            Assert.Contains(Days + "day2/card/day: 2", panel);
            Assert.Contains(Days + "day7/state: image box_wait", panel);
            Assert.DoesNotContain("Button_Get", panel);
            Assert.Contains("[click] SignInPanel(Clone)/root/Button_Get", game.Do("wait 1.5", "screen"));

            // Get claims day 1 (activity 2): its coins reach the player, and the lobby counts up the guide's and the
            // day's.
            game.Answered("click Button_Get");
            string lobby = game.Do("wait 3", "screen");
            Assert.DoesNotContain("SignInPanel", lobby);
            Assert.Contains("topLeft/coin/txt: 1200", lobby);
            Assert.Equal(1, RecordDatas.S.GetValueByKey(2));
            Assert.Equal(-1, RecordDatas.S.GetCurrentSignInCount());

            // A day later in the same run, the lobby shown again (Back from a full lineup) opens it again: seen, day
            // 1 claimed, day 2 today.
            double now = RecordDatas.S.GetUintTime(RecordDatas.S.GetCurrentTime());
            RecordDatas.S.SetKeyValue(new KeyValue { id = 2, value = 1, startTime = (uint)(now - 86400) });
            game.Do("click Button_PVP", "wait 2", "drag 1002 217 175 667 495", "wait 0.5", "drag 1004 217 175 917 495", "wait 0.5");
            game.Answered("click Button_Back");
            panel = game.Do("wait 1.5", "screen");
            Assert.Equal(Vector3.one, Object.FindObjectOfType<SignInCtrl>().transform.Find("root").localScale);
            Assert.Contains(Days + "day1/coin/txt: x100", panel);
            Assert.DoesNotContain(Days + "day1/card", panel);
            Assert.Contains(Days + "day2/coin/txt: x150", panel);
        }
    }

    [Fact]
    public void OnADayAlreadyClaimedTheLobbyOpensNoSignInAndAfterTheSeventhDayNoneOpensAgain()
    {
        using (var game = Lobby(2))
        {
            Assert.DoesNotContain("SignInPanel", game.Do("wait 1", "screen"));
            Assert.Equal(-1, RecordDatas.S.GetCurrentSignInCount());

            // The whole week claimed, the last day yesterday: no eighth day.
            double yesterday = RecordDatas.S.GetUintTime(RecordDatas.S.GetCurrentTime()) - 86400;
            for (uint day = 2; day <= 8; day++) RecordDatas.S.SetKeyValue(new KeyValue { id = day, value = 1, startTime = (uint)yesterday });
            Assert.Equal(-1, RecordDatas.S.GetCurrentSignInCount());
        }
    }

    // A box's click animation, then its opening in the box panel, as their clip events end them: the reward.
    static string Opened(StartedGame game, string box, string id)
    {
        game.Do("event " + box + "/box_" + id + "(Clone) FinishClick");
        game.WaitFor(() => GameObject.Find("BoxPanel(Clone)") != null, 5f, "the box panel");
        game.Do("event BoxPanel(Clone)/box/box_" + id + "(Clone) FinishOpen");
        return game.Do("wait 5", "screen");
    }

    [Fact]
    public void TheTimedTasksShowTheWonMatchesClaimAFinishedOneAndRefreshOneAfterAnAd()
    {
        using (var game = Lobby(2))
        {
            for (int i = 0; i < 3; i++) game.Won(GameMode.PVP, 1);
            string tasks = game.Do("click Button_Task", "wait 1.5", "screen");
            Assert.Contains("[click] TotalTaskPanel(Clone)/tasks/task0/reward", tasks);
            Assert.Contains("task1/doing/description: Defeat 10 fighters", tasks);
            Assert.Contains("task1/doing/progress: 3/10", tasks);
            Assert.Contains("task2/doing/description: Land 5 headshots", tasks);
            Assert.Contains("task2/doing/progress: 0/5", tasks);
            Assert.NotNull(Object.FindObjectOfType<TotalTaskCtrl>().transform.Find("tasks/task2/doing/box/box_102(Clone)"));
            Assert.Equal("nothing to click at task1/reward", game.Do("click task1/reward"));

            // The finished task's box is claimed after the interstitial (0x3010), opened and shown; its slot waits.
            game.Do("click task0/reward");
            string reward = Opened(game, "task0/reward/box", "101");
            Assert.Contains("RewardPanel(Clone)/items/RewardCoin(Clone)/num: x50", reward);
            Assert.Equal(1, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM));
            game.Answered("click Button_Next");
            tasks = game.Do("wait 1", "screen");
            Assert.Matches(@"task0/finish/timer: \d+H \d+Min", tasks);

            // A refresh after its interstitial (0x3009) turns the slot to a new task; the day's refresh is then used.
            game.Answered("click task2/doing/Button_Refresh");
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

    [Fact]
    public void PastTheAdLimitARefreshOnlyShowsItsMessageAndAClaimAsksFirstThenGoesOnWithoutAnAd()
    {
        using (var game = Lobby(2))
        {
            // Three wins, the first with three fighters defeated and six headshots: the headshot task is done too.
            game.Won(GameMode.PVP, 3, 6);
            for (int i = 0; i < 2; i++) game.Won(GameMode.PVP, 0);
            ProtoManager.Instance.Send3016(100);
            game.WaitFor(() => RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM) == 100, 5f, "the ads counted");
            game.Answered("click Button_Task");
            string refused = game.Do("wait 1.5", "click task2/doing/Button_Refresh", "wait 0.5", "screen");
            Assert.Contains("box/content: You have watched all of today's videos!", refused);
            Assert.Contains("[click] TotalTaskPanel(Clone)/tasks/task1/reward", refused);
            Assert.Contains("task2/doing/progress: 3/10", refused);
            Assert.Equal(0, RecordDatas.S.GetValueByKey(Key.KEY_RESET_ACTIVITY_NUM));

            game.Do("click Button_Yes", "click task0/reward", "event task0/reward/box/box_101(Clone) FinishClick", "wait 0.5");
            Assert.Contains("box/content: You have watched 100 ads, so rewards no longer need one. Continue?", game.Do("screen"));
            game.Do("click Button_Yes");
            game.WaitFor(() => GameObject.Find("BoxPanel(Clone)") != null, 5f, "the box panel");
            Assert.Equal(100, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM));
        }
    }

    [Fact]
    public void TheSawModeAtItsCupsShowsItsGiftsAndGoPlaysOneFighterAgainstTheAiOnTheSawMapBackToTheSawPanel()
    {
        using (var game = SawLobby(0))
        {
            game.Answered("click Button_Train");
            string saw = game.Do("wait 1.5", "screen");
            Assert.Contains(Saw + "up/reward: image reward_normal", saw);
            Assert.Contains(Saw + "up/reward/title: 1 win Box", saw);
            Assert.Contains(Saw + "down/slider: fill 0.00", saw);
            Assert.Contains(Saw + "down/progress/1/reward: image box_101", saw);
            Assert.Contains(Saw + "down/progress/3/reward: image box_103", saw);
            Assert.Contains(Saw + "down/progress/win: WIN 0/5", saw);

            // Go: one of the player's roles against one AI fighter on the saw map, for the saw's 90 seconds.
            game.Do("click Button_Go");
            game.WaitFor(() => GameObject.Find("LoadingPanel(Clone)") == null && GameManager.S._isStartAttack, 15f, "the fight starts");
            Assert.True(RecordDatas.S.HasRole(GameManager.S._player._prop.id));
            Assert.Empty(GameManager.S._playerID);
            Assert.Empty(GameManager.S._playerAIID);
            Assert.Matches(@"GameRunPanel\(Clone\)/top/time/txt: (90|8\d)\n", game.Do("screen"));
            DianJuMove carriage = Object.FindObjectOfType<DianJuMove>();
            Assert.Same(carriage, Object.FindObjectOfType<MapDianJu>().GetComponentInChildren<DianJuMove>());
            // The fight needs no server: its frames run as fast as they can.
            Host.paced = false;

            // The saw meeting the player takes a share of its hp and a base each second.
            BasePlayer me = GameManager.S._player;
            Collider body = me.GetComponentsInChildren<Collider>().First();
            Host.SendEvent(carriage.gameObject, "OnTriggerEnter", body);
            game.WaitFor(() => me._selfProp.curHp < me._selfProp.curMaxHp, 1.5f, "the saw's cut");
            Host.SendEvent(carriage.gameObject, "OnTriggerExit", body);
            game.Do("wait 1");
            Assert.Equal(me._selfProp.curMaxHp * 9 / 10 - 10, me._selfProp.curHp);

            // Each weapon that meets the saw pushes it towards the AI; the second camera shows it past the middle, and
            // at the end its fire burns the AI each second.
            for (int i = 0; i < 24 && carriage.score < 24; i++)
            {
                int score = carriage.score;
                game.Do("hit " + game.Throw().name + " edge dianjufly", "wait 0.5");
                Assert.True(carriage.score > score);
            }
            Assert.Equal(1, ConfigManager.dianjuSide);
            Assert.Contains("== SecondCam(Clone)", game.Do("wait 2", "screen"));
            Assert.Equal(24f, carriage.transform.localPosition.x);
            BasePlayer ai = GameManager.S._playerAI;
            game.WaitFor(() => ai._selfProp.curHp <= 0, 8f, "the fire burns the AI");

            // The end of its death clip ends the match: the game over panel shows the win, then the saw panel shows the
            // first gift reached.
            Host.paced = true;
            Host.SendEvent(ai.GetComponentInChildren<ChildPlayer>().gameObject, "ExitDead", null);
            game.WaitFor(() => GameObject.Find("GameOverPanel(Clone)") != null, 5f, "the game over panel");
            Assert.Contains("GameOverPanel(Clone)/flag: image flagwin", game.Do("wait 0.5", "screen"));
            game.WaitFor(() => GameObject.Find("SawPanel(Clone)") != null, 10f, "back to the saw panel");
            saw = game.Do("wait 2", "screen");
            Assert.Contains(Saw + "up/reward: image reward_current", saw);
            Assert.Contains(Saw + "down/progress/win: WIN 1/5", saw);
            Assert.Contains(Saw + "down/slider: fill 0.20", saw);
            Assert.Equal(1, RecordDatas.S.GetSawWinTime());
        }
    }

    [Fact]
    public void AGiftWhoseWinsAreReachedIsClaimedByItsBoxAndDoubledByAnAd()
    {
        using (var game = SawLobby(1))
        {
            // The first gift (odd id) opens after an interstitial (0x3023); box 101 is not doubled.
            game.Answered("click Button_Train");
            game.Do("wait 1.5", "click up/reward");
            string reward = Opened(game, "up/reward/box", "101");
            Assert.Contains("RewardPanel(Clone)/items/RewardCoin(Clone)/num: x50", reward);
            Assert.DoesNotContain("Button_Ads", reward);
            game.Answered("click Button_Next");
            string saw = game.Do("wait 3", "screen");
            Assert.Contains(Saw + "gold/txt: 1250", saw);
            Assert.Contains(Saw + "up/reward/title: 3 win Box", saw);
            Assert.DoesNotContain(Saw + "down/progress/1/reward", saw);
            Assert.Equal(1, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM));

            // Two more wins reach the second gift (even id), behind a rewarded ad.
            game.Won(GameMode.DianJu, 1);
            game.Won(GameMode.DianJu, 1);
            game.Do("click Button_Back", "wait 1", "click Button_Train", "wait 1.5", "click up/reward");
            reward = Opened(game, "up/reward/box", "102");
            Assert.Contains("RewardPanel(Clone)/coff: total X3", reward);
            Assert.Contains("RewardPanel(Clone)/items/RewardCoin(Clone)/num: x100", reward);

            // The reward's ad claims it three times over (0x3024); Next then returns to the saw panel.
            string ad = game.Do("click Button_Ads");
            Assert.Contains("ad: rewarded jiesuanshuangbei finished", ad);
            Assert.Contains("analytics: ga_click_double_ad_dianju_jiesuanshuangbei", ad);
            game.Answered();
            Assert.Contains("RewardPanel(Clone)/items/RewardCoin(Clone)/num: x300", game.Do("wait 2", "screen"));
            game.Answered("click Button_Next");
            Assert.Contains(Saw + "gold/txt: 1550", game.Do("wait 3", "screen"));
            Assert.Equal(3, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM));
        }
    }

    [Fact]
    public void TheLobbyOffersTheNoAdsPurchaseWhichTheStoreRefusesAndAdsKeepShowing()
    {
        using (var game = Lobby(2))
        {
            // While ads are on, the lobby offers the no-ads purchase; its tap asks the store for the no-ads product,
            // which the store refuses.
            Assert.Contains("[click] PvpSelectPanel(Clone)/topRight/Button_Ads", game.Do("screen"));
            Transform ads = GameObject.Find("Button_Ads").transform;
            string failed = null;
            Debug.logger.logEnabled = true;
            Application.logMessageReceived += (message, stack, type) => { if (message.StartsWith("OnPurchaseFailed")) failed = message; };
            game.Do("click Button_Ads", "wait 1");
            Assert.Equal("OnPurchaseFailed: FAIL. Product: 'com.ac.knife.noads', PurchaseFailureReason: PaymentDeclined", failed);
            Assert.True(GameManager.S.needShowAds);
            Assert.Equal(0, RecordDatas.S.GetValueByKey(Key.KEY_PLAYER_NO_ADS));
            Assert.Equal(Vector3.zero, ads.localPosition);
        }
    }

    [Fact]
    public void ARewardedVideoAskedOfGoogleAdsLoads()
    {
        using (var game = new StartedGame())
        {
            game.WaitFor(() => GoogleAdsManager.Instance != null, 10f, "the ads");
            game.Do("wait 0.5");
            GoogleAdsManager.Instance.RequestRewardedVideo();
            Assert.True(GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded());
        }
    }
}
