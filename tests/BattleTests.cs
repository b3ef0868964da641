using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using ValmeVia.Framework.EnumSet;
using Xunit;

// The match from the start, against the server stand-in: the VS screen and the battle with its contacts and clip
// events delivered as the host would, each fighter type, and the rules the fight rests on.
public class BattleTests
{
    const string Knife = "WeaponKnife(Clone)(Clone)";
    const string Mole = "AIRoot/PlayerMoles(Clone)/model/girl/mole";

    [Fact]
    public void TheGuideMatchShowsBothSidesThenHitsBuildTheComboTheMoleLivesThroughTwoAndAKnockoutBringsTheNextFighter()
    {
        using (var game = new StartedGame())
        {
            game.ClickStart();
            game.WaitFor(() => GameObject.Find("LoadingPanel(Clone)") != null, 5f, "the VS screen");
            var aiName = GameObject.Find("LoadingPanel(Clone)").transform.Find("ai/name").GetComponent<UnityEngine.UI.Text>();
            game.WaitFor(() => aiName.text.Length > 0, 6f, "the AI team is drawn");
            string vs = game.Do("screen");
            Assert.Contains("LoadingPanel(Clone)/my/name: " + ValmeVia.Framework.RecordDatas.S.GetNickname(), vs);
            Assert.Contains("LoadingPanel(Clone)/my/cards/c0/icon: image 1001", vs);
            Assert.Matches(@"LoadingPanel\(Clone\)/ai/name: Player\d+", vs);
            Assert.Contains("LoadingPanel(Clone)/ai/cards/c0/icon: image 1004", vs);
            Assert.Contains("LoadingPanel(Clone)/ai/cards/c1/icon: image 1001", vs);
            Assert.Equal("grass", MapManager.S.mapInfo.art);

            // The fight holds on the guide's first bubble until it is clicked.
            game.WaitFor(() => GameManager.S._isGamePause, 6f, "the guide's bubble");
            Assert.Contains("[click] GameRunPanel(Clone)/guide/say", game.Do("screen"));
            Assert.Contains("GameRunPanel(Clone)/guide/hand: image hand", game.Do("click say", "screen"));
            game.Do("swipe 300 300 380 300", "wait 0.6");
            WeaponKnife3D thrown = StartedGame.Thrown().Single();
            Assert.True(thrown._rigidBody.velocity.x > 0f);
            Transform next = GameManager.S._weaponsPlayRoot.GetChild(0);
            Assert.True(next.localPosition.y < 0f);

            BasePlayer mole = GameManager.S._playerAI;
            game.Do("hit " + Knife + " edge " + Mole + "/head");
            Assert.Equal(90, mole._selfProp.curHp);
            Assert.Contains("GameRunPanel(Clone)/top/hpAI/hp: fill 0.60", game.Do("screen"));
            Assert.Equal(1, GameManager.S._player.ComboNum);

            // The mole ducks into another hole (the guide counts the hit) while the next knife rises.
            game.Do("event " + Mole + " AnimEvent 16", "wait 1.2");
            Assert.Equal(0f, next.localPosition.y);
            game.Do("swipe 300 300 380 300", "wait 0.6", "hit " + Knife + " edge " + Mole + "/head");
            Assert.Equal(30, mole._selfProp.curHp);
            Assert.Equal(2, GameManager.S._player.ComboNum);

            // It lives through the second hit and ducks again: both hits counted, the guide shows no bubble.
            Assert.DoesNotContain("guide/say", game.Do("event " + Mole + " AnimEvent 16", "wait 1.5", "screen"));
            Assert.True(Object.FindObjectOfType<GuideTip>().secondHitMole);
            game.Do("swipe 300 300 380 300", "wait 0.6", "hit " + Knife + " edge " + Mole + "/head");
            Assert.Equal(0, mole._selfProp.curHp);

            game.Do("event " + Mole + " ExitDead");
            game.WaitFor(() => GameManager.S._playerAI is PlayerShorts, 8f, "the next AI fighter comes in");
            Assert.Contains("GameRunPanel(Clone)/top/hpAI/hp: fill 1.00", game.Do("wait 1", "screen"));
            Assert.Empty(GameManager.S._playerAIID);
        }
    }

    [Fact]
    public void EachFighterTypeEntersAndThrowsItsOwnWeapon()
    {
        using (var game = LoggedIn())
        {
            foreach (int id in new[] { 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008, 1009, 1010, 1011, 1012 })
            {
                game.Match(id);
                game.Do("wait 1");
                BasePlayer fighter = GameManager.S._player;
                Assert.Equal(Path.GetFileName(DataManager._playerPropertyList[id].prefabPath), fighter.GetType().Name);
                string weapon = Path.GetFileName(DataManager._weaponPropertyList[DataManager._playerPropertyList[id].weaponId].prefabPath);
                game.Do("swipe 300 300 380 300", "wait 0.6");
                List<WeaponKnife3D> thrown = StartedGame.Thrown().Where(w => w._player.transform.IsChildOf(fighter.transform)).ToList();
                Assert.NotEmpty(thrown);
                Assert.All(thrown, w => Assert.StartsWith(weapon + "(Clone)", w.name));
                EndMatch();
            }
        }
    }

    [Fact]
    public void AKnockedOutGhostSplitsIntoCopiesThatShowTheirHitsAndDie()
    {
        using (var game = LoggedIn())
        {
            var ghost = SplitGhost(game);

            // A body hit on a copy shows its number and empties its bar; the end of its death clip takes it away.
            PlayerGhosts copy = ghost._threeChilds[0];
            Contact(game.Throw(), "edge", copy.GetComponentsInChildren<Transform>().First(t => t.CompareTag("body")));
            string hit = game.Do("screen");
            Assert.Contains("GameRunPanel(Clone)/blood(Clone)/bg/critTxt: ", hit);
            Assert.Contains("GameRunPanel(Clone)/top/hpSpecialAI/hp2/hp: fill 0.00", hit);
            Assert.Equal(ObjState.STATE_DEAD, copy.objS);
            Host.SendEvent(copy.GetComponentInChildren<ChildPlayer>().gameObject, "ExitDead", null);
            game.Do("wait 2");
            Assert.True(copy == null);
            Assert.Equal(2, ghost._threeChilds.Count);
        }
    }

    [Fact]
    public void AnEdgeHitDealsTheAttackersDamageTimesThePartsCritAndTheBackBouncesOff()
    {
        using (var game = LoggedIn())
        {
            game.Match(1001);
            game.Do("wait 1");
            BasePlayer ai = GameManager.S._playerAI;
            int damage = GameManager.S._player._selfProp.curDmg, hp = ai._selfProp.curHp;
            foreach (string part in new[] { "leg", "body", "head" })
            {
                WeaponKnife3D knife = game.Throw();
                Transform target = ai.GetComponentsInChildren<Transform>().First(t => t.CompareTag(part));
                Contact(knife, "edge", target);
                int crit = part == "head" ? ai._prop.headCrit : part == "body" ? ai._prop.bodyCrit : ai._prop.legCrit;
                Assert.Equal(Mathf.Max(0, hp - damage * crit), ai._selfProp.curHp);
                hp = ai._selfProp.curHp;
                game.Do("wait 1");
            }

            EndMatch();
            game.Match(1001);
            game.Do("wait 1");
            ai = GameManager.S._playerAI;
            WeaponKnife3D back = game.Throw();
            Contact(back, "edge", ai.GetComponentsInChildren<Transform>().First(t => t.CompareTag("body")));
            Assert.Equal(1, GameManager.S._player.ComboNum);
            hp = ai._selfProp.curHp;
            game.Do("wait 1");
            back = game.Throw();
            Contact(back, "back", ai.GetComponentsInChildren<Transform>().First(t => t.CompareTag("head")));
            game.Do("wait 1");
            Assert.Equal(hp, ai._selfProp.curHp);
            Assert.Equal(0, GameManager.S._player.ComboNum);
            Assert.True(back == null);
        }
    }

    [Fact]
    public void AnAisGunFiresItsThreeBulletsAtTheFighterBelowItsBarrelAndABulletsEdgeTakesItsDamage()
    {
        using (var game = LoggedIn())
        {
            game.Match(new[] { 1002 }, 1001);
            BasePlayer me = GameManager.S._player, dog = GameManager.S._playerAI;
            game.WaitFor(() => dog.objS == ObjState.STATE_ATTACK_STANDBY, 5f, "the dog's attack");
            // Its attack clip ends and it throws; the gun is held over the player's fighter, barrel down, and its roll
            // lets it fire.
            dog._selfProp.injuryExtra = 100;
            game.Do("event AIRoot/PlayerDog(Clone)/model AnimEvent 7");
            WeaponGun gun = StartedGame.Roots().Select(go => go.GetComponent<WeaponGun>()).Single(w => w != null && w._player == dog);
            gun._rigidBody.isKinematic = true;
            gun.transform.position = me.transform.position + Vector3.up * 30f;
            gun.transform.rotation = Quaternion.identity;
            Host.SendEvent(gun.gameObject, "SeparateEmission", null);
            game.Do("wait 0.2");
            Assert.Equal(3, StartedGame.Roots().Count(go => go.activeSelf && go.GetComponent<WeaponBullet>() != null));

            int hp = me._selfProp.curHp;
            game.Do("hit WeaponBullet(Clone)(Clone) edge PlayerRoot/PlayerShorts(Clone)/model/body");
            Assert.Equal(hp - dog._selfProp.curDmg * me._prop.bodyCrit, me._selfProp.curHp);
        }
    }

    [Fact]
    public void AfterTheRampageTimeBothLoseAShareOfTheirHpEachSecondAndTimeOutCountsTheFightersLeft()
    {
        using (var game = LoggedIn())
        {
            game.Match(1001, 1002, 1003);
            game.Do("wait 1");
            GameManager manager = GameManager.S;
            BasePlayer me = manager._player, ai = manager._playerAI;
            int myHp = me._selfProp.curHp, aiHp = ai._selfProp.curHp;
            manager._leftTime = manager.TIME_RAMPAGE + 0.5f;
            game.Do("wait 0.4");
            Assert.Equal(myHp, me._selfProp.curHp);
            game.WaitFor(() => me._selfProp.curHp < myHp, 2f, "the rampage's first tick");
            game.Do("wait 2.1");
            // Three ticks so far, one a second, each RAMPAGE_DMG percent of the maximum.
            Assert.Equal(myHp - 3 * Mathf.CeilToInt(manager.RAMPAGE_DMG * me._selfProp.curMaxHp / 100f), me._selfProp.curHp);
            Assert.Equal(aiHp - 3 * Mathf.CeilToInt(manager.RAMPAGE_DMG * ai._selfProp.curMaxHp / 100f), ai._selfProp.curHp);

            // Two waiting fighters a side: a draw.
            manager._leftTime = 0.1f;
            game.Do("wait 0.5");
            Assert.Equal("draw", manager.gameOverState);
            EndMatch();

            // The player has more: a win, the AI goes.
            game.Match(1001, 1002, 1003);
            game.Do("wait 1");
            manager._playerAIID.Clear();
            manager._leftTime = 0.1f;
            game.Do("wait 0.5");
            Assert.Equal("win", manager.gameOverState);
            Assert.Equal(ObjState.STATE_WIN, manager._player.objS);
            Assert.Null(manager._playerAI);
            EndMatch();

            // The AI has more: a loss, the player goes.
            game.Match(1001);
            game.Do("wait 1");
            manager._leftTime = 0.1f;
            game.Do("wait 0.5");
            Assert.Equal("fail", manager.gameOverState);
            Assert.Null(manager._player);
        }
    }

    // A player whose guide is done and who has signed in today, in the lobby.
    static StartedGame LoggedIn()
    {
        var game = StartedGame.Lobby(1, 2);
        // The fights need no server: their frames run as fast as they can.
        Host.paced = false;
        return game;
    }

    // Where the game over panel leads: back to the menu, the match's panels closed.
    static void EndMatch()
    {
        GameManager.S.BackToMenu();
        foreach (string panel in new[] { "GameOverPanel(Clone)", "GameRunPanel(Clone)", "LoadingPanel(Clone)" })
            if (GameObject.Find(panel) != null) UIManager.S.PopPanel();
    }

    // The AI's next fighter is the ghost; head hits knock out the first, then the ghost, which splits into its copies.
    static PlayerGhosts SplitGhost(StartedGame game)
    {
        game.Match(1001);
        game.Do("wait 1");
        GameManager.S._playerAIID[0] = 1011;
        KnockOut(game);
        game.WaitFor(() => GameManager.S._playerAI is PlayerGhosts, 8f, "the ghost comes in");
        var ghost = (PlayerGhosts)GameManager.S._playerAI;
        game.Do("wait 1");
        KnockOut(game);
        game.WaitFor(() => ghost._threeChilds.Count == 3, 3f, "the copies");
        game.Do("wait 1.5");
        return ghost;
    }

    // Head hits until the AI's fighter is down, then the end of its death clip.
    static void KnockOut(StartedGame game)
    {
        BasePlayer ai = GameManager.S._playerAI;
        while (ai._selfProp.curHp > 0)
        {
            Contact(game.Throw(), "edge", ai.GetComponentsInChildren<Transform>().First(t => t.CompareTag("head")));
            game.Do("wait 1");
        }
        Host.SendEvent(ai.GetComponentInChildren<ChildPlayer>().gameObject, "ExitDead", null);
    }

    // The knife's part meets the fighter's collider.
    static void Contact(WeaponKnife3D knife, string part, Transform target)
    {
        Collider own = knife.transform.Find(part).GetComponent<Collider>();
        Host.SendEvent(knife.gameObject, "OnCollisionEnter", new Collision(target.GetComponent<Collider>(), new ContactPoint(own.transform.position, own)));
    }

    [Fact]
    public void TheBackCardTakesTheFrontCardsPlaceOnASwitchAndIsBackInItsOwnForTheNextMatch()
    {
        using (var game = LoggedIn())
        {
            game.Match(new[] { 1001, 1002, 1003 }, 1001);
            game.Do("wait 1");
            // The front card sits higher than the back one.
            Transform cards = GameObject.Find("GameRunPanel(Clone)").transform.Find("iconsAI/root");
            Transform front = cards.Find("ani1"), back = cards.Find("ani2");
            Vector3 home = back.localPosition;
            front.localPosition = home + Vector3.up * 40f;
            KnockOut(game);
            game.WaitFor(() => back.localPosition == front.localPosition, 5f, "the switch");
            EndMatch();
            Assert.Equal(home, back.localPosition);
        }
    }

    [Fact]
    public void AThrowThatHitsTheOpponentsHeadBodyOrLegIsNotCountedAsAMiss()
    {
        using (var game = LoggedIn())
        {
            game.Match(new[] { 1001 }, 1001);
            BasePlayer me = GameManager.S._player, ai = GameManager.S._playerAI;
            foreach (string part in new[] { "leg", "body", "head" })
            {
                // The AI's attack clip ends and it throws; its knife meets the player's fighter, and
                // the AI's clip goes back to stand.
                game.WaitFor(() => ai.objS == ObjState.STATE_ATTACK_STANDBY, 10f, "the AI's attack");
                int misses = ai.alwaysUnHit;
                game.Do("event AIRoot/PlayerShorts(Clone)/model AnimEvent 7");
                WeaponKnife3D knife = null;
                game.WaitFor(() => (knife = StartedGame.Thrown().FirstOrDefault(w => w._player == ai)) != null, 2f, "the AI's throw");
                Contact(knife, "edge", me.GetComponentsInChildren<Transform>().First(t => t.CompareTag(part)));
                Assert.Equal(misses, ai.alwaysUnHit);
                game.Do("event AIRoot/PlayerShorts(Clone)/model AnimEvent 2");
            }
        }
    }

    [Fact]
    public void AGhostsCopiesDownOneRightAfterTheOtherLeaveItsParentArmedForTheLastCopy()
    {
        using (var game = LoggedIn())
        {
            var ghost = SplitGhost(game);

            // A leg hit hurts the second copy, and the parent with it; the first copy goes down, and the second
            // before the first's death is reported.
            PlayerGhosts first = ghost._threeChilds[0], second = ghost._threeChilds[1];
            Contact(game.Throw(), "edge", second.GetComponentsInChildren<Transform>().First(t => t.CompareTag("leg")));
            game.Do("wait 1");
            Contact(game.Throw(), "edge", first.GetComponentsInChildren<Transform>().First(t => t.CompareTag("head")));
            game.Do("wait 0.5");
            Host.SendEvent(first.GetComponentInChildren<ChildPlayer>().gameObject, "ExitDead", null);
            Contact(game.Throw(), "edge", second.GetComponentsInChildren<Transform>().First(t => t.CompareTag("head")));
            game.Do("wait 1");
            Assert.Equal(2, ghost._threeChilds.Count);
            Assert.NotEqual(ObjState.STATE_DEAD, ghost.objS);
            Assert.True(ghost._weapon != null || ghost._weaponNext != null);

            // The last copy's fall is the ghost's: it goes and the AI's next fighter comes in.
            Host.SendEvent(second.GetComponentInChildren<ChildPlayer>().gameObject, "ExitDead", null);
            game.Do("wait 1.5");
            PlayerGhosts last = ghost._threeChilds.Single();
            Contact(game.Throw(), "edge", last.GetComponentsInChildren<Transform>().First(t => t.CompareTag("head")));
            Host.SendEvent(last.GetComponentInChildren<ChildPlayer>().gameObject, "ExitDead", null);
            game.WaitFor(() => ghost == null && GameManager.S._playerAI != null, 3f, "the AI's next fighter");
        }
    }

    [Fact]
    public void ABirdGroupThrowsAgainOnlyOnceEveryBirdHasItsNextShuriken()
    {
        using (var game = LoggedIn())
        {
            // The AI's up bird ends its attack clip and throws, the mid one half a second later: once the up bird has
            // its next shuriken the group still waits for the mid one's.
            game.Match(new[] { 1012 }, 1001);
            var ai = (PlayerBird)GameManager.S._playerAI;
            // One delayed attack at a time: the group waits in standby until it comes.
            game.WaitFor(() => ai.objS == ObjState.STATE_AI_STANDBY, 2f, "the birds wait to attack");
            game.WaitFor(() => ai._upBird.objS == ObjState.STATE_ATTACK_STANDBY, 6f, "the birds' attack");
            game.Do("event AIRoot/PlayerBird(Clone)/" + ai._upBird.name + "/move/model AnimEvent 7", "wait 0.5");
            game.Do("event AIRoot/PlayerBird(Clone)/" + ai._midBird.name + "/move/model AnimEvent 7", "wait 0.7");
            Assert.True(ai._upBird._selfProp.atkSwitch);
            Assert.False(ai._selfProp.atkSwitch);
            game.Do("wait 0.5");
            Assert.True(ai._selfProp.atkSwitch);
            EndMatch();

            // The player's mid bird reloads in 3 s: a throw while only the other two have theirs throws nothing.
            game.Match(1012);
            game.Do("wait 1");
            var birds = (PlayerBird)GameManager.S._player;
            birds._midBird._prop.atkCD = 3;
            System.Func<int> thrown = () => StartedGame.Roots().Count(go => go.GetComponent<WeaponKnife3D>() != null && go.GetComponent<WeaponKnife3D>()._player.transform.IsChildOf(birds.transform));
            game.Do("swipe 300 300 380 300");
            Assert.Equal(3, thrown());
            game.Do("wait 1.2", "swipe 300 300 380 300");
            Assert.Equal(0, thrown());
            game.Do("wait 2", "swipe 300 300 380 300");
            Assert.Equal(3, thrown());
        }
    }

    [Fact]
    public void TheAisDwarfsWaitInStandbyForTheirAttackAndAgainAfterEachThrow()
    {
        using (var game = LoggedIn())
        {
            game.Match(new[] { 1010 }, 1001);
            var dwarfs = (PlayerDwarf)GameManager.S._playerAI;
            // One delayed attack at a time: the leader and its members wait in standby until it comes.
            game.WaitFor(() => dwarfs.objS == ObjState.STATE_AI_STANDBY, 2f, "the dwarfs wait to attack");
            Assert.Equal(ObjState.STATE_AI_STANDBY, dwarfs._purpleDwarf.objS);
            game.WaitFor(() => dwarfs.objS == ObjState.STATE_ATTACK_STANDBY, 4.5f, "the dwarfs' attack");

            // The leader's clip throws and ends; once its knife is back the next attack waits in standby.
            game.Do("event AIRoot/PlayerDwarf(Clone)/model AnimEvent 7", "wait 0.6");
            Assert.Single(StartedGame.Thrown(), w => w._player == dwarfs);
            game.Do("event AIRoot/PlayerDwarf(Clone)/model AnimEvent 2");
            game.WaitFor(() => dwarfs.objS == ObjState.STATE_AI_STANDBY, 2f, "the next attack waits");
        }
    }
}
