/*
 * Mutable per-player battle state covering score, hp, damage, coins, level, timers and flags, with
 * no behaviour of its own. Defaults leave attacks enabled, the combo at ComboState.NORMAL1, the
 * player visible and zoneBit at 1.
 */
using ValmeVia.Framework.EnumSet;

namespace ValmeVia.Framework.PropertySet
{
    public class SelfProperty
    {
        public int curScore;
        public int curHp;
        public int curMaxHp;
        public int curDmg;
        public int curCoins;
        public int curLv;
        public float cdTime;
        public bool atkSwitch = true;
        public float runTime;
        public bool isGold;
        public ComboState comboS = ComboState.NORMAL1;

        /// <summary>
        /// Protected, so only subclasses can read or set award.
        /// </summary>
        protected int award;

        public int hitExtra;
        public int injuryExtra;
        public int alwaysWin;
        public int alwaysFail;

        public int alwaysHit;
        public int alwaysUnHit;

        /// <summary>
        /// 强制击中标记
        /// </summary>
        public bool mustHit;

        /// <summary>
        /// 强制伤害标记
        /// </summary>
        public bool mustInjury;

        /// <summary>
        /// 是否隐身
        /// </summary>
        public bool isHide = false;

        /// <summary>
        /// Starts at 1 rather than the default 0.
        /// </summary>
        public int zoneBit = 1;

        public SelfProperty()
        {

        }
    }
}
