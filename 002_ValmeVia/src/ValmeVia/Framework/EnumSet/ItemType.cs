namespace ValmeVia.Framework.EnumSet
{
	public enum ItemType
	{
		/// <summary>
		/// ItemProperty.type (Item table): 1 the coin, 2 a role fragment.
		/// </summary>
		item = 1,
		fragment = 2
	}
}
