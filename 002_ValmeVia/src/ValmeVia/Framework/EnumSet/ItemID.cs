namespace ValmeVia.Framework.EnumSet
{
	public enum ItemID
	{
		/// <summary>
		/// Item ids of the Item table.
		/// </summary>
		Coin = 10001
	}
}
