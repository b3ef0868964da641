/*
 * Hurt parts; HURT_NULL is 0, so an unset value reads HURT_NULL.
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum HurtPart
	{
		HURT_NULL,
		HURT_LEG,
		HURT_BODY,
		HURT_HEAD,
		HURT_BOOM_OUT,
		HURT_BOOM_IN,
	}
}
