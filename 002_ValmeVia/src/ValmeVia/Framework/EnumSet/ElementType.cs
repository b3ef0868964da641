/*
 * Element kinds; Empty is 0, so an unset value reads Empty.
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum ElementType
	{
		Empty,
		Wind,
		GrassBlock,
		Fountain,
		Bird,
		HideGrass,
		Lodestone
	}
}
