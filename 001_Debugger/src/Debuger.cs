/*
 * Wraps Unity's Debug.Log, LogWarning and LogError in static methods that print only while one
 * shared static switch is true.
 */
using UnityEngine;

namespace Debugger
{
	/// <summary>
	/// 说明：
	/// 
	/// 打印类
	/// </summary>
	public class Debuger
	{
		public Debuger ()
		{
		}

		/// <summary>
		/// Setting this false mutes all three methods at once.
		/// </summary>
		public static bool _logSwitch = true;

		public static void _i (object message)
		{
			if (_logSwitch) {
				Debug.Log (message);
			}
		}

		public static void _w (object message)
		{
			if (_logSwitch) {
				Debug.LogWarning (message);
			}
		}

		public static void _e (object message)
		{
			if (_logSwitch) {
				Debug.LogError (message);
			}
		}
	}
}
