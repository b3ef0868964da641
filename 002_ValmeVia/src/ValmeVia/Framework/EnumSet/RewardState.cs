/*
 * Reward states, numbered 0 (NEWBIEGUIDE) to 6 (NORMAL) in order.
 */
using UnityEngine;
namespace ValmeVia.Framework.EnumSet
{
	public enum RewardState
	{
		NEWBIEGUIDE,
		GAMEOVER,
		TOTALTASK,
		KILLTASK,
		SIGNIN,
		SPECIALMODE,
		NORMAL,
	}
}
