/*
 * Holds a power vector plus two float times, time and upPhaseTime.
 */
using UnityEngine;


namespace ValmeVia.Framework.PropertySet
{
	public struct PowerTime
	{
		public Vector3 power;
		public float time;
		public float upPhaseTime;
	}
}
