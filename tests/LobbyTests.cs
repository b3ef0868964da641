using System.Text.RegularExpressions;
using KnifeKeyProto;
using UnityEngine;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using Xunit;

// The lobby, the lineup and the role upgrades from the start, against the server stand-in. Its new accounts start
// with the guide match's and the first sign-in day's activities claimed, as a player who has done both.
public class LobbyTests
{
    const string Detail = "UpgradeRolePanel(Clone)/detail/";

    // The screen once the counters have scrolled to their new values.
    static string Counted(StartedGame game)
    {
        return game.Do("wait 1.5", "screen");
    }

    [Fact]
    public void TheLobbyShowsTheServersCountsPagesByDragAndClaimsTheKillTaskBoxOnlyAtItsGoal()
    {
        using (var game = StartedGame.Lobby(1, 2))
        {
            // No kills yet: the box shows its progress and takes no click.
            string lobby = game.Do("screen");
            Assert.Contains("topLeft/coin/txt: 1200", lobby);
            Assert.Contains("topLeft/cup/txt: 0", lobby);
            Assert.Contains("Button_Role/upgradeTip/txt: 2", lobby);
            Assert.Contains("Button_Train/needCup: 50", lobby);
            Assert.Contains("killTask/doing/txt: 0/3", lobby);
            Assert.Equal("nothing to click at reward/box", game.Do("click reward/box"));

            // Three won matches reach the goal, finish the first task and bring the role that 30 cups unlock.
            for (int i = 0; i < 3; i++) game.Won(GameMode.PVP, 1);
            game.Launch();
            game.Login();
            lobby = game.Do("screen");
            Assert.Contains("topLeft/cup/txt: 30", lobby);
            Assert.Contains("Button_Task/tip/txt: 1", lobby);
            Assert.Contains("Button_Role/newTip/txt: 1", lobby);
            Assert.Contains("[click] PvpSelectPanel(Clone)/bottomLeft/killTask/reward/box", lobby);

            // A drag on the PvP button pages to the saw mode and opens nothing; below its cups the saw mode stays shut.
            var content = (RectTransform)GameObject.Find("Button_PVP").transform.parent;
            Assert.Equal(lobby, game.Do("drag Button_PVP 900 375 300 375", "wait 1", "click Button_Train", "wait 1", "screen"));
            // The content follows the pointer from where the drag began, one 60-pixel step after the press.
            Assert.Equal(-540f, content.anchoredPosition.x, 1);

            // The interstitial closes, the claim goes out and its reply (0x3021) pushes the box panel.
            game.Do("click reward/box");
            game.WaitFor(() => GameObject.Find("BoxPanel(Clone)") != null, 5f, "the box panel");
        }
    }

    [Fact]
    public void TheLineupSeatsThreeRolesByDragSavesThemAndStartsTheMatchWithTheSecondGuideThenGoesBackAndListsEachRoleOnce()
    {
        using (var game = StartedGame.Lobby(1, 2))
        {
            // The guide match's team: one role seated, the other two in the list, the second guide's hand moving.
            string lineup = game.Do("click Button_PVP", "wait 2", "screen");
            Assert.StartsWith("== SelectRolePanel(Clone)", lineup);
            Assert.Contains("[click] SelectRolePanel(Clone)/up/slot0/1001", lineup);
            Assert.Contains("content/RoleCardGroup(Clone)/c0/1002", lineup);
            Assert.Contains("content/RoleCardGroup(Clone)/c1/1004", lineup);
            int seated = 0;
            EventManager.S.addEventListener("card_on_sit", (type, arg) => seated++);
            Transform hand = Object.FindObjectOfType<GuideSecondTip>().hand;
            Vector3 from = hand.localPosition;
            game.Do("wait 1.5");
            Assert.NotEqual(from, hand.localPosition);

            // Slots sit at 417, 667 and 917 across, 495 up; the list at 217, 367... across, 175 up.
            lineup = game.Do("drag 1002 217 175 667 495", "wait 0.5", "drag 1004 367 175 667 495", "wait 0.5", "screen");
            Assert.Contains("up/slot1/1004", lineup);
            Assert.Contains("content/RoleCardGroup(Clone)/c1/1002", lineup);
            lineup = game.Do("drag 1002 367 175 917 495", "wait 0.5", "drag 1001 417 495 917 495", "wait 0.5", "click Button_Back", "wait 1", "screen");
            Assert.Contains("up/slot0/1002", lineup);
            Assert.Contains("up/slot1/1004", lineup);
            Assert.Contains("up/slot2/1001", lineup);
            Assert.Equal(2, seated);

            game.Do("click Button_Go");
            game.WaitFor(() => GameObject.Find("LoadingPanel(Clone)") != null, 5f, "the match's loading");
            Assert.StartsWith("== LoadingPanel(Clone)", game.Do("wait 0.5", "screen"));
            Assert.Equal(new[] { 1002, 1004, 1001 }, RecordDatas.S.GetBattledRoles(1));
            Assert.Equal(1, RecordDatas.S.GetValueByKey(Key.KEY_NEW_PLAYER_TASK_DONE_STEP_2));

            // The next run finds the lineup and the guide step on the server; back saves and returns to the lobby.
            game.Launch();
            game.Login();
            RecordDatas.S.RequireAddRole(1005);
            game.WaitFor(() => RecordDatas.S.HasRole(1005), 5f, "the added role");
            Assert.Contains("up/slot2/1001", game.Do("click Button_PVP", "wait 2", "screen"));
            Assert.False(Object.FindObjectOfType<GuideSecondTip>().hand.gameObject.activeSelf);
            game.Answered("click Button_Back");
            Assert.StartsWith("== PvpSelectPanel(Clone)", game.Do("wait 1", "screen"));
            // Opened again, the lineup lists the fourth role once.
            Assert.Single(Regex.Matches(game.Do("click Button_PVP", "wait 2", "screen"), "/1005/head"));
        }
    }

    [Fact]
    public void UpgradingShowsTheRolesStatsAndGainsSpendsTheCoinsOnTheServerAndTheAdButtonUnlocksItsRole()
    {
        using (var game = StartedGame.Lobby(1, 2))
        {
            RecordDatas.S.RequireAddRole(1005);
            game.WaitFor(() => RecordDatas.S.HasRole(1005), 5f, "the added role");
            game.Answered("click Button_Role", "wait 3");
            string roles = game.Do("screen");
            Assert.Contains(Detail + "name: Dog", roles);
            Assert.Contains(Detail + "level: 1", roles);
            Assert.Contains(Detail + "attack: 20", roles);
            Assert.Contains(Detail + "health: 100", roles);
            Assert.Contains(Detail + "progress/txt: 2/2", roles);
            Assert.Contains(Detail + "Button_Upgrade/price: 100", roles);
            Assert.Contains("content/1004/level/txt: 1", roles);
            Assert.DoesNotContain("content/1003/level/txt", roles);
            Assert.NotNull(GameObject.Find("PlayerDog(Clone)"));
            Assert.NotNull(GameObject.Find("WeaponGun(Clone)"));

            // The role just added is new until its card is seen.
            GameObject mark = GameObject.Find("1005").transform.Find("new").gameObject;
            Assert.True(mark.activeSelf);
            Assert.Contains(Detail + "name: Dragon", game.Do("click 1005", "wait 0.5", "screen"));
            Assert.False(mark.activeSelf);
            Assert.False(RecordDatas.S.IsNewRole(1005));

            string confirm = game.Do("click 1002", "click Button_Upgrade", "screen");
            Assert.Contains(Detail + "Button_Upgrade/price: Upgrade / 100", confirm);
            Assert.Contains(Detail + "attackUp: + 2", confirm);
            Assert.Contains(Detail + "healthUp: + 10", confirm);
            game.Answered("click Button_Upgrade");
            string upgraded = Counted(game);
            Assert.Contains(Detail + "level: 2", upgraded);
            Assert.Contains(Detail + "attack: 22", upgraded);
            Assert.Contains(Detail + "health: 110", upgraded);
            Assert.Contains(Detail + "progress/txt: 0/4", upgraded);
            Assert.Contains("content/1002/level/txt: 2", upgraded);
            Assert.Contains("gold/txt: 1100", upgraded);
            Assert.Equal(2, RecordDatas.S.GetRoleLevel(1002));

            // A locked role that ads unlock offers the ad button; each ad watched counts towards the unlock (0x3017),
            // and the twentieth unlocks it.
            game.Do("drag 1002 600 247 100 247", "click 1009", "click Button_Ads");
            game.WaitFor(() => RecordDatas.S.GetValueByKey(DataManager._playerPropertyList[1009].adKey) == 1, 5f, "the ad counted");
            string unlocking = game.Do("screen");
            Assert.Contains(Detail + "progress/txt: 1/20", unlocking);
            Assert.Contains("gold/txt: 1100", unlocking);
            for (int i = 0; i < 19; i++) game.Do("click Button_Ads", "wait 0.5");
            game.WaitFor(() => RecordDatas.S.HasRole(1009), 20f, "the unlocked role");
            string unlocked = game.Do("wait 1", "screen");
            Assert.Contains("content/1009/level/txt: 1", unlocked);
            Assert.DoesNotContain("Button_Ads", unlocked);

            // Opened again, the screen lists each role once, at its level.
            string again = game.Do("click Button_Back", "wait 1", "click Button_Role", "wait 3", "screen");
            Assert.Equal(12, Regex.Matches(again, "content/[0-9]+/head").Count);
            Assert.Single(Regex.Matches(again, "content/1002/level/txt: 2"));
        }
    }

    [Fact]
    public void TooFewCoinsOfferAnAdForGoldUntilTheDailyCapAndARefusalFromTheServerShowsTheErrorBox()
    {
        using (var game = StartedGame.Lobby(1, 2))
        {
            // Fragments enough for the dog's level-ups; four of them leave 200 coins against the next price, 500.
            RecordDatas.S.RequireAddItem(1002, 42);
            game.WaitFor(() => RecordDatas.S.GetItemCount(1002) >= 42, 5f, "the fragments");
            game.Answered("click Button_Role", "wait 3");
            for (int i = 0; i < 4; i++) game.Answered("click Button_Upgrade", "click Button_Upgrade");
            string refused = game.Do("click Button_Upgrade", "click Button_Upgrade", "wait 0.5", "screen");
            Assert.Contains("box/content: Watch a video to get coins and role cards?", refused);
            game.Answered("click Button_Yes");
            Assert.Contains("gold/txt: 300", Counted(game));

            // Two more ads make up the price, the third round's level-up spends it, and two more ads reach the day's
            // five; the next shortfall shows the cap.
            for (int i = 0; i < 5; i++) game.Answered("click bg", "click Button_Upgrade", "click Button_Upgrade", "click Button_Yes");
            Assert.Contains("gold/txt: 200", Counted(game));
            Assert.Equal(6, RecordDatas.S.GetRoleLevel(1002));
            refused = game.Do("click Button_Upgrade", "click Button_Upgrade", "wait 0.5", "screen");
            Assert.Contains("box/content: You have watched all of today's videos!", refused);
            Assert.DoesNotContain("Button_No", refused);
            game.Do("click Button_Yes");

            // Tapped three times before the reply, the upgrade goes twice; the server refuses the second for its coins.
            game.Do("click 1004", "wait 0.5");
            GameObject upgrade = GameObject.Find("Button_Upgrade");
            for (int i = 0; i < 3; i++) Host.Click(upgrade);
            game.WaitFor(() => game.Do("screen").Contains("MessageBox(Clone)/box/content: Not enough coins."), 5f, "the error box");
            Assert.Equal(2, RecordDatas.S.GetRoleLevel(1004));
        }
    }
}
