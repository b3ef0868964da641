/*
 * Runs a state machine for a game object: SetState swaps the current ObjState, calls the exit hook
 * for the previous state, then the entry hook for the new one, and records the new state as
 * previous. Every hook is an empty virtual for subclasses to override, except the hurt and win
 * entries, which cancel a pending StateToAttack invoke when isAi is set. Exceptions during a
 * change are caught and logged.
 */
using UnityEngine;
using ValmeVia.Framework.EnumSet;

public class BaseInterface : MonoBehaviour {
	[HideInInspector]
	public ObjState objS;
	/// <summary>
	/// Compared with ObjState.NULL in SetState to detect the first change.
	/// </summary>
	protected ObjState objPreS;
	/// <summary>
	/// Set true by the first change and by each InitState call.
	/// </summary>
	protected bool _isState;
	protected string _curFaceKey;

	[HideInInspector]
	public bool isAi = true;
	public virtual void SetState(ObjState state){
		try{
			// Re-setting the same state returns early, so no hooks rerun.
			if(objS == state)
				return;
			objS = state;
			// On the first change objPreS is still NULL and is treated as STATE_COMINGOUT,
			// so ExitComing runs before the first entry hook.
			if(objPreS == ObjState.NULL){
				objPreS = ObjState.STATE_COMINGOUT;
				_isState = true;
			}
			// The exit hook runs before the entry hook; for example, STAND to ATTACK runs nothing
			// for STAND, then InitAttack.
			ExitState(objPreS);
			InitState(state);
			objPreS = state;
		}catch(System.Exception ex){
			// If a hook throws, objS already holds the new state but objPreS keeps the old one, so
			// the next change exits the old state again.
			Debugger.Debuger._i(ex.ToString());
		}
	}
	protected virtual void InitState(ObjState state){
		_isState = true;
		// A state with no case here runs no entry hook, but _isState is still set.
		switch(state){
		case ObjState.STATE_COMINGOUT:
			InitComing();
			break;
		case ObjState.STATE_STAND:
			InitStand();
			break;
		case ObjState.STATE_WALK:
			InitWalk();
			break;
		case ObjState.STATE_ATTACK_STANDBY:
			InitAttackStandBy();
			break;
		case ObjState.STATE_ATTACK:
			InitAttack();
			break;
		case ObjState.STATE_ATTACK_OVER:
			InitAttackOver();
			break;
		case ObjState.STATE_DEFENCE:
			InitDefence();
			break;
		case ObjState.STATE_DEFENCE_OVER:
			InitDefenceOver();
			break;
		case ObjState.STATE_DEFENCE_STANDBY:
			InitDefenceStandBy();
			break;
		case ObjState.STATE_HURT:
			InitHurt();
			break;
		case ObjState.STATE_WIN:
			InitWin();
			break;
		case ObjState.STATE_WINCIRCLE:
			break;
		case ObjState.STATE_DEAD:
			InitDead();
			break;
		case ObjState.STATE_EATWEAPON:
			InitEatWeapon();
				break;
		case ObjState.STATE_HIDEDOWN:
				InitDeadHide();
			break;
		}
	}
	protected virtual void ExitState(ObjState state){
		switch (state) {
		case ObjState.STATE_COMINGOUT:
			ExitComing();
			break;
		case ObjState.STATE_STAND:
			break;
		case ObjState.STATE_ATTACK_STANDBY:
				// AI objects leaving attack standby run ExitAttack rather than ExitAttackStandby.
				if(isAi)
					ExitAttack();
				else
					ExitAttackStandby();
			break;
		case ObjState.STATE_ATTACK:
			break;
		case ObjState.STATE_ATTACK_OVER:
			ExitAttackOver();
			break;
		case ObjState.STATE_DEFENCE_STANDBY:
		case ObjState.STATE_DEFENCE:
		case ObjState.STATE_DEFENCE_OVER:
			break;
		case ObjState.STATE_HURT:
				ExitHurt();
			break;
		case ObjState.STATE_WIN:
			ExitWin();
			break;
		case ObjState.STATE_DEAD:
			break;
		case ObjState.STATE_EATWEAPON:
			ExitEatWeapon();
			break;
		case ObjState.STATE_HIDEDOWN:
			ExitDeadHide();
			break;
		}
	}

	protected virtual void InitComing(){
	}
	protected virtual void ExitComing(){
	}
	protected virtual void InitStand(){
	}
	protected virtual void InitWalk(){
	}
	protected virtual void InitAttackStandBy(){
	}
	protected virtual void ExitAttackStandby(){
	}
	protected virtual void InitAttack(){
	}
	protected virtual void ExitAttack(){
	}
	protected virtual void InitAttackOver(){
	}
	protected virtual void ExitAttackOver(){
	}
	protected virtual void InitDefence(){
	}
	protected virtual void ExitDefence(){

	}
	protected virtual void InitDefenceOver(){
	}
	protected virtual void InitDefenceStandBy(){
	}
	protected virtual void InitHurt(){
		if(isAi){
			// Drops a pending StateToAttack scheduled with Invoke, so it cannot fire after the
			// hit.
			CancelInvoke("StateToAttack");
		}
	}
	protected virtual void ExitHurt(){
	}
	protected virtual void InitWin(){
			if(isAi){
				CancelInvoke("StateToAttack");
			}
	}
	protected virtual void ExitWin(){
	}
	protected virtual void InitWinCircle(){
	}
	protected virtual void ExitWinCircle(){
	}
	protected virtual void InitDead(){
	}
	/// <summary>
	/// AnimPlayer invokes a method of this name on its Bird.
	/// </summary>
	public virtual void ExitDead(){
	}
	protected virtual void InitEatWeapon(){
	}
	protected virtual void ExitEatWeapon(){
	}
	protected virtual void InitDeadHide(){
	}
	protected virtual void ExitDeadHide(){
	}
}
