/*
 * Holds the game's data records: weapon, stall, item, upgrade, activity, mission, movement, map
 * and cup-unlock rows, plus UI links for a player display and small value carriers. Most classes
 * are only public fields with no behaviour. The [Serializable] classes can be filled and saved by
 * Unity's serializer. BattleData is the only class with logic: its constructor calls Reset to zero
 * the counters and create the combo list, and its two query methods read that list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ValmeVia.Framework.PropertySet
{
    public class GamePlayerInfo
    {
        public string name;
        public List<string> iconStr;
    }

    [Serializable]
    public class GamePlayerC
    {
        public GameObject root;
        public Text name;
        public List<Image> icons;
        public List<string> iconKey;
    }

    [Serializable]
    public class WeaponProperty
    {
        public int id;
        public string name;
        public int mass;
        public int torgue;
        public float power;
        public float vRequest;
        public string initAngle;
        public string prefabPath;
        public float inertia;
        public int rotateMin;
        public int rotateMax;
        //伤害判定半径
        public int damagearea;
    }

    [Serializable]
    public class StallProperty
    {
        public int id;
        public int cupArea;
        public int stallId;
        public List<int> roleIds;
        public List<int> lvAll;
    }

    [SerializeField]
    public class ItemProperty
    {
        public int id;
        public int type;
        public string name;
        public string icon;
        public int maxCount;
    }

    public class RoleUpgradeProperty
    {
        public int id;
        public int roleId;
        public int level;
        public Dictionary<int, int> itemUsedUp;
    }

    public class ActivityProperty
    {
        public int id;
        public int type;
        public Dictionary<int, int> rewardItems;
    }

    public class MissionProperty
    {
        public int id;
        //任务描述
        public string description;
        //事件类型
        public int eventType;
        //单局事件
        public int eventCount;
        //任务
        public int targetCount;
        //宝箱id
        public int rewardBoxId;
    }

    public class MovementProperty
    {
        public int id;
        public string name;
        public int moveType;
        public float moveTime;
        public float dis;
    }

    public class MapProperty
    {
        public int id;
        public string name;
        public int cup;
        public List<int> mapIDs;
        public List<int> mapPencent;
    }

    [SerializeField]
    public class MapInfoProperty
    {
        public int id;
        public string name;
        public bool follow;
        public float bornX;
        public float bornY;
        public string art;
        public List<int> eleIDs;
        public List<int> elePencent;
    }


    /// <summary>
    /// 奖杯解锁道具表
    /// </summary>
    public class CupUnlockProperty
    {
        public int id;
        public int targetCup;
        public int unlockRole;
    }

    public class BloodStruct
    {
        public bool isCrit;
        public int num;
        public Vector3 v3;

        /// <summary>
        /// The Vector3 is a struct, so v3 gets its own copy of the position, and later changes to
        /// the caller's variable do not affect it.
        /// </summary>
        public BloodStruct(bool _isCrit, int _num, Vector3 v)
        {
            isCrit = _isCrit;
            num = _num;
            v3 = v;
        }
    }

    public class TwoList
    {
        public List<int> my;
        public List<int> ai;

        /// <summary>
        /// Only the list references are stored, not copies, so changes the caller makes to either
        /// list later show up through my and ai.
        /// </summary>
        public TwoList(List<int> _my, List<int> _ai)
        {
            my = _my;
            ai = _ai;
        }
    }

    public class VersionObject
    {
        public string ver;
        public string gameName;
        public string gameUrl;
    }

    public class BattleData
    {
        //击杀敌人数量
        public int killRoleNum;

        //爆头数量
        public int headShot;

        //存活人数
        public int aliveRoleNum;

        //当前连击数量
        public int currentComboNum;

        //连击金币
        public int comboGolds;

        //总连击数量列表
        public List<int> comboNumList;

        /// <summary>
        /// Reset runs here so comboNumList is never null on a new instance; GetMaxComboNum and
        /// GetTotalComboNum depend on this.
        /// </summary>
        public BattleData()
        {
            Reset();
        }

        /// <summary>
        /// An empty list returns 0 before sorting. Otherwise the list is sorted ascending in place
        /// and the last entry is returned, so this call reorders comboNumList for all other
        /// readers. Example: [3, 7, 2] becomes [2, 3, 7] and 7 is returned.
        /// </summary>
        public int GetMaxComboNum()
        {
            if (comboNumList.Count == 0)
            {
                return 0;
            }
            comboNumList.Sort();
            return comboNumList[comboNumList.Count - 1];
        }

        /// <summary>
        /// Adds every entry with plain int arithmetic. An empty list gives 0, and [3, 7, 2] gives
        /// 12.
        /// </summary>
        public int GetTotalComboNum()
        {
            int num = 0;
            for (int i = 0; i < comboNumList.Count; i++)
            {
                num += comboNumList[i];
            }
            return num;
        }

        /// <summary>
        /// The combo list is replaced with a new one rather than cleared, so any code still holding
        /// the old list keeps its contents.
        /// </summary>
        public void Reset()
        {
            killRoleNum = 0;
            headShot = 0;
            aliveRoleNum = 0;
            currentComboNum = 0;
            comboGolds = 0;
            comboNumList = new List<int>();

        }
    }
}
