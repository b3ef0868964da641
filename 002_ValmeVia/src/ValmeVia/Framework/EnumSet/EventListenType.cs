namespace ValmeVia.Framework.EnumSet
{
	public enum EventListenType
	{
		/// <summary>
		/// The names are the EventManager event names (ToString), as ConstantSet.KEY_REWARD and KEY_BOX.
		/// </summary>
		reward,
		box
	}
}
