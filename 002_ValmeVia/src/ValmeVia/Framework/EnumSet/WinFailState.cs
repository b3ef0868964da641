using UnityEngine;



namespace ValmeVia.Framework.EnumSet
{
	/// <summary>
	/// Ordered from FAIL3 at 0 through NORMAL at 3 to WIN3 at 6.
	/// </summary>
	public enum WinFailState
	{
		FAIL3,
		FAIL2,
		FAIL1,
		NORMAL,
		WIN1,
		WIN2,
		WIN3
	}
}
