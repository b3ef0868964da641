/*
 * Names of game config entries; none is 0, so unset values read none.
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum GameConfigName
	{
		none,
		roundTime,
		pinMingTime,
		pinMingPercentDmg,
		zhongJiTime,
		zhongJiPercentDmg,
		dianJuTime,
		dianJuPercentDmg,
		dianJuBaseDmg,
		dianJuUnlockCups
	}
}
