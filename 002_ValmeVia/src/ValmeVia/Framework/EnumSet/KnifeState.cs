/*
 * Knife states in order, from STATE_INIT (0) to STATE_STOP (3).
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum KnifeState
	{
		STATE_INIT,
		STATE_READYTOMOVE,
		STATE_MOVING,
		STATE_STOP
	}
}
