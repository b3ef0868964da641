// Key ids of the player's key values (KnifeCommonProto.KeyValue.id).
namespace KnifeKeyProto
{
    public enum Key
    {
        KEY_NEW_PLAYER_TASK_DONE = 1,
        // 2..8 are the sign-in days 1..7.
        KEY_NEW_PLAYER_TASK_DONE_STEP_2 = 9,

        /// <summary>
        /// Game keys start at 10101, well above the sign-in range. Every member needs its own
        /// value, or ToString of that id could give either name.
        /// </summary>
        KEY_PLAYER_NO_ADS = 10101,
        KEY_KILL_PLAYER_TASK_KILL_NUM = 10102,
        KEY_KILL_PLAYER_TASK_KILL_STATE = 10103,
        KEY_SEE_ADVER_NUM = 10104,
        KEY_GOLD_BOX_DOUBLE_NUM_WHEN_BATTLE_END = 10105,
        KEY_DIAMONDS_BOX_DOUBLE_NUM_WHEN_BATTLE_END = 10106,
        KEY_ELECTRIC_SAW_WIN_TIMES = 10107,
        KEY_RESET_ACTIVITY_NUM = 10108,
        KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD = 10109,
        KEY_ADVE_NUM_FOR_UNLOCK_PLAYER = 10110,
    }
}
