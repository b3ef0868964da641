using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum ComboState
	{
		/// <summary>
		/// Declared order runs from BROKEN3 as 0 up to COMBO_DOUBLEDOUBLE as 11.
		/// </summary>
		BROKEN3,
		BROKEN2,
		BROKEN1,
		NORMAL3,
		NORMAL2,
		NORMAL1,
		COMBO_PRE1,
		COMBO_PRE2,
		COMBO_SINGLE,
		COMBO_DOUBLE,
		COMBO_TRIPLE,
		COMBO_DOUBLEDOUBLE
	}
}
