/*
 * Runs a BasePlayer whose eating state is timed. Entering it resets _chewTime and sets the
 * animator bool "isEat", and UpdateData adds frame time while that bool is set. Once more than 15
 * s pass, it clears the bool and returns to STAND if the player is still eating. Leaving the eat
 * state fires WeaponHurtControl, and death reports "aiDead" at once.
 */
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;
using Debugger;

/// <summary>
/// 食人鱼
/// </summary>
public class PlayerPiranha : BasePlayer
{
	private float _chewTime;
	private const float _chewTimeGap = 15F;
	private bool _isAttackOverOpen;

	#region method

	#region States
	protected override void InitEatWeapon()
	{
		_chewTime = 0F;
		_animTor.SetBool ("isEat", true);
		base.InitEatWeapon ();
	}

	protected override void UpdateData ()
	{
		base.UpdateData ();
		if (_animTor != null && _animTor.GetBool ("isEat")) {
			_chewTime += Time.deltaTime;
			if (_chewTime > _chewTimeGap) {
				_chewTime = 0F;
				_animTor.SetBool ("isEat", false);

				if (objS == ObjState.STATE_EATWEAPON) {
					this.SetState (ObjState.STATE_STAND);
				}
			}
		}
	}

	protected override void ExitHurt ()
	{
		base.ExitHurt ();
		
		if (_selfProp.curHp <= 0) {
			SetState (ObjState.STATE_DEAD);
		}
	}
	
	#endregion
	
	protected override void ExitEatWeapon ()
	{
		base.ExitEatWeapon ();

		if (WeaponHurtControl != null) {
			WeaponHurtControl ();
		}
	}
	#endregion

	public override void ExitDead ()
	{
		base.ExitDead ();

		// This only logs whether the group still has members; the event below is sent either way.
		if(_prop.groupID.Count > 0)
		{
			Debuger._i (" Another one come Out!!");
		}
		else
		{
			Debuger._i (" All players In Group is over!!");
		}

		EventManager.S.dispatchEvent("aiDead", string.Empty, this);
	}

	protected override void ExitComing ()
	{
		base.ExitComing ();
		_animTor.SetBool ("isEat", false);
	}
}
