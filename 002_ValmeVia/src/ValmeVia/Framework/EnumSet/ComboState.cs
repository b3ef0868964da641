using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum ComboState
	{
		/// <summary>
		/// Ascending from BROKEN1 as 0, as BasePlayer compares and steps them: broken, normal, pre-combo,
		/// goldilocks (COMBO_SINGLE to GOLDILOCKS3), then COMBO_DOUBLEDOUBLE.
		/// </summary>
		BROKEN1,
		BROKEN2,
		BROKEN3,
		NORMAL1,
		NORMAL2,
		NORMAL3,
		COMBO_PRE1,
		COMBO_PRE2,
		COMBO_PRE3,
		MidAttack = COMBO_PRE3,
		COMBO_SINGLE,
		COMBO_DOUBLE,
		COMBO_TRIPLE,
		GOLDILOCKS3,
		COMBO_DOUBLEDOUBLE
	}
}
