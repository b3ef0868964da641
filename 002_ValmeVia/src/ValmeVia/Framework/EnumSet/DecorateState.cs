/*
 * Four decoration kinds, numbered 0 to 3 in declaration order.
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum DecorateState
	{
		DecorateCoin,
		DecorateCup,
		DecorateCard,
		DecorateKill
	}
}
