/*
 * Holds one role's configuration and a per-level bonus row. DataClone copies every field of one
 * PlayerProperty into another existing instance and gives the target its own groupID list, so
 * later edits to either list do not affect the other. DataClear nulls the string fields and
 * empties groupID in place.
 */
using System.Collections.Generic;

namespace ValmeVia.Framework.PropertySet
{
    public class PlayerProperty
    {
        public int id;
        public string name;
        public int maxHp;
        public int dmg;
        public int minLv;
        public int maxLv;
        public int goldKnife;
        public int weaponId;
        public int atkCD;

        public int headCrit;
        public int bodyCrit;
        public int legCrit;

        public int movementID; // 移动动画类型

        //测试
        public List<int> groupID;
        public string prefabPath;
        public string headImgPath;

        public int fragmentUnlockNum;
        public int adUnlockNum;
        public int adKey;
        /// <summary>
        /// Both times default to 0 when not set from data.
        /// </summary>
        public float actTime = 0;
        public float actTimeOver = 0;

        // 增加战斗场景角色描述
        public string res;
        public string intro;

        public PlayerProperty()
        {

        }

        public void DataClear()
        {
            this.name = null;
            this.prefabPath = null;
            // groupID has no initializer, so DataClear throws on an instance whose list was never
            // assigned; headImgPath is left untouched.
            this.groupID.Clear();
            this.res = null;
            this.intro = null;
        }

        /// <summary>
        /// cur must already exist because fields are written into it; clone.groupID must be
        /// non-null, since the list copy throws on null.
        /// </summary>
        public static void DataClone(PlayerProperty clone, ref PlayerProperty cur)
        {
            cur.id = clone.id;
            cur.name = clone.name;
            cur.maxHp = clone.maxHp;
            cur.dmg = clone.dmg;
            cur.minLv = clone.minLv;
            cur.maxLv = clone.maxLv;
            cur.goldKnife = clone.goldKnife;
            cur.weaponId = clone.weaponId;
            cur.atkCD = clone.atkCD;
            cur.headCrit = clone.headCrit;
            cur.bodyCrit = clone.bodyCrit;
            cur.legCrit = clone.legCrit;
            cur.movementID = clone.movementID;
            cur.groupID = new List<int>(clone.groupID);
            cur.prefabPath = clone.prefabPath;
            cur.headImgPath = clone.headImgPath;
            cur.fragmentUnlockNum = clone.fragmentUnlockNum;
            cur.adUnlockNum = clone.adUnlockNum;
            cur.adKey = clone.adKey;
            cur.actTime = clone.actTime;
            cur.actTimeOver = clone.actTimeOver;
            cur.res = clone.res;
            cur.intro = clone.intro;
        }
    }

    /// <summary>
    /// One row of attack and hp additions for roleid at level lv.
    /// </summary>
    public class PlayerLvAdd
    {
        public int id;
        public int roleid;
        public int lv;
        public int atkAdd;
        public int hpAdd;

        public PlayerLvAdd()
        {

        }
    }
}
