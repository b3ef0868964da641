/*
 * Runs a single-face BasePlayer that swaps _faceM's material per state. Each Init hook fetches
 * that state's face by key and path, releases the previous material under _curFaceKey and records
 * the new key; a null fetch leaves the face unchanged. Once the player is dead, SetState ignores
 * every later state. The death exit shakes the model, hides it and reports "aiDead" 0.8 s later.
 */
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.Res;
using DG.Tweening;

/// <summary>
/// player shorts.
/// </summary>
public class PlayerShorts : BasePlayer
{
	#region constants
	//材质相关
	string KEY_WIN = "win";
	string KEY_ATTACK = "attack";
	string KEY_HURT = "hurt";
	string KEY_WAIT = "normal";

	string _winFace = "Materials/Players/ShortsMan/duankunan_win_face";
	string _hurtFace = "Materials/Players/ShortsMan/duankunan_gethit_face";
	string _attackFace = "Materials/Players/ShortsMan/duankunan_attack_face";
	string _waitFace = "Materials/Players/ShortsMan/duankunan_wait_face";
	#endregion

	#region method
	protected override void OnTheStart()
	{
		base.OnTheStart();
		
		//一定要在创建完Mtl后 使用
		if(_prop != null)
		{
			// The keys are prefixed only after base.OnTheStart runs, so with id 5 "win" becomes
			// "5_material_face_win". Without a property they stay bare.
			string mtlPre = _prop.id + "_material_face_";
			KEY_WIN = mtlPre + KEY_WIN;
			KEY_ATTACK = mtlPre + KEY_ATTACK;
			KEY_HURT = mtlPre + KEY_HURT;
			KEY_WAIT = mtlPre + KEY_WAIT;
		}
	}

	#region 行为
	protected override void InitStand()
	{
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
			_faceM.sharedMaterial = targetFaceM;
			_curFaceKey = KEY_WAIT;
		}

		base.InitStand();
	}

	protected override void InitAttackStandBy()
	{
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_ATTACK, _attackFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
			_faceM.sharedMaterial = targetFaceM;
			_curFaceKey = KEY_ATTACK;
		}
	
		base.InitAttackStandBy();
	}

	protected override void InitAttack()
	{
		base.InitAttack();
	}

	protected override void InitAttackOver ()
	{
		base.InitAttackOver ();
	}

	protected override void InitHurt()
	{
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
			_faceM.sharedMaterial = targetFaceM;
			_curFaceKey = KEY_HURT;
		}

		base.InitHurt();
	}

	protected override void InitWin()
	{
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_WIN, _winFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
			_faceM.sharedMaterial = targetFaceM;
			_curFaceKey = KEY_WIN;
		}

		base.InitWin();
	}

	protected override void InitDead()
	{
		// Death reuses the hurt face.
		var targetFaceM = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
		if(targetFaceM != null)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
			_faceM.sharedMaterial = targetFaceM;
			_curFaceKey = KEY_HURT;
		}

		base.InitDead();
	}
	#endregion

	#region EXIT
	protected override void ExitHurt ()
	{
		base.ExitHurt ();
		
		// If HP is at or below zero when the hurt state ends, the player moves on to death.
		if (_selfProp.curHp <= 0) {
			SetState (ObjState.STATE_DEAD);
		}
	}

	public override void ExitDead ()
	{
		base.ExitDead ();
		
		// Shakes the model's scale for 0.15 s. ScaleBoom then hides the model and blood effect,
		// clears the attack flag, cancels any pending DelayDead and schedules a new one after 0.8
		// s.
		TweenSettingsExtensions.OnComplete(ShortcutExtensions.DOShakeScale(_showObj.transform, 0.15F, 1F, 10, 90F), delegate {
			this.ScaleBoom();
		});
	}
	
	private void ScaleBoom()
	{
		_showObj.SetActive(false);
		_bloodEffPart.SetActive(false);
		GameManager.S._isStartAttack = false;
		
		this.CancelInvoke("DelayDead");
		this.Invoke("DelayDead", 0.8F);
	}
	
	private void DelayDead(){
		EventManager.S.dispatchEvent("aiDead", string.Empty, this);
	}
	#endregion

	#region UPDATE
	public override void SetState (ObjState state)
	{
		//只死亡一次
		if(objS == ObjState.STATE_DEAD)
		{
			return;
		}

		base.SetState (state);
	}
	#endregion
	#endregion
}
