/*
 * UI enums: level ordering, panel identifiers, and the byte-sized PanelType and PanelHideMask.
 */
using UnityEngine;

namespace ValmeVia.Framework.EnumSet
{
	public enum UILevel
	{
		LEVEL_BACKGROUND,
		LEVEL_COMMON,
		LEVEL_POPUI,
		LEVEL_DIALOG,
		LEVEL_FORWARD
	}

	public enum UIPanelType
	{
		MenuPanel,
		PvpSelectPanel,
		GameRunPanel,
		SelectRolePanel,
		UpgradeRolePanel,
		LoadingPanel,
		GameOverPanel,
		RewardPanel,
		SignInPanel,
		TotalTaskPanel,
		BoxPanel,
		SawPanel,
	}

	public enum PanelType : byte
	{
		Bottom = 0,
		Auto = 1,
		Top = 2
	}

	/// <summary>
	/// Each value is a single bit, so UnInteractive | Hide gives 0x03, which has no named member.
	/// </summary>
	public enum PanelHideMask : byte
	{
		None = 0x00,
		UnInteractive = 0x01,
		Hide = 0x02
	}

}
