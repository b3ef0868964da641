/*
 * Four ad type identifiers, valued 0 through 3 in declaration order.
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum ADType
	{
		jiesuan,
		jiesuanshuangbei,
		renwushuaxin,
		renwushuangbei,
	}
}
