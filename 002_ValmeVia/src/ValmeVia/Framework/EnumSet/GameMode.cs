/*
 * Modes are numbered from 1: PVP 1, DianJu 2, Balloon 3; 0 is unnamed.
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum GameMode
	{
		PVP = 1,
		DianJu,
		Balloon,
	}
}
