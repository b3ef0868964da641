namespace ValmeVia.Framework.EnumSet
{
	public enum MissionType
	{
		/// <summary>
		/// MissionProperty.eventType (Mission table): missions whose shown count is eventCount.
		/// </summary>
		UNLOCK_ROLE_BY_ROLE_FRAGMENT = 7,
		WIN_BATTLE_WITH_SPECIFIC_ROLE_NUM = 9,
		WIN_CUP_BATTLE_WITH_SPECIFIC_ROLE_NUM = 10,
		WIN_BATTLE_WITH_ONE_OF_ROLES_NUM_IN_GLOBAL_FIXED_ROLE_TEAM = 11
	}
}
