/*
 * These tests read DataManager's static tables and the RecordDatas.S player record, which the
 * "game" collection shares across tests. A test that changes the record, such as a role level,
 * puts the value back. Table sizes are checked against the config text files under the host's
 * resources path, so a loader that stops at a bad row fails here.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KnifeClientProto;
using KnifeCommonProto;
using Observers;
using UnityEngine;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using Xunit;

// DataManager's tables and RecordDatas' player record, as the game joins them.
[Collection("game")]
public class DataTests
{
    /// <summary>
    /// Counts the data rows of a config table, skipping the header line. Windows line ends are
    /// trimmed first, and any line of minLength characters or fewer is not counted, so blank or
    /// near-empty trailing lines are ignored.
    /// </summary>
    static int Rows(string table, int minLength = 3)
    {
        string[] lines = File.ReadAllText(Path.Combine(Host.resourcesPath, "ConfigFile", table + ".txt")).Split('\n');
        return lines.Skip(1).Count(l => l.TrimEnd('\r').Length > minLength);
    }

    [Fact]
    public void EveryTableLoadsWhole()
    {
        var loaded = new Dictionary<string, int>
        {
            { "Music", DataManager._audioList.Count },
            { "Player", DataManager._playerPropertyList.Count },
            { "CharactersUpGrade", DataManager._addPropertyList.Values.Sum(d => d.Count) },
            { "Action", DataManager._actionPropertyList.Values.Sum(d => d.Count) },
            { "Weapon", DataManager._weaponPropertyList.Count },
            { "StallMatch", DataManager._stallPropertyList.Count },
            { "Item", DataManager._itemPropertyList.Count },
            { "LevelUp", DataManager._roleUpgradePropertyList.Count },
            { "Map", DataManager._mapInfoPropertyList.Count },
            { "BattleMap", DataManager._mapPropertyList.Count },
            { "Activity", DataManager._activityPropertyList.Count },
            { "Mission", DataManager._missionPropertyList.Count },
            { "LanguageChancelate", DataManager._lanList.Count },
            { "Unlock", DataManager._cupUnlockList.Count },
        };
        foreach (KeyValuePair<string, int> table in loaded)
        {
            Assert.True(table.Value > 0, table.Key + " is empty");
            // StallMatch is counted with a minLength of 10, so its rows of ten characters or fewer
            // are not expected in the loaded table.
            Assert.True(Rows(table.Key, table.Key == "StallMatch" ? 10 : 3) == table.Value, table.Key + " stopped early");
        }
    }

    [Fact]
    public void TheStallFollowsTheCupsAndAStreakShiftsTheAiActionRow()
    {
        // A battle end adds its cups and replaces the streaks.
        RecordDatas.S.UpdatePlayerData(new ServerReward(RewardState.GAMEOVER, 101, null, null, 150 - RecordDatas.S.GetCupNum(), 0, 0));
        StallProperty stall = DataManager.S.GetMatchStall(RecordDatas.S.GetCupNum());
        // Two checks show that cupArea is an exclusive upper bound. 199 cups still match the stall
        // whose cupArea is 200, while 200 cups move on to the next stall.
        Assert.Equal(200, stall.cupArea);
        Assert.Same(stall, DataManager.S.GetMatchStall(stall.cupArea - 1));
        Assert.NotSame(stall, DataManager.S.GetMatchStall(stall.cupArea));

        ActionProperty plain = DataManager.S.GetMatchAction(1001, stall.stallId);
        Assert.Equal(stall.stallId, plain.stallId);
        // GameManager turns six wins in a row into an action offset of 6 - 3 - 1 = 2, and a long loss streak into a
        // negative one; the row is clamped to the role's stalls.
        Assert.Equal(stall.stallId + 2, DataManager.S.GetMatchAction(1001, stall.stallId, 2).stallId);
        // An offset of -10 is clamped to the first row, and +10 to the role's last row, which is
        // the size of its action table.
        Assert.Equal(1, DataManager.S.GetMatchAction(1001, stall.stallId, -10).stallId);
        Assert.Equal(DataManager._actionPropertyList[1001].Count, DataManager.S.GetMatchAction(1001, stall.stallId, 10).stallId);
    }

    [Fact]
    public void ALevelUpCostsTheNextLevelsCoinsAndShowsItsFragments()
    {
        int level = RecordDatas.S.GetRoleLevel(1001);
        Dictionary<int, int> next = DataManager.S.GetRoleLevelUpItems(1001, level + 1);
        // The coin price for a level-up is the count of item 10001 in the next level's row.
        Assert.Equal(next[10001], RecordDatas.S.GetRoleLevelUpCoin(1001));
        // Progress is the pair of held fragments of item 1001 and the count the next level needs.
        Assert.Equal(new[] { RecordDatas.S.GetItemCount(1001), next[1001] }, RecordDatas.S.GetRoleLevelUpProgress(1001));

        RecordDatas.S.SetRoleLevel(1001, 10);
        // At level 10 the price comes from level 10's own row rather than a level 11 row.
        Assert.Equal(DataManager.S.GetRoleLevelUpItems(1001, 10)[10001], RecordDatas.S.GetRoleLevelUpCoin(1001));
        RecordDatas.S.SetRoleLevel(1001, level);
        // A role not held has no price.
        Assert.Equal(999, RecordDatas.S.GetRoleLevelUpCoin(1012));
    }

    [Fact]
    public void ARoleTheServerAddsIsOwnedAndMarkedNew()
    {
        Assert.False(RecordDatas.S.HasRole(1011));
        var notice = new SCNotifyAddRole_0x3011();
        notice.roles.Add(new Role { roleID = 1011, level = 1 });
        // The server notice is routed through the Facade under the string form of its message id,
        // as the network layer delivers it.
        Facade.Instance.SendNotification(MessageID.ID_SC_NotifyAddRole.ToString(), notice);
        Assert.True(RecordDatas.S.HasRole(1011));
        Assert.True(RecordDatas.S.IsNewRole(1011));
    }

    [Fact]
    public void CupsFromTheLastStallsAreaOnMatchItAndAClonesGroupsAreItsOwn()
    {
        StallProperty last = DataManager._stallPropertyList[DataManager._stallPropertyList.Count];
        // Unlike the middle stall above, cups equal to the last stall's cupArea still match it,
        // because no later stall exists. The stall table is keyed 1 to Count, so key Count is the
        // last one.
        Assert.Same(last, DataManager.S.GetMatchStall(last.cupArea));

        // GameManager clones a ghost's table row; clearing the clone leaves the row's group ids.
        PlayerProperty row = DataManager._playerPropertyList.Values.First(p => p.groupID.Count > 0);
        int groups = row.groupID.Count;
        var clone = new PlayerProperty();
        PlayerProperty.DataClone(row, ref clone);
        clone.DataClear();
        // The clone gets its own group id list, so clearing it leaves the table row's list
        // unchanged.
        Assert.Equal(groups, row.groupID.Count);
    }

    [Fact]
    public void APlayersSavedConfigLoadsBack()
    {
        // The config is saved under key 7, and the three values come back in order through the out
        // parameters.
        RecordDatas.S.SavePlayerConfig(7, 12, 3, 5);
        int lv, award, zoneBit;
        RecordDatas.S.GetPlayerConfig(7, out lv, out award, out zoneBit);
        Assert.Equal(new[] { 12, 3, 5 }, new[] { lv, award, zoneBit });
    }
}
