using UnityEngine;

using ValmeVia.Viewer;

using ValmeVia.Event;
using ValmeVia.Common;

namespace ValmeVia.Framework.EnumSet
{
	public enum GameMode
	{
		/// <summary>
		/// Numbering starts at 1: DianJu is 2, Balloon 3, and default 0 names no member.
		/// </summary>
		PVP = 1,
		DianJu,
		Balloon,
	}
}
