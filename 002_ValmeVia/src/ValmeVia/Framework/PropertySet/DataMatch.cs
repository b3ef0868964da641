/*
 * Small data structs: a pair of int counts, plus serializable groups of UI references for a
 * two-slot icon and an HP bar with level text.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


namespace ValmeVia.Framework.PropertySet
{
	public struct DataMatch
	{
		public int afterN;
		public int improveN;
	}

	[Serializable]
	public struct DynamicIcon
	{
		public Transform root;
		public Image icon1;
		public Spine.Unity.SkeletonAnimation ani1;
		public Image icon2;
		public Spine.Unity.SkeletonAnimation ani2;
	}

	[System.Serializable]
	public struct DynamicHp
	{
		public Image hp;
		public Image dynamicHp;
		public Text lv;
	}
}
