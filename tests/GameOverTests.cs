using System.Linq;
using GameAnalyticsSDK;
using KnifeKeyProto;
using UnityEngine;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using Xunit;

// After the match, from the start against the server stand-in: the game over panel and the battle end on the server,
// the reward box with its clip events delivered as the host would, the reward panel's claim.
public class GameOverTests
{
    const string Over = "GameOverPanel(Clone)/";
    const string Items = "RewardPanel(Clone)/items/";

    [Fact]
    public void AWonMatchSendsTheBattleEndItsReplyMovesTheCupsAndTasksAndItsBoxOpensIntoTheRewardThatNextClaims()
    {
        using (var game = StartedGame.Lobby(1, 2))
        {
            // Nine fragments of the first locked role: the next box's fragment completes it, so it gives the role.
            RecordDatas.S.RequireAddItem(1003, 9);
            game.WaitFor(() => RecordDatas.S.GetItemCount(1003) == 9, 5f, "the fragments");
            // The knife's coin bursts earned four coins of combo gold.
            game.Match(1001, 1002);
            GameManager.S.AddComboGolds(4);
            TimeOut(true);
            GameObject box = End(game, "box_101(Clone)");
            string over = game.Do("screen");
            Assert.Contains(Over + "flag: image flagwin", over);
            Assert.Contains(Over + "title: image gamewin", over);
            Assert.Contains(Over + "right/cup/num: +10", over);
            Assert.Contains(Over + "right/unlock/current: 10", over);
            Assert.Contains(Over + "right/unlock/end: 30", over);
            Assert.Contains(Over + "right/unlock/slider: fill 0.33", over);
            Assert.Contains(Over + "task/name: Win 3 battles", over);
            Assert.Contains(Over + "task/progress: 1/3", over);
            Assert.Equal(10, RecordDatas.S.GetCupNum());
            Assert.Equal(1, RecordDatas.S.GetConWins());
            Assert.Equal("Design:ga_gameover_3v3_win", GameAnalytics.events.Last());
            Assert.Equal("nothing to click at box/click", game.Do("click box/click"));
            // The coin bag waits above the screen and Next at scale 0: a player can touch neither.
            Assert.DoesNotContain("Button_Next", over);
            Assert.Equal("nothing to click at goldBag", game.Do("click goldBag"));

            // The box lands and takes the click; the combo gold counts off towards it.
            Assert.Contains(Over + "combo/count: 4", game.Do("event box_101(Clone) FallGround", "event box_101(Clone) FinishFall", "screen"));
            game.Do("click box/click", "event box_101(Clone) FinishClick", "wait 0.5");
            Assert.Equal("== BoxPanel(Clone)", game.Do("screen").Split('\n')[^1]);
            Assert.False(box.activeInHierarchy);

            // It opens on the box panel, then the reward lists the server's box: the role, the coins with the combo
            // gold and two fragments of the weakest role held; no ad doubles box 101.
            string reward = game.Do("event box_101(Clone) FinishOpen", "wait 5", "screen");
            Assert.Contains("RewardPanel(Clone)/coff: total X1", reward);
            Assert.Contains(Items + "RewardRole(Clone)/num: x1", reward);
            Assert.NotNull(Object.FindObjectOfType<RewardRole>().transform.Find("role/PlayerBean(Clone)"));
            Assert.Contains(Items + "RewardCoin(Clone)/num: x54", reward);
            Assert.Contains(Items + "RewardFragment(Clone)/head: image 1001", reward);
            Assert.Contains(Items + "RewardFragment(Clone)/num: x2", reward);
            Assert.Contains(Items + "RewardFragment(Clone)/progress/txt: 2/2", reward);
            Assert.DoesNotContain("Button_Ads", reward);

            int coins = RecordDatas.S.GetGoldNum();
            game.Answered("click Button_Next");
            Assert.Equal(coins + 54, RecordDatas.S.GetGoldNum());
            Assert.Equal(2, RecordDatas.S.GetItemCount(1001));
            Assert.True(RecordDatas.S.HasRole(1003));
            Assert.True(RecordDatas.S.IsNewRole(1003));
            Assert.Contains("PvpSelectPanel(Clone)/topLeft/cup/txt: 10", game.Do("wait 3", "screen"));
        }
    }

    [Fact]
    public void ADrawsBoxOpensAfterTheInterstitialAndAKnockoutLossSendsNoFighterLeft()
    {
        using (var game = StartedGame.Lobby(1, 2))
        {
            game.Match(1001, 1002, 1003);
            TimeOut(false);
            End(game, "box_101(Clone)");
            string over = game.Do("screen");
            Assert.Contains(Over + "flag: image flagdraw", over);
            Assert.Contains(Over + "title: image gamedraw", over);

            // No click animation for a box not won: the interstitial closes, the ad is counted and the reward opens.
            Assert.Contains("interstitial shown", game.Do("event box_101(Clone) FallGround", "event box_101(Clone) FinishFall", "click box/click"));
            game.WaitFor(() => GameObject.Find("RewardPanel(Clone)") != null, 2f, "the reward after the interstitial");
            Assert.Null(GameObject.Find("BoxPanel(Clone)"));
            Assert.Equal(1, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM));
            game.Answered("wait 4", "click Button_Next");

            // The player's only fighter is knocked out: a loss with none left.
            game.Match(1001);
            BasePlayer me = GameManager.S._player;
            me._selfProp.curHp = 0;
            me.SetState(ObjState.STATE_DEAD);
            game.Do("event PlayerRoot/PlayerShorts(Clone)/model ExitDead");
            End(game, "box_101(Clone)");
            Assert.Equal("fail", GameManager.S.gameOverState);
            Assert.Equal(0, GameManager.S.GetBattleData().aliveRoleNum);
            Assert.Contains(Over + "flag: image flagfail", game.Do("screen"));
            Assert.Equal(1, RecordDatas.S.GetConFails());
        }
    }

    [Fact]
    public void TheGuideMatchsEndMarksTheGuideDoneAndItsRewardIsAddedWhenItClosesSoTheNextLoginGoesToTheLobby()
    {
        using (var game = new StartedGame())
        {
            game.Guide();
            // The clock runs out on one fighter a side: a draw, with no cups, and no ad before the guide's box opens.
            game.Do("click say");
            TimeOut(true);
            End(game, "box_102(Clone)");
            Assert.Equal(1, RecordDatas.S.GetValueByKey(Key.KEY_NEW_PLAYER_TASK_DONE));
            Assert.False(GameManager.S.needGuide);
            Assert.DoesNotContain("right/cup/num", game.Do("screen"));

            game.Do("event box_102(Clone) FallGround", "event box_102(Clone) FinishFall", "click box/click", "wait 4");
            Assert.Contains(Items + "RewardCoin(Clone)/num: x100", game.Do("screen"));
            Assert.Equal(0, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM));
            int coins = RecordDatas.S.GetGoldNum();
            game.Do("click Button_Next", "wait 1");
            Assert.Equal(coins + 100, RecordDatas.S.GetGoldNum());
            Assert.Equal(2, RecordDatas.S.GetItemCount(1004));

            // The analytics' once-ever and once-a-day counts are kept in PlayerPrefs for the next run.
            int today = GameAnalytics.events.Count(e => e == "Design:ga_enter_game_today");
            game.Launch();
            game.Login();
            Assert.False(GameManager.S.needGuide);
            Assert.Equal(1, PPManager.GetInt("ga_guide_result_draw"));
            Assert.Equal(today, GameAnalytics.events.Count(e => e == "Design:ga_enter_game_today"));
        }
    }

    // The clock runs out: with the AI's waiting fighters gone the player has more left and wins.
    static void TimeOut(bool aiGone)
    {
        if (aiGone) GameManager.S._playerAIID.Clear();
        GameManager.S._leftTime = 0.1f;
    }

    // The match ends: the server's reply brings the game over panel's box, which falls once the panel has shown the
    // result.
    static GameObject End(StartedGame game, string box)
    {
        Animator animator = null;
        game.WaitFor(() => (animator = Object.FindObjectOfType<RewardBox>()?.GetComponent<Animator>()) != null && animator.GetBool("fall"), 15f, "the box falls");
        Assert.Equal(box, animator.name);
        return animator.gameObject;
    }

    // The reward items' count-ups that close early: RewardCtrl counts each onFinish to bring its buttons back.
    [Fact]
    public void ACountUpEndedEarlyReportsItsEndOnceAsMinusOne()
    {
        var finished = new System.Collections.Generic.List<float>();
        GameTools.S.StartNumberScroll_Time("test", 0, 100, 1f, 0.05f, value => { }, finished.Add);
        Host.Advance(0.2f);
        GameTools.S.EndNumberScroll("test");
        Host.Advance(0.2f);
        Assert.Equal(new[] { -1f }, finished);
    }
}
