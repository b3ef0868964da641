/*
 * Card states; Null is 0, so an unset value reads Null.
 */
using UnityEngine;



namespace ValmeVia.Framework.EnumSet
{
	public enum CardState
	{
		Null,
		Card_ComeOut1,
		Card_ComeOut2,
		Card_MovePos,
		Card_SwitchPos
	}
}
