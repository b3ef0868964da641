// Stand-in for the game servers: each account's player, kept in a file, and the answer to each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProtoBuf;
using KnifeClientProto;
using KnifeCommonProto;
using KnifeKeyProto;
using KnifeLogin;

namespace GameServer
{
    public class Session
    {
        public Player player;
    }

    public class Player
    {
        public uint userID;
        public string account;
        // The player's record, in the shape the 0x3000 reply sends it.
        public SCLoginTown_0x3000 data = new SCLoginTown_0x3000();
        // End of the player's current day; the daily counts reset once it has passed.
        public uint dayEnd;
        // A shown reward waiting for its claim, by claim request id (0x3005, 0x3013, 0x3014, 0x3024): its items and roles.
        public Dictionary<uint, List<Item>> pending = new Dictionary<uint, List<Item>>();
        public Dictionary<uint, List<Role>> pendingRoles = new Dictionary<uint, List<Role>>();
        public uint battleBox;
        // The special mode gifts by mode id.
        public Dictionary<uint, SCGetSpecailModeGift_0x3022> gifts = new Dictionary<uint, SCGetSpecailModeGift_0x3022>();
    }

    // What the players' file keeps: each account's player and the next user id.
    public class Players
    {
        public Dictionary<string, Player> accounts = new Dictionary<string, Player>();
        public uint nextUserID = 10001;
    }

    /// <summary>
    /// The rules. Each request gets its reply first, then the pushes of what else changed: 0x3009 per
    /// changed task slot, 0x3011 with roles unlocked, 0x3007 with changed keys.
    /// </summary>
    public class Game
    {
        private const uint Coin = 10001;
        private const uint StartCoins = 1000;
        private const uint WinCups = 10;
        private const uint LoseCups = 5;
        private const uint MaxLevel = 10;
        private const uint GoldByAdve = 100;
        private const uint GoldByAdveLimit = 5;
        private static readonly uint[] KillGoals = { 3, 6, 12, 18 };
        // A refusal's reason, the language id of the text the client shows.
        private const uint NotValid = 501;
        private const uint NoCoins = 502;
        private const uint NoFragments = 503;
        private const uint TopLevel = 504;
        private const uint Claimed = 505;
        // { id, boxId, winTimes } of each special mode's gifts; a gift's key is 10300 + 10 * mode + id.
        private static readonly uint[][] ModeGifts = { new uint[] { 1, 101, 1 }, new uint[] { 2, 102, 3 }, new uint[] { 3, 103, 5 } };
        private static readonly Key[] DailyKeys = { Key.KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD, Key.KEY_RESET_ACTIVITY_NUM,
            Key.KEY_GOLD_BOX_DOUBLE_NUM_WHEN_BATTLE_END, Key.KEY_DIAMONDS_BOX_DOUBLE_NUM_WHEN_BATTLE_END };
        // GameConfigName id -> value (roundTime, pinMingTime, pinMingPercentDmg, zhongJiTime, zhongJiPercentDmg,
        // dianJuTime, dianJuPercentDmg, dianJuBaseDmg, dianJuUnlockCups).
        private static readonly uint[] Configs = { 0, 150, 60, 10, 10, 10, 90, 10, 10, 50 };

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate };

        private readonly Server _server;
        private readonly Tables _tables;
        private readonly string _file;
        private readonly Players _players = new Players();
        private string _saved;

        private List<IExtensible> _out;
        private readonly List<KeyValue> _keys = new List<KeyValue>();
        private readonly List<RandActivity> _tasks = new List<RandActivity>();
        private readonly List<Role> _roles = new List<Role>();

        // The players are read from file, when there is one, and written back to it by Save.
        public Game(Server server, Tables tables, string file)
        {
            _server = server;
            _tables = tables;
            _file = file;
            if (File.Exists(file))
                _players = JsonSerializer.Deserialize<Players>(File.ReadAllText(file), Json);
        }

        // Writes the players to the file when a request has changed them.
        public void Save()
        {
            if (_file == null)
                return;
            string json = JsonSerializer.Serialize(_players, Json);
            if (json != _saved)
                File.WriteAllText(_file, json);
            _saved = json;
        }

        public List<IExtensible> Handle(Session session, IExtensible request)
        {
            _out = new List<IExtensible>();
            _keys.Clear();
            _tasks.Clear();
            _roles.Clear();
            uint now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Player p = session.player;

            switch (request)
            {
                case CSGetUserIDByAccount_0x0201 r:
                    Player player;
                    if (!_players.accounts.TryGetValue(r.account, out player))
                        player = NewPlayer(r.account);
                    _out.Add(new SCGetUserIDByAccount_0x0201 { userID = player.userID });
                    return _out;
                case CSGetTownServerInfo_0x0202 _:
                    _out.Add(new SCGetTownServerInfo_0x0202 { server_ip = "127.0.0.1", server_port = (uint)_server.TownPort });
                    return _out;
                case CSGetClinetVersion_0x203 _:
                    _out.Add(new SCGetClinetVersion_0x203 { version = _server.Version, needUpdate = _server.ForceUpdate ? 1u : 0u, address = _server.UpdateAddress, serverTime = now });
                    return _out;
                case CSLoginTown_0x3000 r:
                    if (!_players.accounts.TryGetValue(r.account, out p))
                        p = NewPlayer(r.account);
                    session.player = p;
                    DayRoll(p, r.dayEndTime, now);
                    // The record itself carries what the day roll changed.
                    _out.Add(p.data);
                    return _out;
            }

            // Game server requests need a logged-in player.
            if (p == null)
                return _out;
            SCLoginTown_0x3000 d = p.data;

            switch (request)
            {
                case CSRoleLevelUp_0x3001 r:
                {
                    Role role = d.roles.Find(o => o.roleID == r.roleID);
                    Dictionary<int, int> cost = null;
                    if (role != null && role.level < MaxLevel)
                        _tables.levelUp.TryGetValue(r.roleID + "_" + (role.level + 1), out cost);
                    // The first item short of the price, the coins before the fragments.
                    KeyValuePair<int, int> lacking = cost == null ? default : cost.FirstOrDefault(kv => Count(p, (uint)kv.Key) < kv.Value);
                    if (cost == null || lacking.Value > 0)
                    {
                        Error(0x3001, role != null && role.level >= MaxLevel ? TopLevel : cost == null ? NotValid : lacking.Key == Coin ? NoCoins : NoFragments);
                        break;
                    }
                    role.level++;
                    SCRoleLevelUp_0x3001 sc = new SCRoleLevelUp_0x3001 { roleID = role.roleID, level = role.level };
                    foreach (KeyValuePair<int, int> kv in cost)
                    {
                        d.items.Find(o => o.itemID == kv.Key).count -= (uint)kv.Value;
                        sc.delItems.Add(new Item { itemID = (uint)kv.Key, count = (uint)kv.Value });
                    }
                    _out.Add(sc);
                    break;
                }
                case CSBattleEnd_0x3002 r:
                    BattleEnd(p, r);
                    break;
                case CSSetRoleGroup_0x3003 r:
                {
                    foreach (Role role in d.roles)
                    {
                        if (role.roleGroup == r.group)
                        {
                            role.roleGroup = 0;
                            role.groupIndex = 0;
                        }
                    }
                    SCSetRoleGroup_0x3003 sc = new SCSetRoleGroup_0x3003 { group = r.group };
                    foreach (RoleGroup slot in r.roleIds)
                    {
                        Role role = d.roles.Find(o => o.roleID == slot.roleID);
                        if (role == null || slot.index < 1 || slot.index > 3)
                            continue;
                        role.roleGroup = r.group;
                        role.groupIndex = slot.index;
                        sc.roleIds.Add(new RoleGroup { index = slot.index, roleID = slot.roleID });
                    }
                    _out.Add(sc);
                    break;
                }
                case CSAddItemAndRole_0x3004 r:
                {
                    SCAddItemAndRole_0x3004 sc = new SCAddItemAndRole_0x3004();
                    foreach (Role role in r.addRoles)
                    {
                        if (d.roles.Find(o => o.roleID == role.roleID) == null)
                            sc.addRoles.Add(AddRole(p, role.roleID, false));
                    }
                    sc.addItems.AddRange(Copy(r.addItems, 1));
                    _out.Add(sc);
                    AddItems(p, r.addItems);
                    break;
                }
                case CSGetBattleGift_0x3005 r:
                {
                    SCGetBattleGift_0x3005 sc = new SCGetBattleGift_0x3005();
                    sc.items.AddRange(Claim(p, 0x3005, r.coeff, sc.roles));
                    // Doubling the gold or diamond box is counted per day.
                    if (sc.items.Count > 0 && r.coeff > 1 && p.battleBox == 102)
                        Add(p, (uint)Key.KEY_GOLD_BOX_DOUBLE_NUM_WHEN_BATTLE_END, 1);
                    else if (sc.items.Count > 0 && r.coeff > 1 && p.battleBox == 103)
                        Add(p, (uint)Key.KEY_DIAMONDS_BOX_DOUBLE_NUM_WHEN_BATTLE_END, 1);
                    _out.Add(sc);
                    break;
                }
                case CSSetActivity_0x3008 r:
                {
                    SCSetActivity_0x3008 sc = new SCSetActivity_0x3008();
                    sc.items.AddRange(SetActivity(p, r.id, now));
                    _out.Add(sc);
                    break;
                }
                case CSResetActivity_0x3009 r:
                {
                    RandActivity task = d.activity.Find(o => o.pos == r.pos);
                    if (task == null)
                    {
                        Error(0x3009, NotValid);
                        break;
                    }
                    task.id = NextMission(p, task.id);
                    task.value = 0;
                    task.downTime = 0;
                    _out.Add(new SCResetActivity_0x3009 { activity = Copy(task) });
                    Add(p, (uint)Key.KEY_RESET_ACTIVITY_NUM, 1);
                    break;
                }
                case CSGetActivityReward_0x3010 r:
                {
                    // A finished task pays its box; the slot then waits for the end of the day.
                    RandActivity task = d.activity.Find(o => o.pos == r.pos);
                    int[] mission = null;
                    if (task != null)
                        _tables.missions.TryGetValue((int)task.id, out mission);
                    if (mission == null || task.downTime != 0 || task.value < mission[0])
                    {
                        Error(0x3010, mission != null && task.downTime != 0 ? Claimed : NotValid);
                        break;
                    }
                    task.downTime = p.dayEnd > now ? p.dayEnd : now + 86400;
                    SCGetActivityReward_0x3010 sc = new SCGetActivityReward_0x3010();
                    sc.items.AddRange(Show(p, 0x3014, Box(p, (uint)mission[1], 0, sc.roles), sc.roles));
                    _out.Add(sc);
                    _tasks.Add(task);
                    break;
                }
                case CSAddCountDownTaskRandReward_0x3013 r:
                {
                    SCAddCountDownTaskRandReward_0x3013 sc = new SCAddCountDownTaskRandReward_0x3013();
                    sc.items.AddRange(Claim(p, 0x3013, r.coeff, sc.roles));
                    _out.Add(sc);
                    break;
                }
                case CSAddActivityReward_0x3014 r:
                {
                    SCAddActivityReward_0x3014 sc = new SCAddActivityReward_0x3014();
                    sc.items.AddRange(Claim(p, 0x3014, r.coeff, sc.roles));
                    _out.Add(sc);
                    break;
                }
                case CSHeartBeat_0x3015 r:
                    _out.Add(new SCHeartBeat_0x3015 { time = now });
                    DayRoll(p, r.dayEndTime, now);
                    break;
                case CSAddAdveNum_0x3016 r:
                    Add(p, (uint)Key.KEY_SEE_ADVER_NUM, r.addNum);
                    break;
                case CSUnlockPlayerByAdve_0x3017 r:
                {
                    // Each ad raises the role's ad key (Player adKey); at its adUnlockNum the role is unlocked.
                    int[] role;
                    if (_tables.roles.TryGetValue((int)r.roleID, out role) && role[2] > 0 && d.roles.Find(o => o.roleID == r.roleID) == null)
                    {
                        Add(p, (uint)role[3], 1);
                        if (Value(p, (uint)role[3]) >= role[2])
                            AddRole(p, r.roleID, true);
                    }
                    _out.Add(new SCUnlockPlayerByAdve_0x3017());
                    break;
                }
                case CSGetGoldByAdve_0x3018 _:
                {
                    Add(p, (uint)Key.KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD, 1);
                    Item gold = new Item { itemID = Coin, count = Value(p, (uint)Key.KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD) <= GoldByAdveLimit ? GoldByAdve : 0 };
                    _out.Add(new SCGetGoldByAdve_0x3018 { golds = gold });
                    AddItems(p, new List<Item> { gold });
                    break;
                }
                case CSClientSetKeyValue_0x3020 r:
                    Set(p, r.key, r.value, now);
                    break;
                case CSGetKillPlayerTaskReward_0x3021 _:
                {
                    // Kill task stage s (0..3) pays box 101 or 102 once KillGoals[s] kills are counted.
                    uint state = Value(p, (uint)Key.KEY_KILL_PLAYER_TASK_KILL_STATE);
                    if (state >= KillGoals.Length || Value(p, (uint)Key.KEY_KILL_PLAYER_TASK_KILL_NUM) < KillGoals[state])
                    {
                        Error(0x3021, state >= KillGoals.Length ? Claimed : NotValid);
                        break;
                    }
                    SCGetKillPlayerTaskReward_0x3021 sc = new SCGetKillPlayerTaskReward_0x3021();
                    sc.items.AddRange(Show(p, 0x3013, Box(p, state < 2 ? 101u : 102u, 0, sc.roles), sc.roles));
                    _out.Add(sc);
                    Set(p, (uint)Key.KEY_KILL_PLAYER_TASK_KILL_STATE, state + 1, now);
                    Set(p, (uint)Key.KEY_KILL_PLAYER_TASK_KILL_NUM, 0, now);
                    break;
                }
                case CSGetSpecailModeGift_0x3022 r:
                {
                    SCGetSpecailModeGift_0x3022 sc;
                    if (!p.gifts.TryGetValue(r.modeID, out sc))
                    {
                        sc = new SCGetSpecailModeGift_0x3022();
                        foreach (uint[] g in ModeGifts)
                            sc.gifts.Add(new SpecailModeGift { id = g[0], boxId = g[1], winTimes = g[2], keyId = 10300 + 10 * r.modeID + g[0] });
                        p.gifts[r.modeID] = sc;
                    }
                    _out.Add(sc);
                    break;
                }
                case CSGetSpecailModeReward_0x3023 r:
                {
                    SCGetSpecailModeGift_0x3022 mode;
                    SpecailModeGift gift = p.gifts.TryGetValue(r.modeId, out mode) ? mode.gifts.Find(o => o.id == r.id) : null;
                    if (gift == null || Value(p, (uint)Key.KEY_ELECTRIC_SAW_WIN_TIMES) < gift.winTimes || Value(p, gift.keyId) != 0)
                    {
                        Error(0x3023, gift != null && Value(p, gift.keyId) != 0 ? Claimed : NotValid);
                        break;
                    }
                    SCGetSpecailModeReward_0x3023 sc = new SCGetSpecailModeReward_0x3023();
                    sc.items.AddRange(Show(p, 0x3024, Box(p, gift.boxId, 0, sc.roles), sc.roles));
                    _out.Add(sc);
                    Set(p, gift.keyId, 1, now);
                    break;
                }
                case CSGetSpecailModeDoubleReward_0x3024 r:
                {
                    SCGetSpecailModeDoubleReward_0x3024 sc = new SCGetSpecailModeDoubleReward_0x3024();
                    sc.items.AddRange(Claim(p, 0x3024, r.coeff, sc.roles));
                    _out.Add(sc);
                    break;
                }
                case CSGetClientGameConfig_0x3025 _:
                {
                    SCGetClientGameConfig_0x3025 sc = new SCGetClientGameConfig_0x3025();
                    for (uint id = 1; id < Configs.Length; id++)
                        sc.configs.Add(new GameConfig { id = id, value = Configs[id] });
                    _out.Add(sc);
                    break;
                }
            }

            foreach (RandActivity task in _tasks.Distinct())
                _out.Add(new SCResetActivity_0x3009 { activity = Copy(task) });
            if (_roles.Count > 0)
            {
                SCNotifyAddRole_0x3011 added = new SCNotifyAddRole_0x3011();
                added.roles.AddRange(_roles);
                _out.Add(added);
            }
            if (_keys.Count > 0)
            {
                SCNotifyKeyValues_0x3007 keys = new SCNotifyKeyValues_0x3007();
                foreach (KeyValue kv in _keys)
                    keys.keyValues.Add(new KeyValue { id = kv.id, value = kv.value, startTime = kv.startTime, endTime = kv.endTime });
                _out.Add(keys);
            }
            return _out;
        }

        /// <summary>
        /// PVP moves the cups and streaks (win +10 cups, loss -5, a draw ends both streaks) and shows a
        /// box: 103 from the fifth win in a row, 102 from the third, else 101, with the match's combo
        /// gold; kills count for the kill task, and cups unlock the Unlock table's roles. The special
        /// mode only counts its wins. Both advance the timed tasks: wins, fighters defeated, headshots,
        /// wins with fighters standing, and (PVP only) cup wins with fighters standing.
        /// </summary>
        private void BattleEnd(Player p, CSBattleEnd_0x3002 r)
        {
            SCLoginTown_0x3000 d = p.data;
            SCBattleEnd_0x3002 sc = new SCBattleEnd_0x3002 { boxType = 101 };
            Advance(p, 1, r.win ? 1u : 0u, 0);
            Advance(p, 2, r.killRoleNum, 0);
            Advance(p, 3, r.headShot, 0);
            Advance(p, 9, r.win ? 1u : 0u, r.aliveRoleNum);
            if (r.gameMode == 2)
            {
                if (r.win)
                    Add(p, (uint)Key.KEY_ELECTRIC_SAW_WIN_TIMES, 1);
            }
            else
            {
                if (r.draw)
                {
                    d.conWins = 0;
                    d.conFails = 0;
                }
                else if (r.win)
                {
                    d.capNum += WinCups;
                    d.conWins++;
                    d.conFails = 0;
                    sc.boxType = d.conWins >= 5 ? 103u : d.conWins >= 3 ? 102u : 101u;
                }
                else
                {
                    d.capNum -= Math.Min(d.capNum, LoseCups);
                    d.conFails++;
                    d.conWins = 0;
                }
                p.battleBox = sc.boxType;
                sc.items.AddRange(Show(p, 0x3005, Box(p, sc.boxType, r.comboGolds, sc.roles), sc.roles));

                if (r.killRoleNum > 0 && Value(p, (uint)Key.KEY_KILL_PLAYER_TASK_KILL_STATE) < KillGoals.Length)
                    Add(p, (uint)Key.KEY_KILL_PLAYER_TASK_KILL_NUM, r.killRoleNum);
                Advance(p, 10, r.win ? 1u : 0u, r.aliveRoleNum);
                foreach (int[] unlock in _tables.unlocks)
                {
                    if (d.capNum >= unlock[0] && _tables.roles.ContainsKey(unlock[1]) && d.roles.Find(o => o.roleID == unlock[1]) == null)
                        AddRole(p, (uint)unlock[1], true);
                }
            }
            sc.cup = d.capNum;
            sc.conWins = d.conWins;
            sc.conFails = d.conFails;
            _out.Add(sc);
        }

        // Advances each open task of that Mission eventType by count, up to its targetCount, where the client
        // shows it done; a task of fighters standing (9, 10) only when at least its eventCount stood.
        private void Advance(Player p, int eventType, uint count, uint standing)
        {
            foreach (RandActivity task in p.data.activity)
            {
                int[] mission;
                if (count > 0 && task.downTime == 0 && _tables.missions.TryGetValue((int)task.id, out mission) && mission[2] == eventType
                    && task.value < mission[0] && (eventType < 9 || standing >= mission[3]))
                {
                    task.value = Math.Min(task.value + count, (uint)mission[0]);
                    _tasks.Add(task);
                }
            }
        }

        // An activity is claimed once: its key turns 1 and its Activity row is paid (the paid items are
        // returned). A sign-in day (keys 2..8) needs the day before it claimed on an earlier date.
        private List<Item> SetActivity(Player p, uint id, uint now)
        {
            bool open = Value(p, id) == 0;
            if (open && id > 2 && id <= 8)
            {
                KeyValue prev = p.data.keyValues.Find(o => o.id == id - 1);
                open = prev != null && Date(prev.startTime) < Date(now);
            }
            if (!open)
                return new List<Item>();
            Set(p, id, 1, now);
            Dictionary<int, int> reward;
            if (!_tables.activity.TryGetValue((int)id, out reward))
                return new List<Item>();
            List<Item> items = reward.Select(kv => new Item { itemID = (uint)kv.Key, count = (uint)kv.Value }).ToList();
            AddItems(p, items);
            return Copy(items, 1);
        }

        // A new player: some coins, the first three main roles that neither cups nor ads unlock, the
        // first alone in team 1 (the guide match's team; the second guide has the player seat the
        // others), the first three missions, and the activities the server was told new accounts
        // have claimed (Server.Claimed).
        private Player NewPlayer(string account)
        {
            Player p = new Player { account = account, userID = _players.nextUserID++ };
            p.data.nick = "player" + p.userID;
            p.data.items.Add(new Item { itemID = Coin, count = StartCoins });
            uint index = 0;
            foreach (int id in _tables.roles.Values.Where(o => o[2] == 0 && !_tables.unlocks.Any(u => u[1] == o[0])).Select(o => o[0]).Take(3))
            {
                index++;
                p.data.roles.Add(new Role { roleID = (uint)id, roleGroup = index == 1 ? 1u : 0u, groupIndex = index == 1 ? 1u : 0u, level = 1 });
            }
            uint pos = 0;
            foreach (int id in _tables.missions.Keys.Take(3))
                p.data.activity.Add(new RandActivity { id = (uint)id, pos = ++pos });
            foreach (uint id in _server.Claimed)
                SetActivity(p, id, (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            _players.accounts[account] = p;
            return p;
        }

        /// <summary>
        /// Once the player's day has ended, the daily counts go back to 0 and every paid task slot gets
        /// its next task. The new day ends at the client's dayEndTime (or a day from now).
        /// </summary>
        private void DayRoll(Player p, uint dayEndTime, uint now)
        {
            if (p.dayEnd != 0 && now >= p.dayEnd)
            {
                foreach (Key key in DailyKeys)
                {
                    if (Value(p, (uint)key) != 0)
                        Set(p, (uint)key, 0, now);
                }
            }
            if (now >= p.dayEnd)
                p.dayEnd = dayEndTime > now ? dayEndTime : now + 86400;
            foreach (RandActivity task in p.data.activity)
            {
                if (task.downTime != 0 && task.downTime <= now)
                {
                    task.id = NextMission(p, task.id);
                    task.value = 0;
                    task.downTime = 0;
                    _tasks.Add(task);
                }
            }
        }

        // The next mission id after the given one that no slot holds, wrapping round.
        private uint NextMission(Player p, uint current)
        {
            List<int> ids = _tables.missions.Keys.ToList();
            int start = ids.IndexOf((int)current);
            for (int i = 1; i <= ids.Count; i++)
            {
                uint id = (uint)ids[(start + i + ids.Count) % ids.Count];
                if (p.data.activity.Find(o => o.id == id) == null)
                    return id;
            }
            return current;
        }

        /// <summary>
        /// Box 101, 102 or 103 (k = 1, 2, 3): 50k coins plus extra, 2k fragments of the lowest-level
        /// role held and k fragments of the first locked role that fragments unlock, or that role itself
        /// (added to roles) when those fragments would complete it.
        /// </summary>
        private List<Item> Box(Player p, uint boxId, uint extraCoins, List<Role> roles)
        {
            uint k = Math.Clamp(boxId - 100, 1u, 3u);
            List<Item> items = new List<Item> { new Item { itemID = Coin, count = 50 * k + extraCoins } };
            Role lowest = p.data.roles.OrderBy(o => o.level).ThenBy(o => o.roleID).FirstOrDefault();
            if (lowest != null)
                items.Add(new Item { itemID = lowest.roleID, count = 2 * k });
            int[] locked = _tables.roles.Values.FirstOrDefault(o => o[1] > 0 && p.data.roles.Find(r => r.roleID == o[0]) == null);
            if (locked != null && Count(p, (uint)locked[0]) + k >= locked[1])
                roles.Add(new Role { roleID = (uint)locked[0], level = 1 });
            else if (locked != null)
                items.Add(new Item { itemID = (uint)locked[0], count = k });
            return items;
        }

        // Keeps a shown reward for its claim request and returns the copy to show.
        private List<Item> Show(Player p, uint claim, List<Item> items, List<Role> roles)
        {
            p.pending[claim] = items;
            p.pendingRoles[claim] = roles.ToList();
            return Copy(items, 1);
        }

        // Pays the reward waiting for this claim, its items times the ad coefficient and its roles not yet
        // held (added to roles); nothing when none waits.
        private List<Item> Claim(Player p, uint claim, uint coeff, List<Role> roles)
        {
            List<Item> items;
            if (!p.pending.TryGetValue(claim, out items))
                return new List<Item>();
            p.pending.Remove(claim);
            foreach (Role role in p.pendingRoles[claim])
            {
                if (p.data.roles.Find(o => o.roleID == role.roleID) == null)
                {
                    roles.Add(AddRole(p, role.roleID, false));
                    Advance(p, 7, 1, 0);
                }
            }
            List<Item> paid = Copy(items, Math.Max(coeff, 1));
            AddItems(p, paid);
            return Copy(paid, 1);
        }

        // Adds items to the record; fragments that reach a role's fragmentUnlockNum unlock it.
        private void AddItems(Player p, List<Item> items)
        {
            foreach (Item item in items)
            {
                Item held = p.data.items.Find(o => o.itemID == item.itemID);
                if (held != null)
                    held.count += item.count;
                else
                    p.data.items.Add(new Item { itemID = item.itemID, count = item.count });
            }
            foreach (int[] role in _tables.roles.Values)
            {
                if (role[1] > 0 && Count(p, (uint)role[0]) >= role[1] && p.data.roles.Find(o => o.roleID == role[0]) == null)
                {
                    AddRole(p, (uint)role[0], true);
                    Advance(p, 7, 1, 0);
                }
            }
        }

        private Role AddRole(Player p, uint roleID, bool notify)
        {
            Role role = new Role { roleID = roleID, level = 1 };
            p.data.roles.Add(role);
            Role copy = new Role { roleID = roleID, level = 1 };
            if (notify)
                _roles.Add(copy);
            return copy;
        }

        private static uint Count(Player p, uint itemID)
        {
            Item item = p.data.items.Find(o => o.itemID == itemID);
            return item != null ? item.count : 0;
        }

        private static uint Value(Player p, uint key)
        {
            KeyValue kv = p.data.keyValues.Find(o => o.id == key);
            return kv != null ? kv.value : 0;
        }

        private void Set(Player p, uint key, uint value, uint now)
        {
            KeyValue kv = p.data.keyValues.Find(o => o.id == key);
            if (kv == null)
            {
                kv = new KeyValue { id = key };
                p.data.keyValues.Add(kv);
            }
            kv.value = value;
            kv.startTime = now;
            if (!_keys.Contains(kv))
                _keys.Add(kv);
        }

        private void Add(Player p, uint key, uint count)
        {
            Set(p, key, Value(p, key) + count, (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        private void Error(uint cmd, uint reason)
        {
            _out.Add(new SCErrorNotify_0x3006 { cmd = cmd, dwErrorCode = reason });
        }

        private static DateTime Date(uint time)
        {
            return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime.Date;
        }

        private static List<Item> Copy(List<Item> items, uint times)
        {
            return items.Select(o => new Item { itemID = o.itemID, count = o.count * times }).ToList();
        }

        private static RandActivity Copy(RandActivity task)
        {
            return new RandActivity { id = task.id, pos = task.pos, downTime = task.downTime, value = task.value };
        }
    }
}
