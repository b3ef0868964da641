namespace ValmeVia.Framework.EnumSet
{
	public enum ObjState
	{
		NULL,
		STATE_COMINGOUT,
		STATE_STAND,
		STATE_WALK,
		STATE_AI_STANDBY,
		STATE_ATTACK_STANDBY,
		STATE_ATTACK,
		// The partner mole's animator state while the other attacks (PlayerBean sends the same 6).
		STATE_ATTACK_IN=STATE_ATTACK,
		STATE_ATTACK_OVER,
		STATE_HURT,
		STATE_DEFENCE_STANDBY,
		STATE_DEFENCE,
		STATE_DEFENCE_OVER,
		STATE_WIN,
		STATE_WINCIRCLE,
		STATE_DEAD,
		STATE_EATWEAPON,
		STATE_HURTHIDE,
		STATE_HIDEDOWN,
		/// <summary>
		/// STATE_HIDE is an alias with the same value as STATE_HIDEDOWN; both compare equal.
		/// </summary>
		STATE_HIDE=STATE_HIDEDOWN
	}
}
