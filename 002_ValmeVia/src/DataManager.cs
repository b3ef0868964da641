/*
 * Loads game configuration tables from tab-separated text assets under Resources/ConfigFile into
 * static dictionaries and lists, then answers lookups against them. The first access to S creates
 * a persistent GameObject; its Awake runs every reader in a fixed order, and Start then calls
 * RecordDatas.S.Init, so saved data is set up after the tables are filled. Each parsing reader
 * skips the header record, ignores very short records, reads tab fields left to right, and stops
 * at the first row that throws, keeping the rows already added. Getters clamp ids into table
 * ranges, and two comparers order role and activity lists using RecordDatas and the mission table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;
using Debugger;
using KnifeCommonProto;
using KnifeClientProto;

/// <summary>
/// 静态属性管理
/// </summary>
public class DataManager : MonoBehaviour {

    /// <summary>
    /// Set both by Awake and by the lazy getter; whichever DataManager ran Awake last is the one S
    /// returns.
    /// </summary>
    static DataManager _instance = null;
    /// <summary>
    /// Lazy access point: creates the manager on first use so callers never need one placed in a
    /// scene.
    /// </summary>
    public static DataManager S
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject();
                go.name = "DataManager";
                // AddComponent runs Awake immediately, so every table is already loaded when this
                // line returns; the assignment here stores the same component Awake just stored.
                _instance = go.AddComponent<DataManager>();
                // Keeps the manager and its loaded tables alive across scene loads.
                GameObject.DontDestroyOnLoad(go);
            }

            return _instance;
                        
        }
    }        

    /// <summary>
    /// The tables are filled here rather than in Start so that other components can read them as
    /// soon as the instance exists.
    /// </summary>
    void Awake()
    {
        _instance = this;
        InitConfigs();
    }

    // Use this for initialization
    void Start () {
        // Runs after Awake, so RecordDatas is set up only once the static tables are in place.
        ValmeVia.Framework.RecordDatas.S.Init();        
    }

    /// <summary>
    /// The tables are static and each reader creates its collection only when it is null, so
    /// running this a second time would add the same keys again; Add would then throw into that
    /// reader's catch and stop it.
    /// </summary>
    void InitConfigs()
    {
        ReadMusic();
        ReadPlayer();
        ReadPlayerLvAdd();
        ReadActionProperty();
        ReadProperty();
        ReadWeapon();
        ReadStall();
        ReadMovement();
        ReadItem();
        ReadRoleUpLevel();
        ReadMapInfo();
        ReadMap();
        ReadActivity();
        ReadMission();
        ReadLanguage();
        ReadCupUnlock();        
    }

    void ReadLanguage()
    {
        // Resources.Load returns null when the asset is missing; the reader logs this and leaves
        // the table unset, so later lookups into it fail.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/LanguageChancelate");
        if (temp == null)
        {
            Debuger._e("_语言表为空");
            return;
        }

        if (_lanList == null)
        {
            _lanList = new Dictionary<int, LanguageProperty>();
        }

        // Records are split on '\n' only; Trim on every field removes the '\r' a CRLF file leaves
        // at the end of the last column.
        string[] str = temp.text.Split('\n');
        try
        {
            // Starts at 1 because the first record is the column header.
            for (int i = 1; i < str.Length; i++)
            {
                // Skips blank or nearly empty records, including the empty string after a final
                // newline and a lone "\r".
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    LanguageProperty prop = new LanguageProperty();
                    // Columns are read strictly in order: id, Chinese text, English text.
                    prop.id = int.Parse(props[index++].Trim());
                    prop.cn = props[index++].Trim();
                    prop.en = props[index++].Trim();

                    // A duplicate id makes Add throw; the catch then ends the whole table, and the
                    // rows already added stay in place.
                    _lanList.Add(prop.id, prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("__语言表报错:" + e);
        }
        temp = null;
    }

    /// <summary>
    /// 通过语言组id 获取内容，前端显示
    /// </summary>    
    public string GetLanguageByID(int id)
    {
        // Always returns the English column. A missing id, or a table that never loaded, throws
        // inside the try.
        try
        {
            return _lanList[id].en;
        }
        catch (Exception)
        {
            Debuger._i("__未找到语言id:"+id);
        }
        // Falls back to the id as text, so id 1024 with no entry shows "1024" instead of failing.
        return id.ToString();
    }

    void ReadPlayer()
    {
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Player");
        if (temp == null)
        {
            Debuger._e("角色表为空");
            return;
        }

        if (_playerPropertyList == null)
        {
            _playerPropertyList = new Dictionary<int, PlayerProperty>();
        }

        // Uses the same record format as the other '\n'-split readers: header first, tab-separated
        // fields, short records skipped.
        string[] str = temp.text.Split('\n');
        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    PlayerProperty prop = new PlayerProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.name = props[index++].Trim();
                    prop.maxHp = int.Parse(props[index++].Trim());
                    prop.dmg = int.Parse(props[index++].Trim());
                    prop.minLv = int.Parse(props[index++].Trim());
                    prop.maxLv = int.Parse(props[index++].Trim());
                    prop.goldKnife = int.Parse(props[index++].Trim());
                    prop.weaponId = int.Parse(props[index++].Trim());
                    prop.atkCD = int.Parse(props[index++].Trim());
                    prop.headCrit = int.Parse(props[index++].Trim());
                    prop.bodyCrit = int.Parse(props[index++].Trim());
                    prop.legCrit = int.Parse(props[index++].Trim());
                    prop.movementID = int.Parse(props[index++].Trim());
                    // The group column holds ids joined by '_'; ids of zero or below are dropped,
                    // so "3_0_5" gives [3, 5] and "0" gives an empty list.
                    string[] groupIds = props[index++].Trim().Split('_');
                    // String.Split always returns at least one element, so groupID is created for
                    // every row, even when it ends up empty.
                    if (groupIds.Length > 0)
                    {
                        prop.groupID = new List<int>();
                        for (int j = 0; j < groupIds.Length; j++)
                        {
                            // An empty group cell makes int.Parse throw and ends the table load.
                            int tempId = int.Parse(groupIds[j]);
                            if (tempId <= 0)
                            {
                                continue;
                            }
                            prop.groupID.Add(tempId);
                        }
                    }
                    // These fields come after the variable-length group list but stay in fixed
                    // column positions, because the group ids share one tab column.
                    prop.prefabPath = props[index++].Trim();
                    prop.headImgPath = props[index++].Trim();
                    prop.fragmentUnlockNum = int.Parse(props[index++].Trim());
                    prop.adUnlockNum = int.Parse(props[index++].Trim());
                    prop.adKey = int.Parse(props[index++].Trim());

                    _playerPropertyList.Add(prop.id, prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("_角色表报错:" + e);
        }
        temp = null;
    }

    void ReadPlayerLvAdd()
    {
        // Fills a two-level table, role id then level, holding the attack and HP bonuses for that
        // level.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/CharactersUpGrade");
        if (temp == null)
        {
            Debuger._e("_等级属性升级表为空");
            return;
        }

        if (_addPropertyList == null)
        {
            _addPropertyList = new Dictionary<int, Dictionary<int, PlayerLvAdd>>();
        }

        string[] str = temp.text.Split('\n');
        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    PlayerLvAdd prop = new PlayerLvAdd();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.roleid = int.Parse(props[index++].Trim());
                    prop.lv = int.Parse(props[index++].Trim());
                    prop.atkAdd = int.Parse(props[index++].Trim());
                    prop.hpAdd = int.Parse(props[index++].Trim());

                    // Rows for the same role may appear anywhere in the file; the inner dictionary
                    // is created for the first row of a role and reused after that.
                    Dictionary<int, PlayerLvAdd> roleAdd;
                    if (_addPropertyList.ContainsKey(prop.roleid))
                    {
                        roleAdd = _addPropertyList[prop.roleid];
                        // A second row with the same role and level throws and ends the load.
                        roleAdd.Add(prop.lv, prop);
                    }
                    else
                    {
                        roleAdd = new Dictionary<int, PlayerLvAdd>();
                        roleAdd.Add(prop.lv, prop);
                        _addPropertyList.Add(prop.roleid, roleAdd);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("__等级属性升级表报错:" + e);
        }
        temp = null;
    }

    /// <summary>
    /// Audio entries are keyed by resource path rather than by id, so lookups use the path string.
    /// </summary>
    void ReadMusic()
    {
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Music");
        if (temp == null)
        {
            Debuger._e("_音效表为空");
            return;
        }

        if (_audioList == null)
        {
            _audioList = new Dictionary<string, AudioProperty>();
        }

        string[] str = temp.text.Split('\n');
        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    AudioProperty prop = new AudioProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.name = props[index++].Trim();
                    // Any positive value in this column marks the clip as background music; 0 or
                    // below does not.
                    prop.isBg = int.Parse(props[index++].Trim())>0;
                    prop.resPath = props[index++].Trim();                    
                    // Two rows with the same path throw on Add and stop the load.
                    _audioList.Add(prop.resPath, prop);                    
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("__音效表报错:" + e);
        }
        temp = null;
    }

    void ReadActionProperty()
    {
        // Fills a two-level table, role id then stall id, used by GetMatchAction.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Action");
        if (temp == null)
        {
            Debuger._e("_行为表为空");
            return;
        }

        if (_actionPropertyList == null)
        {
            _actionPropertyList = new Dictionary<int, Dictionary<int, ActionProperty>>();
        }

        string[] str = temp.text.Split('\n');
        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    ActionProperty prop = new ActionProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.roleId = int.Parse(props[index++].Trim());
                    prop.stallId = int.Parse(props[index++].Trim());
                    prop.hitBase = int.Parse(props[index++].Trim());
                    prop.injuryBase = int.Parse(props[index++].Trim());
                    prop.injAfterMiss = int.Parse(props[index++].Trim());                   

                    // Each of these two columns holds a single "after_improve" pair; for example
                    // "3_20" gives afterN 3 and improveN 20.
                    string[] temps = props[index++].Trim().Split('_');
                    AttackData(temps, out prop.impHitAfterMs);

                    temps = props[index++].Trim().Split('_');
                    AttackData(temps, out prop.impInjAfterMs);                                                                                                                 

                    // These columns hold comma-separated lists of pairs, so "50_10,30_20" becomes
                    // two DataMatch entries in file order.
                    string[] sbtemps = props[index++].Trim().Split(',');
                    int len = sbtemps.Length;
                    prop.hpImpHit = new DataMatch[len];
                    for (int j = 0; j < len; j++)
                    {
                        temps = sbtemps[j].Split('_');
                        AttackData(temps, out prop.hpImpHit[j]);
                    }

                    sbtemps = props[index++].Trim().Split(',');
                    len = sbtemps.Length;
                    prop.hpImpInj = new DataMatch[len];
                    for (int j = 0; j < len; j++)
                    {
                        temps = sbtemps[j].Split('_');
                        AttackData(temps, out prop.hpImpInj[j]);
                    }
                    prop.sbThrow = int.Parse(props[index++].Trim());

                    // The stall id is the inner key; GetMatchAction expects the stall ids of each
                    // role to run from 1 to its count without gaps.
                    Dictionary<int, ActionProperty> roleDic;
                    if (_actionPropertyList.ContainsKey(prop.roleId))
                    {
                        roleDic = _actionPropertyList[prop.roleId];
                        roleDic.Add(prop.stallId, prop);
                    }
                    else
                    {
                        roleDic = new Dictionary<int, ActionProperty>();
                        roleDic.Add(prop.stallId, prop);
                        _actionPropertyList.Add(prop.roleId, roleDic);
                    }                    
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("_行为表报错:" + e);
        }
        temp = null;
    }
                
    /// <summary>
    /// Needs at least two '_' parts; with fewer, the index throws and aborts the calling table
    /// load. Text after a second '_' is ignored.
    /// </summary>
    void AttackData(string[] temp, out DataMatch dat)
    {
        dat = new DataMatch();
        dat.afterN = int.Parse(temp[0]);
        dat.improveN = int.Parse(temp[1]);
    }

    /// <summary>
    /// Only checks that the PlayerProperty asset exists and logs when it is missing; no rows are
    /// parsed.
    /// </summary>
    void ReadProperty()
    {
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/PlayerProperty");
        if (temp == null)
        {
            Debuger._e("_角色属性表为空");
            return;
        }                
        temp = null;
    }

    void ReadWeapon()
    {
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Weapon");
        if (temp == null)
        {
            Debuger._e("_武器表为空");
            return;
        }

        if (_weaponPropertyList == null)
        {
            _weaponPropertyList = new Dictionary<int, WeaponProperty>();
        }                

        string[] str = temp.text.Split('\n');

        // Inertia comes from row position, not from the file: raw line i takes inertias[i - 1], so
        // the first data line uses the first value.
        float[] inertias = {0.013508f ,0.0293541f ,0.015853f ,0.0074298f ,0.010128f ,0.003500666f ,0.005073024f ,0.01084546f , 0.01242264f , 0.00733944f , 0.0093484f , 0.00756921f , 0.0369878f , 
                        0.0369878f , 0.0369878f , 0.01990325f , 0.01745848f , 0.01745848f };

        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    WeaponProperty prop = new WeaponProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.name = props[index++].Trim();
                    prop.mass = int.Parse(props[index++].Trim());
                    prop.torgue = int.Parse(props[index++].Trim());
                    // The table stores these values in tenths, so 25 becomes 2.5f.
                    prop.power = int.Parse(props[index++].Trim()) / 10.0f;
                    prop.vRequest = int.Parse(props[index++].Trim()) / 10.0f;
                    prop.initAngle = props[index++].Trim();
                    prop.prefabPath = props[index++].Trim();

                    // Only the first comma-separated entry of the angle column is used, as
                    // "min_max": "-30_45,10_20" gives rotateMin -30 and rotateMax 45.
                    string[] angle = props[index++].Trim().Split(',');

                    string[] anglerange = angle[0].Split('_');

                    prop.rotateMin = int.Parse(anglerange[0]);
                    prop.rotateMax = int.Parse(anglerange[1]);
                    // Because i counts raw lines, a skipped short line still uses up an array
                    // slot, and a line index past the 18 entries throws and ends the load.
                    prop.inertia = inertias[i - 1];
                    prop.damagearea = int.Parse(props[index++].Trim());                    

                    

                    _weaponPropertyList.Add(prop.id, prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("_武器表报错:" + e);
        }
        temp = null;
    }

    void ReadStall()
    {
        // Stall (cup range) table, keyed by id; GetStall and GetMatchStall look it up by
        // consecutive ids from 1.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/StallMatch");
        if (temp == null)
        {
            Debuger._e("_档位表为空");
            return;
        }

        if (_stallPropertyList == null)
        {
            _stallPropertyList = new Dictionary<int, StallProperty>();
        }

        string[] str = temp.text.Split('\n');
        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                // This table uses a length threshold of 10 instead of 3 to skip short records.
                if (str[i].Length > 10)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    StallProperty prop = new StallProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.cupArea = int.Parse(props[index++].Trim());
                    prop.stallId = int.Parse(props[index++].Trim());
                    
                    // Role ids and levels are stored in reverse of file order: "101,102,103"
                    // becomes [103, 102, 101].
                    string[] ids = props[index++].Trim().Split(',');
                    prop.roleIds = new List<int>();
                    for (int j = ids.Length - 1; j >= 0; j--)
                    {
                        prop.roleIds.Add(int.Parse(ids[j]));
                    }

                    string[] lvs = props[index++].Trim().Split(',');
                    prop.lvAll = new List<int>();
                    for (int j = lvs.Length - 1; j >= 0; j--)
                    {
                        prop.lvAll.Add(int.Parse(lvs[j]));
                    }

                    _stallPropertyList.Add(prop.id, prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("段位匹配表报错:" + e);
        }
        temp = null;
    }

    void ReadMovement()
    {
        // Only checks that the Movement asset loads and logs when it is missing; no movement rows
        // are parsed.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Movement");
        if (temp == null)
        {
            Debuger._e("_移动表为空");
            return;
        }

        if (_itemPropertyList == null)
        {
            _itemPropertyList = new Dictionary<int, ItemProperty>();
        }
        temp = null;
    }

    void ReadItem()
    {
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Item");
        if (temp == null)
        {
            Debuger._e("物品表为空");
            return;
        }

        if (_itemPropertyList == null)
        {
            _itemPropertyList = new Dictionary<int, ItemProperty>();
        }

        string[] str = temp.text.Split('\n');
        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    ItemProperty prop = new ItemProperty();
                    // Columns in order: id, type, name, icon path, and maximum count.
                    prop.id = int.Parse(props[index++].Trim());
                    prop.type = int.Parse(props[index++].Trim());
                    prop.name = props[index++].Trim();
                    prop.icon = props[index++].Trim();
                    prop.maxCount = int.Parse(props[index++].Trim());
                    
                    _itemPropertyList.Add(prop.id, prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("物品表报错:" + e);
        }
        temp = null;
    }

    void ReadRoleUpLevel()
    {
        // Upgrade costs per role and level, kept as a list that GetRoleLevelUpItems searches.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/LevelUp");
        if (temp == null)
        {
            Debuger._e("角色升级表为空");
            return;
        }

        if (_roleUpgradePropertyList == null)
        {
            _roleUpgradePropertyList = new List<RoleUpgradeProperty>();
        }

        // Turns each "\r\n" record end into "\r" and every other '\n' into ','. Records are then
        // split on '\r', and line breaks inside a cell become comma separators. A file with only
        // '\n' endings has no '\r', so it yields one record and no rows.
        string result = temp.text.Replace('\n', ',').Replace("\r,", "\r");

        string[] str = result.Split('\r');

        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    RoleUpgradeProperty prop = new RoleUpgradeProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.roleId = int.Parse(props[index++].Trim());
                    prop.level = int.Parse(props[index++].Trim());
                    // Both cells are comma lists whose entries carry a position prefix "j#", e.g.
                    // ids "1#2001,2#2002" and counts "1#5,2#10".
                    string[] itemIds = props[index++].Trim().Split(',');
                    string[] items = props[index++].Trim().Split(',');
                    prop.itemUsedUp = new Dictionary<int, int>();
                    // j starts at 1 to match the prefix; removing "1#" from "1#2001" leaves 2001,
                    // so the example gives {2001: 5, 2002: 10}.
                    for (int j = 1; j <= itemIds.Length; j++)
                    {
                        // The counts list must have at least as many entries as the ids list, and
                        // an item id must not repeat; either case throws and ends the load.
                        prop.itemUsedUp.Add(int.Parse(itemIds[j - 1].Replace(j + "#", string.Empty)), int.Parse(items[j - 1].Replace(j + "#", string.Empty)));
                    }

                    _roleUpgradePropertyList.Add(prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("角色升级表报错:" + e);
        }
        temp = null;
    }

    /// <summary>
    /// Linear search that returns the first row matching both role and level, or null when none
    /// exists.
    /// </summary>
    public Dictionary<int, int> GetRoleLevelUpItems(int roleId, int level)
    {
        RoleUpgradeProperty upgrade = _roleUpgradePropertyList.Find(obj => {
            return obj.roleId == roleId && obj.level == level;
        });

        if (upgrade != null)
        {
            // Returns the table's own dictionary, so a caller that changes it changes the loaded
            // data.
            return upgrade.itemUsedUp;
        }
        return null;
    }

    /// <summary>
    /// 战斗规则表--房间属性表
    /// </summary>
    void ReadMap()
    {
        // Each BattleMap row lists candidate map ids with weights for one cup value.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/BattleMap");
        if (temp == null)
        {
            Debuger._e("BattleMap表为空");
            return;
        }

        if (_mapPropertyList == null)
        {
            _mapPropertyList = new List<MapProperty>();
        }

        string[] str = temp.text.Split('\n');

        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    MapProperty prop = new MapProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.name = props[index++].Trim();
                    prop.cup = int.Parse(props[index++].Trim());
                    // Entries in both lists have the form "prefix_value", and only the part after
                    // the first '_' is used.
                    string[] mapIDs = props[index++].Trim().Split(',');
                    string[] mapPers = props[index++].Trim().Split(',');
                    prop.mapIDs = new List<int>();
                    prop.mapPencent = new List<int>();

                    // Weights are stored as running totals: ids "a_3,b_7" with weights "a_60,b_40"
                    // give mapIDs [3, 7] and mapPencent [60, 100].
                    int mapTal = 0;
                    for (int j = 0; j < mapIDs.Length; j++)
                    {
                        prop.mapIDs.Add(int.Parse(mapIDs[j].Split('_')[1]));
                        // The weight list must have at least as many entries as the id list,
                        // otherwise the index throws.
                        int tempPer = int.Parse(mapPers[j].Split('_')[1]);
                        mapTal += tempPer;
                        prop.mapPencent.Add(mapTal);
                    }
                    _mapPropertyList.Add(prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("_地图规则表BattleMap报错:" + e);
        }
        temp = null;
    }

    void ReadMapInfo()
    {
        // Per-map settings keyed by map id: spawn point, art name, and weighted element ids.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Map");
        if (temp == null)
        {
            Debuger._e("Map表为空");
            return;
        }

        if (_mapInfoPropertyList == null)
        {
            _mapInfoPropertyList = new Dictionary<int, MapInfoProperty>();
        }

        string[] str = temp.text.Split('\n');
        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    MapInfoProperty prop = new MapInfoProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.name = props[index++].Trim();
                    // Only the exact value 1 sets follow to true; any other number leaves it
                    // false.
                    prop.follow = int.Parse(props[index++].Trim()) == 1;
                    // The spawn point is one "x,y" cell of two floats.
                    string[] born = props[index++].Trim().Split(',');
                    prop.bornX = float.Parse(born[0]);
                    prop.bornY = float.Parse(born[1]);
                    prop.art = props[index++].Trim();
                    string[] eleIDs = props[index++].Trim().Split(',');
                    string[] elePers = props[index++].Trim().Split(',');
                    prop.eleIDs = new List<int>();
                    prop.elePencent = new List<int>();

                    // Element weights are plain numbers accumulated into running totals, so
                    // "10,20,70" becomes [10, 30, 100].
                    int eleTal = 0;
                    for (int j = 0; j < eleIDs.Length; j++)
                    {
                        prop.eleIDs.Add(int.Parse(eleIDs[j]));
                        int tempPer = int.Parse(elePers[j]);
                        eleTal += tempPer;
                        prop.elePencent.Add(eleTal);
                    }
                      
                    _mapInfoPropertyList.Add(prop.id, prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("地图表map报错:" + e);
        }
        temp = null;
    }    

    void ReadActivity()
    {
        // Activity rows hold the rewards, looked up by GetSignInReward through the activity id.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Activity");
        if (temp == null)
        {
            Debuger._e("活动属性表为空");
            return;
        }

        if (_activityPropertyList == null)
        {
            _activityPropertyList = new List<ActivityProperty>();
        }

        // Uses the same CRLF record rewrite as the level-up table, so line breaks inside a cell
        // become commas.
        string result = temp.text.Replace('\n', ',').Replace("\r,", "\r");

        string[] str = result.Split('\r');

        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    ActivityProperty prop = new ActivityProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    // The second and fourth columns are skipped without being read.
                    index++;
                    prop.type = int.Parse(props[index++].Trim());
                    index++;
                    string[] itemIds = props[index++].Trim().Split(',');
                    string[] items = props[index++].Trim().Split(',');
                    prop.rewardItems = new Dictionary<int, int>();
                    for (int j = 1; j <= itemIds.Length; j++)
                    {
                        // A reward whose item id parses to 0 is an empty slot and is left out, so
                        // "1#0" adds nothing.
                        if (int.Parse(itemIds[j - 1].Replace(j + "#", string.Empty)) != 0)
                        {
                            // Ids and counts lose their "j#" prefix the same way as in the
                            // level-up table; a repeated item id throws on Add.
                            prop.rewardItems.Add(int.Parse(itemIds[j - 1].Replace(j + "#", string.Empty)), int.Parse(items[j - 1].Replace(j + "#", string.Empty)));
                        }
                    }

                    _activityPropertyList.Add(prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("_活动属性表报错:" + e);
        }
        temp = null;
    }

    void ReadMission()
    {
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Mission");
        if (temp == null)
        {
            Debuger._e("任务属性表为空");
            return;
        }

        if (_missionPropertyList == null)
        {
            _missionPropertyList = new Dictionary<int, MissionProperty>();
        }

        // Uses the same CRLF record rewrite as the level-up table, so line breaks inside a cell
        // become commas.
        string result = temp.text.Replace('\n', ',').Replace("\r,", "\r");

        string[] str = result.Split('\r');   

        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    MissionProperty prop = new MissionProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.description = props[index++].Trim();                    

                    // The third column is skipped.
                    index++;
                    prop.eventType = int.Parse(props[index++].Trim());
                    prop.eventCount = int.Parse(props[index++].Trim());
                    // CompareActivity treats a mission as finished once its progress value reaches
                    // targetCount.
                    prop.targetCount = int.Parse(props[index++].Trim());
                    prop.rewardBoxId = int.Parse(props[index++].Trim());
                    
                    _missionPropertyList.Add(prop.id, prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("_任务属性表报错:" + e);
        }
        temp = null;
    }

    void ReadCupUnlock()
    {
        // Cup-count unlock rows, kept in file order as a list.
        TextAsset temp = Resources.Load<TextAsset>("ConfigFile/Unlock");
        if (temp == null)
        {
            Debuger._e("杯数解锁属性表为空");
            return;
        }

        if (_cupUnlockList == null)
        {
            _cupUnlockList = new List<CupUnlockProperty>();
        }

        // Uses the same CRLF record rewrite as the level-up table before splitting records on
        // '\r'.
        string result = temp.text.Replace('\n', ',').Replace("\r,", "\r");

        string[] str = result.Split('\r');      

        try
        {
            for (int i = 1; i < str.Length; i++)
            {
                if (str[i].Length > 3)
                {
                    string[] props = str[i].Split('\t');
                    int index = 0;
                    CupUnlockProperty prop = new CupUnlockProperty();
                    prop.id = int.Parse(props[index++].Trim());
                    prop.targetCup = int.Parse(props[index++].Trim());
                    prop.unlockRole = int.Parse(props[index++].Trim());

                    _cupUnlockList.Add(prop);
                }
            }
        }
        catch (Exception e)
        {
            Debuger._i("_杯数解锁属性表报错:" + e);
        }
        temp = null;
    }
    
    /// <summary>
    /// 某个杯数阶段匹配属性
    /// </summary>    
    public StallProperty GetStall(int id)
    {
        // Clamps id into 1..Count, which assumes stall ids run from 1 without gaps: with 10
        // stalls, 15 becomes 10, and 0 or -3 becomes 1.
        if (id > _stallPropertyList.Count)
        {
            id = _stallPropertyList.Count;
        }

        if (id <= 1)
        {
            id = 1;
        }

        return _stallPropertyList[id];
    }

    /// <summary>
    /// 杯数区域匹配
    /// </summary>    
    public StallProperty GetMatchStall(int cupNum)
    {
        // Walks ids upward from 1 and stops at the first gap in the ids or at Count, whichever
        // comes first.
        int i = 1;
        bool next = true;

        int cont = _stallPropertyList.Count;
        while (next && i <= cont)
        {
            // Returns the first stall whose cupArea is greater than the cup count. With areas 100,
            // 300, 600, a count of 250 fails at stall 1 and matches stall 2.
            if (cupNum < _stallPropertyList[i].cupArea)
            {
                return _stallPropertyList[i];
            }

            i++;
            next = _stallPropertyList.ContainsKey(i);            
        }
        // Cups at or above the last stall's area match that last stall.
        return _stallPropertyList[i - 1];
    }    

    public ActionProperty GetMatchAction(int roleid, int stallId, int actionDelta = 0)
    {
        // A role with no action rows throws KeyNotFoundException here; nothing catches it.
        var roleDics = _actionPropertyList[roleid];
        int len = roleDics.Count;

        // Adds the offset and clamps to 1..number of stalls for the role: with 5 stalls, stall 4
        // plus 3 gives 5, and stall 4 minus 6 gives 1.
        int matchStallId = stallId + actionDelta;
        if (matchStallId > len)
            matchStallId = len;
        if (matchStallId < 1)
            matchStallId = 1;

        return roleDics[matchStallId];
    }

    public PlayerLvAdd GetMatchAddProperty(int roleid, int lv)
    {
        try
        {
            // Throws for an unknown role or level; the catch logs both values and the method
            // returns null.
            return _addPropertyList[roleid][lv];
        }
        catch (Exception)
        {
            Debuger._e("匹配段位报错 roleid:" + roleid + "等级:" + lv);
        }
        return null;
    }

    /// <summary>
    /// 获取签到奖励物品
    /// </summary>    
    public Dictionary<int, int> GetSignInReward(int dayCount)
    {        
        // Activity ids are one-based while dayCount is zero-based, so dayCount 0 reads activity 1.
        var activity = _activityPropertyList.Find(obj => {
            return obj.id == dayCount + 1;
        });

        if (activity != null)
        {
            // Returns the stored reward dictionary itself, or null when no activity has that id.
            return activity.rewardItems;
        }
        return null;
    }

    /// <summary>
    /// 获取主将
    /// </summary>    
    public List<KeyValuePair<int, PlayerProperty>> GetMainRoles()
    {
        List<KeyValuePair<int, PlayerProperty>> list = new List<KeyValuePair<int, PlayerProperty>>();
        foreach (KeyValuePair<int, PlayerProperty> item in _playerPropertyList)
        {
            // Only roles whose id is below 2000 count as main roles.
            if (item.Key < 2000)
            {
                list.Add(item);
            }
        }
        return list;
    }

    public List<KeyValuePair<int, PlayerProperty>> GetSortedRolesByLevel(List<KeyValuePair<int, PlayerProperty>> list)
    {
        // Sorts the list passed in, in place, and returns that same list.
        list.Sort(CompareRole);
        return list;
    }

    /// <summary>
    /// Orders roles by these rules, each used only when all earlier ones tie: owned first, higher
    /// level first, upgradable first, then the higher progress ratio, and finally the lower role
    /// id.
    /// </summary>
    int CompareRole(KeyValuePair<int, PlayerProperty> kv1, KeyValuePair<int, PlayerProperty> kv2)
    {        
        if (RecordDatas.S.HasRole(kv1.Key) && !RecordDatas.S.HasRole(kv2.Key))
        {
            return -1;
        }
        if (RecordDatas.S.HasRole(kv2.Key) && !RecordDatas.S.HasRole(kv1.Key))
        {
            return 1;
        }

        if (RecordDatas.S.GetRoleLevel(kv1.Key) > RecordDatas.S.GetRoleLevel(kv2.Key))
        {
            return -1;
        }
        if (RecordDatas.S.GetRoleLevel(kv2.Key) > RecordDatas.S.GetRoleLevel(kv1.Key))
        {
            return 1;
        }

        if (RecordDatas.S.CanUpgradeRole(kv1.Key) && !RecordDatas.S.CanUpgradeRole(kv2.Key))
        {
            return -1;
        }
        if (RecordDatas.S.CanUpgradeRole(kv2.Key) && !RecordDatas.S.CanUpgradeRole(kv1.Key))
        {
            return 1;
        }
        
        // The first two checks have already split owned from unowned roles, so here both roles are
        // owned or both are not.
        if (RecordDatas.S.HasRole(kv1.Key) && RecordDatas.S.HasRole(kv2.Key))
        {
            int[] p1 = RecordDatas.S.GetRoleLevelUpProgress(kv1.Key);
            int[] p2 = RecordDatas.S.GetRoleLevelUpProgress(kv2.Key);
            // Each progress array is read as [current, required]: [3,10] gives 0.3 and [5,10]
            // gives 0.5, so the second role sorts first. A 0/0 ratio is NaN, so both tests fail
            // and the role id decides.
            if ((float)p1[0] / p1[1] > (float)p2[0] / p2[1])
            {
                return -1;
            }
            if ((float)p2[0] / p2[1] > (float)p1[0] / p1[1])
            {
                return 1;
            }
        }        

        if (!RecordDatas.S.HasRole(kv1.Key) && !RecordDatas.S.HasRole(kv2.Key))
        {
            // Roles not yet owned are ranked by the same ratio, built from fragment counts instead
            // of level-up progress.
            int[] p1 = RecordDatas.S.GetRoleFragmentNumProgress(kv1.Key);
            int[] p2 = RecordDatas.S.GetRoleFragmentNumProgress(kv2.Key);
            if ((float)p1[0] / p1[1] > (float)p2[0] / p2[1])
            {
                return -1;
            }
            if ((float)p2[0] / p2[1] > (float)p1[0] / p1[1])
            {
                return 1;
            }
        }
        
        // The final tiebreak on the dictionary key gives a fixed order for roles that match on
        // every earlier rule.
        if (kv1.Key < kv2.Key)
        {
            return -1;
        }
        if (kv1.Key > kv2.Key)
        {
            return 1;
        }
        return 0;
    }

    public List<RandActivity> GetSortedActivity(List<RandActivity> list)
    {
        // Sorts the list passed in, in place, and returns that same list.
        list.Sort(CompareActivity);
        return list;
    }

    /// <summary>
    /// Ranks entries that are missions before those that are not; between two missions, finished
    /// before unfinished; then by ascending pos.
    /// </summary>
    int CompareActivity(RandActivity r1, RandActivity r2)
    {
        MissionProperty v1;
        // TryGetValue leaves the value null when the id is not a mission, and that null marks the
        // entry as a non-mission.
        _missionPropertyList.TryGetValue((int)r1.id, out v1);
        MissionProperty v2;
        _missionPropertyList.TryGetValue((int)r2.id, out v2);
        
        if (v1 != null && v2 == null)
        {
            return -1;
        }
        if (v2 != null && v1 == null)
        {
            return 1;
        }
        
        if (v1 != null && v2 != null)
        {//都是任务
            // A mission is finished when value reaches targetCount: value 5 with target 5 sorts
            // before value 2 with target 4.
            if (r1.value >= v1.targetCount && r2.value < v2.targetCount)
            {
                return -1;
            }
            if (r2.value >= v2.targetCount && r1.value < v1.targetCount)
            {
                return 1;
            }
        }
        
        // Every pair that the mission rules leave tied falls back to its display position.
        if (r1.pos < r2.pos)
        {
            return -1;
        }
        if (r2.pos < r1.pos)
        {
            return 1;
        }
        return 0;
    }


    /// <summary>
    /// 存储物品静态属性
    /// </summary>
    public static Dictionary<int, PlayerProperty> _playerPropertyList;

    /// <summary>
    /// Role id, then level, mapped to that level's bonus row; filled by ReadPlayerLvAdd and read by
    /// GetMatchAddProperty.
    /// </summary>
    public static Dictionary<int, Dictionary<int, PlayerLvAdd>> _addPropertyList;

    /// <summary>
    /// Role id, then stall id, mapped to that stall's action settings; GetMatchAction clamps the
    /// stall id into the role's range.
    /// </summary>
    public static Dictionary<int, Dictionary<int, ActionProperty>> _actionPropertyList;
    
    /// <summary>
    /// Keyed by weapon id; each entry's inertia comes from the fixed array in ReadWeapon, by row
    /// position.
    /// </summary>
    public static Dictionary<int, WeaponProperty> _weaponPropertyList;
    /// <summary>
    /// Keyed by stall id; GetStall and GetMatchStall expect ids 1..Count.
    /// </summary>
    public static Dictionary<int, StallProperty> _stallPropertyList;
    public static Dictionary<int, MovementProperty> _movePropertyList;
    /// <summary>
    /// Item definitions keyed by item id, created by the first reader that finds it null.
    /// </summary>
    public static Dictionary<int, ItemProperty> _itemPropertyList;

    /// <summary>
    /// Searched linearly by role and level; rows stay in file order.
    /// </summary>
    public static List<RoleUpgradeProperty> _roleUpgradePropertyList;
    /// <summary>
    /// Stays in file order; each row's weights are running totals.
    /// </summary>
    public static List<MapProperty> _mapPropertyList;
    /// <summary>
    /// Keyed by map id; each row's element weights are running totals.
    /// </summary>
    public static Dictionary<int, MapInfoProperty> _mapInfoPropertyList;
    /// <summary>
    /// Searched by activity id through GetSignInReward.
    /// </summary>
    public static List<ActivityProperty> _activityPropertyList;
    /// <summary>
    /// Keyed by mission id; CompareActivity also uses it to tell missions from other activity
    /// entries.
    /// </summary>
    public static Dictionary<int, MissionProperty> _missionPropertyList;

    /// <summary>
    /// Keyed by resource path, not by the numeric audio id.
    /// </summary>
    public static Dictionary<string, AudioProperty> _audioList;
    /// <summary>
    /// Keyed by language id; GetLanguageByID reads only the English text.
    /// </summary>
    public static Dictionary<int, LanguageProperty> _lanList;    

    /// <summary>
    /// Rows in file order, each pairing a cup target with the role it unlocks.
    /// </summary>
    public static List<CupUnlockProperty> _cupUnlockList;
}
