/*
 * Shared constants for the game: event key strings passed to EventManager.S.dispatchEvent (for
 * example KEY_GOOGLE_AD_FINISHED from GoogleAdsManager and KEY_BUY_NO_ADS from NoAdsManager),
 * Unity layer numbers, ad claim limits and a lazily computed timestamp origin. Everything is a
 * compile-time const except ORIGINTIME, which is computed on first access and cached.
 */
using System;

namespace ValmeVia.Framework
{
    
    public class ConstantSet
    {
        public const int UNICORN_ID = 1009;   // 独角兽宝石ID

        public const int weaponOffsetX = 5;    //武器出手起点偏移量
        public const float playerOffsetX = 25f;     //角色移动比率
        /// <summary>
        /// guideBoxId and signInBoxId share the value 102, so code comparing against either one
        /// matches both.
        /// </summary>
        public const int guideBoxId = 102;  // 新手引导宝箱id
        public const int signInBoxId = 102; // 签到木箱id
        public const int goldBoxCoff = 3;       // 抽取金币宝箱宝箱概率
        public const int diamondBoxCoff = 4;    // 抽取钻石宝箱宝箱概率

        //Spine动画可使用的输入字符
        public const string _i_state = "state";
        public const string _b_isAi = "isAI";
        public const string _b_isEat = "isEat";
        public const string _b_isOpen = "isOpen";
        public const string _b_isDeadHide = "isDeadHide";

        //广播信息类型
        public const string KEY_SHURIKEN = "nijiaShuriken";
        public const string KEY_ROLETIP = "RoleTips";
        public const string KEY_TASKTIP = "taskTips";
        public const string KEY_AIDEAD = "aiDead";
        public const string KEY_DEADAFTER = "PlayerDeadAfterCreate";
        public const string KEY_ALLDEADAFTER = "AllDeadAfterCreate";
        public const string KEY_ADJUSTCAMERA = "adjustCamera";
        public const string KEY_GAMEOVER = "gameOver";
        public const string KEY_WINORNOT = "gameWinOrNot";
        public const string KEY_HPUPDATE = "hpUpdate";
        public const string KEY_HP_IDRESET_SPECIAL = "hp_id_reset";
        public const string KEY_HPUPDATE_SPECIAL = "hpUpdate_sp";
        public const string KEY_ENTERSTART = "enterStart";
        public const string KEY_ENTEROVER = "enterOver";
        public const string KEY_START_FIGHT = "KEY_START_FIGHT";
        public const string KEY_ROLE_ENTER = "role_Enter";
        public const string KEY_FLIP = "flip";
        public const string KEY_CRIT = "crit";
        public const string KEY_COMBO = "combo";
        public const string KEY_POINTCOLOR = "changeColor";
        public const string KEY_ROUND = "round";
        public const string KEY_COUNTDOWN = "countDown";
        public const string KEY_RAMPAGETIME = "rampageTime";
        public const string KEY_RAMPAGETIME1 = "rampageTime1";
        public const string KEY_BOX = "box";
        public const string KEY_REWARD = "reward";
        public const string KEY_BALLOON_POS_CHANGE = "KEY_BALLOON_POS_CHANGE";
        public const string KEY_BALLOON_SCORE_UPDATE = "KEY_BALLOON_SCORE_UPDATE";
        public const string KEY_LEAVE_MAP ="KEY_LEAVE_MAP"; // 离开副本
        public const string KEY_LOGIN_SUCC = "KEY_LOGIN_SUCC";  // 登录成功
        public const string KEY_SERVER_REWARD = "KEY_SERVER_REWARD";    // 获取服务器奖励成功
        public const string KEY_ADD_SERVER_REWARD = "KEY_ADD_SERVER_REWARD";    // 获取追加的服务器奖励成功
        public const string KEY_BUY_NO_ADS = "KEY_BUY_NO_ADS";  // 购买下架广告
        public const string KEY_WIND_CHANGE_DIR = "KEY_WIND_CHANGE_DIR";    // 风改变方向
        public const string KEY_GOOGLE_AD_FINISHED = "KEY_GOOGLE_AD_FINISHED";
        public const string KEY_SHOW_HIDE_SECOND_CAMERA = "KEY_SHOW_HIDE_SECOND_CAMERA"; // 显示、隐藏第二个相机
        public const string KEY_DIANJU_GET_SCORE = "KEY_DIANJU_GET_SCORE";   // 点剧获取分数
        public const string KEY_DIANJU_KNIFE_STOP_SHOCK = "KEY_DIANJU_KNIFE_STOP_SHOCK"; // 点剧刀停止震动
        public const string KEY_DIANJU_MAX_DISTANCE = "KEY_DIANJU_MAX_DISTANCE"; // 点剧刀最大距离
        public const string KEY_DIANJU_SAFE_DISTANCE = "KEY_DIANJU_SAFE_DISTANCE"; // 点剧刀安全距离
        public const string KEY_WEAPON_READY = "KEY_WEAPON_READY";  // 武器准备
        public const string KEY_WEAPON_THROW = "KEY_WEAPON_THROW";  // 武器可扔
        public const string KEY_HIDE_PANELPVP = "KEY_HIDE_PANELPVP";  // 隐藏panelPVP
        
        //广播信息接收对象
        public const int LAYER_GROUND = 8;
        public const int LAYER_PLAYA = 9;
        public const int LAYER_PLAYB = 10;
        public const int LAYER_WEAPONA = 11;
        public const int LAYER_WEAPONB = 12;
        public const int LAYER_COIN = 13;
        public const int LAYER_WALL = 14;
        public const int LAYER_SIMULATE = 15;
        public const string PLAYER1_EVENT1 = "eventTest";
        public const string PLAYER1_EVENT2 = "footStep";

        //引导站位
        public const string guide_hit_mole = "guide_hit_mole";
        public const string card_on_sit = "card_on_sit";

        public const string close_say = "close_say";
        public const string open_say = "open_say";

        /// <summary>
        /// Upper limits on how many times each ad reward can be claimed; they are only compared
        /// against counts kept elsewhere.
        /// </summary>
        public const int MAXADSNUM = 100;   // 体力可领取次数最大值
        public const int MAXROLEADSNUM = 20;   // 角色可领取次数最大值
        public const int MAXCOINADNUM = 5;      // 合成金币可领取次数最大值
        public const int MAXRESETACTIVITYNUM = 1;   // 重置活动次数最大值
        // 宝箱可领取的广告次数
        public const int DIAMONDBOXADSNUM = 2;
        public const int GOLDBOXADSNUM = 3;
        
        /// <summary>
        /// DateTime.MinValue serves as the "not yet computed" marker for the getter below.
        /// </summary>
        private static DateTime originTime = DateTime.MinValue;       // 时间戳原始时间
        public static DateTime ORIGINTIME
        {
            get
            {
                if (originTime == DateTime.MinValue)
                {
                    // The epoch is treated as UTC and converted to the device's local zone, e.g.
                    // eight hours past midnight on a UTC+8 device; it is cached after the first
                    // read, so a later time zone change is not picked up.
                    originTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                }
                return originTime;
            }
        }

    }
}
