using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// A base property attribute for choosing data defined in a SkeletonData.
	/// Use this to create your own specialized attributes.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class SpineAttributeBase : PropertyAttribute {
		/// <summary>If the attribute refers to a piece of data in Spine, it should store the "path" to retrieve that assets with this string, so that the user doesn't have to do it manually.</summary>
		public string dataField = "";
		/// <summary>Optional: Sets a filter for show entries that only start with this string.</summary>
		public string startsWith = "";
		/// <summary>Optional: Include an explicit "None" option if your field is not being set with Reflection.</summary>
		public bool includeNone = true;
	}
}
