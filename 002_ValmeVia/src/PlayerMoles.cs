/*
 * Drives a player made of two moles, boy and girl, that sit over four holes and share one
 * BasePlayer state machine. _animTor points at whichever mole is active and _curHoleAnimtor at the
 * hole beneath it, while the other mole's animator is set by hand in the state hooks. The body
 * part that was hit chooses the active mole, and hurt-hide moves that mole to a free hole drawn
 * from _holeList. Each state swaps both face materials through ResourceManager, releasing the old
 * one under its stored key before recording the new key. Guide mode pins the moles to fixed holes
 * and skips AI logic.
 */
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;
using DG.Tweening;
using ValmeVia.Framework.Res;
using System.Collections.Generic;
using Debugger;

/// <summary>
/// Player Moles
/// </summary>
public class PlayerMoles : BasePlayer
{
	#region properties
	//表情key
	protected string _boyFaceKey;
	/// <summary>
	/// These are the keys under which the boy's and girl's current face materials were fetched.
	/// Each swap releases the old material under the stored key before replacing it.
	/// </summary>
	protected string _girlFaceKey;
	#endregion

	#region property
	/// <summary>
	/// These are the two moles' animators. The one not referenced by _animTor is set directly by
	/// the overrides below.
	/// </summary>
	[SerializeField]
	Animator _boyAnimtor;
	[SerializeField]
	Animator _girlAnimtor;
	/// <summary>
	/// Indexed by hole numbers 0 to 3 from _holeList, and by 3 directly in guide mode, so it needs
	/// at least four entries.
	/// </summary>
	[SerializeField]
	Animator[] _holeAnimtors;
	
	/// <summary>
	/// Each state hook replaces the sharedMaterial of these face meshes with one fetched from
	/// ResourceManager.
	/// </summary>
	[SerializeField]
	SkinnedMeshRenderer _faceBoyM;
	[SerializeField]
	SkinnedMeshRenderer _faceGirlM;
	#endregion

	#region private property
	/// <summary>
	/// The hole under the active mole. It is set back to STAND when that mole hides after a hit.
	/// </summary>
	Animator _curHoleAnimtor;
	int _curBoyHole;
	int _curGirlHole;
	/// <summary>
	/// The pool of hole indices that GetRandomHole draws from.
	/// </summary>
	List<int> _holeList;
	#endregion

	#region Constant
	//材质相关
	string KEY_WIN = "win";
	/// <summary>
	/// The KEY_ strings are not const because OnTheStart prefixes them with the property id. For
	/// example, id 7 turns "attack" into "7_material_face_attack".
	/// </summary>
	string KEY_ATTACK = "attack";
	string KEY_HURT = "hurt";
	string KEY_WAIT = "normal";

	/// <summary>
	/// These paths are passed with the matching key to GetNewResources to obtain each face
	/// material.
	/// </summary>
	string _winFace = "Materials/Players/HoleMole/yanshu_win";
	string _hurtFace = "Materials/Players/HoleMole/yanshu_hurt";
	string _attackFace = "Materials/Players/HoleMole/yanshu_attack";
	string _waitFace = "Materials/Players/HoleMole/yanshu_wait";
	#endregion

	#region method
	protected override void OnTheStart()
	{
		// Fills the four hole indices only when the pool is null, so a pool dropped in
		// OnTheDestroy is rebuilt on the next start.
		if(_holeList == null)
		{
			_holeList = new List<int>();
			_holeList.Add(0);
			_holeList.Add(1);
			_holeList.Add(2);
			_holeList.Add(3);
		}

		if(_prop != null)
		{
			// The keys are prefixed before base.OnTheStart runs.
			string mtlPre = _prop.id + "_material_face_";
			KEY_WIN = mtlPre + KEY_WIN;
			KEY_ATTACK = mtlPre + KEY_ATTACK;
			KEY_HURT = mtlPre + KEY_HURT;
			KEY_WAIT = mtlPre + KEY_WAIT;

			base.OnTheStart();

			// Releases the single-face material the base set up under _curFaceKey. It then seeds
			// both mole keys with that key and registers each mole's current face material under
			// it, so later swaps have something to release.
			if(_faceM != null)
			{
				ResourceManager.S.DeleteResources <Material>(_curFaceKey , _faceM.sharedMaterial);
			}
			_boyFaceKey = _curFaceKey;
			_girlFaceKey = _curFaceKey;

			ResourceManager.S.AddNewReources <Material>(_boyFaceKey , _faceBoyM.sharedMaterial);
			ResourceManager.S.AddNewReources <Material>(_girlFaceKey , _faceGirlM.sharedMaterial);
		}

		// Only the girl's animator is sent the coming-out state here.
		if(_girlAnimtor != null && objS == ObjState.STATE_COMINGOUT)
		{
			_girlAnimtor.SetInteger("state" , (int)ObjState.STATE_COMINGOUT);
		}

		// Both draws pass no cur, so each removes its pick. From [0,1,2,3], drawing index 2 and
		// then index 0 puts the boy in hole 2 and the girl in hole 0, leaving [1,3] free. In guide
		// mode both are forced to hole 0 and the boy is hidden.
		_curBoyHole = GetRandomHole();
		if(GameManager.S.needGuide)
		{
			_curBoyHole = 0;
			_boyAnimtor.gameObject.SetActive(false);
		}
		// Moving the animator's parent places the whole mole at the chosen hole's local position.
		_boyAnimtor.transform.parent.localPosition = _holeAnimtors[_curBoyHole].transform.localPosition;

		_curGirlHole = GetRandomHole();
		if(GameManager.S.needGuide)
		{
			_curGirlHole = 0;
		}
		_girlAnimtor.transform.parent.localPosition = _holeAnimtors[_curGirlHole].transform.localPosition;

		// Integer Random.Range excludes its upper bound, so this yields 0 or 1, an even choice of
		// active mole. Guide mode always picks the girl.
		bool isBoy = Random.Range(0 , 2) > 0;
		_animTor = isBoy ? _boyAnimtor : _girlAnimtor;
		if(GameManager.S.needGuide)
		{
			isBoy = false;
			_animTor = _girlAnimtor;
		}
		_curHoleAnimtor = _holeAnimtors[isBoy ? _curBoyHole : _curGirlHole];
	}

	/// <summary>
	/// Releases both face materials under their current keys after the base teardown, then drops
	/// the hole pool.
	/// </summary>
	protected override void OnTheDestroy()
	{
		base.OnTheDestroy();

		ResourceManager.S.DeleteResources <Material> (_boyFaceKey , _faceBoyM.sharedMaterial);
		ResourceManager.S.DeleteResources <Material> (_girlFaceKey , _faceGirlM.sharedMaterial);

		if(_holeList != null)
		{
			_holeList.Clear();
			_holeList = null;
		}
	}

	public override void InitProperty(PlayerProperty prop, ActionProperty actionProperty = null)
	{
		base.InitProperty(prop, actionProperty );
	}

	/// <summary>
	/// Draws a hole uniformly from _holeList. With no cur it removes the pick; with cur it writes
	/// cur into the drawn slot, swapping the old hole back in so the count stays the same. For
	/// example, with pool [1,3], cur 2 and index 1 drawn, it returns 3 and the pool becomes [1,2].
	/// An empty pool makes the index access throw.
	/// </summary>
	int GetRandomHole(int cur = -1)
	{
		int ra = Random.Range(0 , _holeList.Count);
		int result = _holeList[ra];

		if(cur >= 0)
		{
			_holeList[ra] = cur;
		}
		else
		{
			_holeList.Remove(result);
		}

		return result;
	}

	/// <summary>
	/// Does mole-specific work for two states, then always passes the state to the base machine.
	/// </summary>
	public override void SetState (ObjState state)
	{
		// After a hit, the active mole's hole goes back to STAND and that mole moves to a new
		// hole. The boy relocates only outside guide mode. The girl always draws a new hole, but
		// in guide mode she is then pinned to hole 3 and a guide event is sent.
		if(state == ObjState.STATE_HURTHIDE)
		{
			bool isBoy = _animTor == _boyAnimtor;
			_curHoleAnimtor.SetInteger("state" , (int)ObjState.STATE_STAND);

			if(isBoy)
			{
				if(!GameManager.S.needGuide)
				{
					_curBoyHole = GetRandomHole(_curBoyHole);
					_curHoleAnimtor = _holeAnimtors[_curBoyHole];
					_boyAnimtor.transform.parent.localPosition = _curHoleAnimtor.transform.localPosition;
				}
			}
			else
			{
				_curGirlHole = GetRandomHole(_curGirlHole);
				if(GameManager.S.needGuide)
				{
					_curGirlHole = 3;
					EventManager.S.dispatchEvent("guide_hit_mole");
				}
				_curHoleAnimtor = _holeAnimtors[_curGirlHole];
				_girlAnimtor.transform.parent.localPosition = _curHoleAnimtor.transform.localPosition;
			}
		}
		else if(state == ObjState.STATE_ATTACK_STANDBY)
		{
			// Points _curHoleAnimtor back at the active mole's hole. The state is forwarded to the
			// other mole only if its animator has a controller.
			bool isBoy = _animTor == _boyAnimtor;
			_curHoleAnimtor = _holeAnimtors[isBoy ? _curBoyHole : _curGirlHole];

			var other = isBoy ? _girlAnimtor : _boyAnimtor;
			if(other.runtimeAnimatorController != null)
			{
				other.SetInteger("state" , (int)state);
			}
		}
	
		base.SetState (state);
	}

	protected override void InitStand()
	{
		if(objPreS == ObjState.STATE_HURT)
		{
			Debuger._i("检测受伤" + this._animTor);
		}

		// Both moles get the wait face. Each old material is released under its own key, but the
		// shared new one is registered once under KEY_WAIT.
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_boyFaceKey, _faceBoyM.sharedMaterial);
			_boyFaceKey = KEY_WAIT;
			_faceBoyM.sharedMaterial = targetFaceM;

			ResourceManager.S.DeleteResources<Material>(_girlFaceKey, _faceGirlM.sharedMaterial);
			_girlFaceKey = KEY_WAIT;
			_faceGirlM.sharedMaterial = targetFaceM;

			ResourceManager.S.AddNewReources<Material>(KEY_WAIT, targetFaceM);
		}

		base.InitStand();
	}

	/// <summary>
	/// In guide mode the AI logic is skipped entirely.
	/// </summary>
	protected override void AILogic()
	{
		if(GameManager.S.needGuide)
		{
			return;
		}

		base.AILogic();
	}

	protected override void InitAttackStandBy()
	{
		// Both moles get the attack face and _curFaceKey follows it. If the load returns null, the
		// faces stay as they are.
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_ATTACK, _attackFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_boyFaceKey, _faceBoyM.sharedMaterial);
			ResourceManager.S.DeleteResources<Material>(_girlFaceKey, _faceGirlM.sharedMaterial);
	
			_boyFaceKey = KEY_ATTACK;
			_girlFaceKey = KEY_ATTACK;

			_faceBoyM.sharedMaterial = targetFaceM;
			_faceGirlM.sharedMaterial = targetFaceM;

			ResourceManager.S.AddNewReources<Material>(KEY_ATTACK, targetFaceM);
			_curFaceKey = KEY_ATTACK;
		}

		base.InitAttackStandBy();
	}

	protected override void InitAttack()
	{
		// Only the mole not referenced by _animTor is sent ATTACK_IN here; the base call follows.
		bool isBoy = _animTor == _boyAnimtor;
		
		var other = isBoy ? _girlAnimtor : _boyAnimtor;
		other.SetInteger("state" , (int)ObjState.STATE_ATTACK_IN);
		
		base.InitAttack();
	}

	protected override void InitAttackOver()
	{
		bool isBoy = _animTor == _boyAnimtor;

		var other = isBoy ? _girlAnimtor : _boyAnimtor;
		other.SetInteger("state" , (int)ObjState.STATE_ATTACK_OVER);

		base.InitAttackOver();
	}
	
	/// <summary>
	/// Only the active mole gets the hurt face, and the other mole is reset to the wait face.
	/// </summary>
	protected override void InitHurt()
	{
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
		if(targetFaceM != null)
		{
			if(_animTor == _boyAnimtor)
			{
				ResourceManager.S.DeleteResources<Material>(_boyFaceKey, _faceBoyM.sharedMaterial);
				_faceBoyM.sharedMaterial = targetFaceM;
				_boyFaceKey = KEY_HURT;

				var otherFaceM = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
				if(otherFaceM != null)
				{
					ResourceManager.S.DeleteResources<Material>(_girlFaceKey, _faceGirlM.sharedMaterial);
					_faceGirlM.sharedMaterial = otherFaceM;
					_girlFaceKey = KEY_WAIT;
				}
			}
			else
			{
				ResourceManager.S.DeleteResources<Material>(_girlFaceKey, _faceGirlM.sharedMaterial);
				_faceGirlM.sharedMaterial = targetFaceM;
				_girlFaceKey = KEY_HURT;

				var otherFaceM = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
				if(otherFaceM != null)
				{
					ResourceManager.S.DeleteResources<Material>(_boyFaceKey, _faceBoyM.sharedMaterial);
					_faceBoyM.sharedMaterial = otherFaceM;
					_boyFaceKey = KEY_WAIT;
				}
			}
		}

		base.InitHurt();
	}

	/// <summary>
	/// Both moles take the win face. The animator of the mole not in _animTor is set to WIN here,
	/// but only when the material loaded.
	/// </summary>
	protected override void InitWin()
	{
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_WIN, _winFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_boyFaceKey, _faceBoyM.sharedMaterial);
			ResourceManager.S.DeleteResources<Material>(_girlFaceKey, _faceGirlM.sharedMaterial);

			_boyFaceKey = KEY_WIN;
			_girlFaceKey = KEY_WIN;
			
			_faceBoyM.sharedMaterial = targetFaceM;
			_faceGirlM.sharedMaterial = targetFaceM;
			
			ResourceManager.S.AddNewReources<Material>(KEY_WIN, targetFaceM);
			_curFaceKey = KEY_WIN;

			if(_animTor == _boyAnimtor)
			{
				_girlAnimtor.SetInteger("state" , (int)ObjState.STATE_WIN);
			}
			else
			{
				_boyAnimtor.SetInteger("state" , (int)ObjState.STATE_WIN);
			}
		}

		base.InitWin();
	}

	/// <summary>
	/// Death reuses the hurt face on both moles. It sets the other mole's animator to DEAD, again
	/// only when the material loaded.
	/// </summary>
	protected override void InitDead()
	{
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_boyFaceKey, _faceBoyM.sharedMaterial);
			ResourceManager.S.DeleteResources<Material>(_girlFaceKey, _faceGirlM.sharedMaterial);
			
			_boyFaceKey = KEY_HURT;
			_girlFaceKey = KEY_HURT;
			
			_faceBoyM.sharedMaterial = targetFaceM;
			_faceGirlM.sharedMaterial = targetFaceM;
			
			ResourceManager.S.AddNewReources<Material>(KEY_HURT, targetFaceM);
			_curFaceKey = KEY_HURT;

			if(_animTor == _boyAnimtor)
			{
				_girlAnimtor.SetInteger("state" , (int)ObjState.STATE_DEAD);
			}
			else
			{
				_boyAnimtor.SetInteger("state" , (int)ObjState.STATE_DEAD);
			}
		}

		base.InitDead();
	}

	public override void BeAttacked(HurtPart part, WeaponKnife3D murder , Vector3 hitpoint, HurtPart boomPart = HurtPart.HURT_NULL)
	{
		// The multiplier is 2 for boom-in and 1 for boom-out; otherwise it is the property's crit
		// for head, body or leg. Any other part gives 0, and the hit is ignored before the weapon
		// is touched.
		int multy = boomPart == HurtPart.HURT_BOOM_IN ? 2 : 
			boomPart == HurtPart.HURT_BOOM_OUT ? 1 : 
			part == HurtPart.HURT_HEAD ? _prop.headCrit : 
			part == HurtPart.HURT_BODY ? _prop.bodyCrit : 
			part == HurtPart.HURT_LEG ? _prop.legCrit : 0;

		if(multy == 0)
		{
			return;
		}

		// Subscribes the weapon's DestroySelf to WeaponHurtControl, so whatever raises that event
		// can remove the weapon.
		WeaponHurtControl += murder.DestroySelf;

		BasePlayer unit = murder._player;
		// Damage is weapon damage × multiplier × the attacker's damage multiple, truncated by the
		// int cast. For example, 10 × 2 × 1.25 removes 25 HP, while 10 × 3 × 0.55 = 16.5 removes
		// 16.
		float hurt = unit._selfProp.curDmg * multy * unit.GetMultipleDmg();

		Debuger._i (string.Format("伤害总值{0}  武器伤害:{1}  参数:{2}  倍数:{3}" , hurt , unit._selfProp.curDmg , multy , unit.GetMultipleDmg()));
		AddHP(- (int)hurt);

		bool isCrit = false;
		// A hit is flagged as crit only when this player is AI and the multiplier is above 1 or
		// the boom part comes after HURT_LEG in the enum.
		if(multy > 1 || boomPart > HurtPart.HURT_LEG)
		{
			if(isAi)
			{
				isCrit = true;
			}
		}

		
		// The hit point is converted to screen space and scaled by ScreenScale, then sent with the
		// damage on the "crit" event.
		Vector3 v3 = Camera.main.WorldToScreenPoint(hitpoint) * GameManager.S.ScreenScale;
		BloodStruct bs = new BloodStruct(isCrit, (int)hurt, v3);
		EventManager.S.dispatchEvent("crit" , null , bs);

		// In Balloon mode every counted hit doubles the opponent's score.
		if(GameManager.S.gamemode == GameMode.Balloon)
		{
			GameManager.S.GetOtherPlayer(this).doubleScore();
		}

		// Head and boom hits play the crit sound; all other hits play the hurt sound.
		if(boomPart == HurtPart.HURT_BOOM_IN || boomPart == HurtPart.HURT_BOOM_OUT || part == HurtPart.HURT_HEAD)
		{
			AudioManager.S.PlayAudio ("audio_crit_boy");
		}
		else
		{
			AudioManager.S.PlayAudio ("audio_hurt_boy");
		}

		// On death, the weapon is still scheduled for removal at the end of the method. While
		// alive, an AI player shakes the camera for parts at or after HURT_LEG in the enum.
		if(IsDead())
		{
			SetState (ObjState.STATE_DEAD);
		}
		else
		{
			if(isAi && part >= HurtPart.HURT_LEG)
			{
				GameManager.S._camera._shake = 0.1f;
			}

			// When the state may not change to hurt, the weapon is scheduled for removal after
			// 0.45 s, and the mole swap and SetHurt are skipped.
			if(CantChangeToHurt())
			{
				murder.Invoke("DestroySelf", 0.45f);
				return;
			}

			// A head hit makes the girl the active mole and a body hit makes it the boy. Other
			// parts keep the current mole, and SetHurt then acts on it.
			if(part == HurtPart.HURT_HEAD)
			{
				_animTor = _girlAnimtor;
				_curHoleAnimtor = _holeAnimtors[_curGirlHole];
			}
			else if(part == HurtPart.HURT_BODY)
			{
				_animTor = _boyAnimtor;
				_curHoleAnimtor = _holeAnimtors[_curBoyHole];
			}

			SetHurt();
		}

		murder.Invoke("DestroySelf", 0.45f);
	}

	/// <summary>
	/// Makes the mole whose world z is farther from zero the active one, along with its hole. On a
	/// tie the girl is chosen.
	/// </summary>
	protected override void SetHurtPrepare()
	{
		if(Mathf.Abs (_boyAnimtor.transform.position.z) > Mathf.Abs (_girlAnimtor.transform.position.z))
		{
			_animTor = _boyAnimtor;
			_curHoleAnimtor = _holeAnimtors[_curBoyHole];
		}
		else
		{
			_animTor = _girlAnimtor;
			_curHoleAnimtor = _holeAnimtors[_curGirlHole];
		}
	}

	/// <summary>
	/// Sends the other mole back to STAND before the base exit. It then restores the wait face on
	/// both moles and points _curFaceKey at it.
	/// </summary>
	protected override void ExitAttackOver()
	{
		var other = _animTor == _boyAnimtor ? _girlAnimtor : _boyAnimtor;
		other.SetInteger("state" , (int)ObjState.STATE_STAND);

		base.ExitAttackOver();

		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_boyFaceKey, _faceBoyM.sharedMaterial);
			ResourceManager.S.DeleteResources<Material>(_girlFaceKey, _faceGirlM.sharedMaterial);
			
			_boyFaceKey = KEY_WAIT;
			_girlFaceKey = KEY_WAIT;
			
			_faceBoyM.sharedMaterial = targetFaceM;
			_faceGirlM.sharedMaterial = targetFaceM;
			
			ResourceManager.S.AddNewReources<Material>(KEY_WAIT, targetFaceM);
			_curFaceKey = KEY_WAIT;
		}
	}
	
	/// <summary>
	/// If HP is zero or below when the hurt state ends, the player moves on to death.
	/// </summary>
	protected override void ExitHurt()
	{
		base.ExitHurt();

		if(_selfProp.curHp <= 0)
		{
			SetState (ObjState.STATE_DEAD);
		}
	}

	protected override void ExitDefence()
	{
		base.ExitDefence();
	}

	protected override void ExitWin()
	{
		base.ExitWin();
	}

	/// <summary>
	/// After the base exit, shakes the shown object's scale for 0.15 s (strength 1, vibrato 10,
	/// randomness 90) and calls ScaleBoom when the tween completes.
	/// </summary>
	public override void ExitDead ()
	{
		base.ExitDead ();

		TweenSettingsExtensions.OnComplete(ShortcutExtensions.DOShakeScale(_showObj.transform, 0.15F, 1F, 10, 90F), delegate {
			this.ScaleBoom();
		});
	}

	/// <summary>
	/// Hides the model and blood effect, clears the global attack flag and reports death 2 s later.
	/// CancelInvoke keeps at most one DelayDead pending.
	/// </summary>
	private void ScaleBoom()
	{
		_showObj.SetActive(false);
		_bloodEffPart.SetActive(false);
		GameManager.S._isStartAttack = false;

		this.CancelInvoke("DelayDead");
		this.Invoke("DelayDead", 2F);
	}

	/// <summary>
	/// Tells listeners through "aiDead" that this player is gone, passing itself as the payload.
	/// </summary>
	private void DelayDead(){
		EventManager.S.dispatchEvent("aiDead", string.Empty, this);
	}

	protected override void ExitComing()
	{
		base.ExitComing();
	}
	#endregion
}
