/*
 * Drives a tumbler-style player model that rocks back and forth around its local X axis and
 * changes its face material with each state. Damage, leaving an attack and reaching attack-over
 * each restart the rocking at full tilt, and every DOTween swing schedules the next one until the
 * tilt has decayed to zero. Face materials are loaded from ResourceManager under keys that
 * OnTheStart prefixes with the property id. Hurt with no HP left leads to the dead state, which
 * blocks later state changes. Leaving the dead state shakes and hides the model, then dispatches
 * "aiDead" after a delay.
 */
using UnityEngine;
using ValmeVia.Framework.Res;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;

public class PlayerTumbler : BasePlayer
{
	/// <summary>
	/// Sign of the next swing's target angle. It flips after each finished swing and on each new
	/// push.
	/// </summary>
	private bool _isForward;

	/// <summary>
	/// Peak tilt in degrees for the next swing. It starts at _maxMag and drops by one per finished
	/// swing.
	/// </summary>
	private float _moveMagnitude;

	private string KEY_WIN = "win";

	private string KEY_ATTACK = "attack";

	private string KEY_HURT = "hurt";

	private string KEY_WAIT = "normal";

	private string _winFace = "Materials/Players/Tumbler/budaoweng_win";

	private string _hurtFace = "Materials/Players/Tumbler/budaoweng_gethit";

	private string _attackFace = "Materials/Players/Tumbler/budaoweng_attack";

	private string _waitFace = "Materials/Players/Tumbler/budaoweng_wait";

	private float _maxMag = 50;

	public void TumnlerMove(bool AddForce = false)
	{
		// A push flips the direction, restores full tilt and kills the running tween. DOKill does
		// not fire OnComplete, so the old swing chain stops and does not run alongside the new
		// one.
		if (AddForce)
		{
			_isForward = !_isForward;
			_moveMagnitude = _maxMag;
			_showObj.transform.DOKill();


		}
		float time = 1.2f;
		if (time > 1.2f)
		{
			time = 1.2f;
		}
		// Each 1.2 s swing ends by flipping direction and lowering the tilt by one: 50, 49, … 1,
		// then 0. That makes 51 swings, about 61 s in all, and the last one settles the model
		// level.
		_showObj.transform.DOLocalRotate(Vector3.right * (_isForward ? 1 : -1) * _moveMagnitude, time).SetEase(Ease.InOutSine).OnComplete(delegate
			{
				if (_moveMagnitude > 0)
				{
					_isForward = !_isForward;
					_moveMagnitude--;
					if (_moveMagnitude<0)
					{
						_moveMagnitude = 0;
					}
					TumnlerMove();
				}
			});
	}

	protected override void OnTheStart()
	{
		_moveMagnitude = _maxMag;
		base.OnTheStart();
		if (_prop!=null)
		{
			// For id 3 this gives keys such as "3_material_face_win". Without a property the keys
			// stay bare.
			string key = _prop.id + "_material_face_";
			KEY_WIN = key + KEY_WIN;
			KEY_ATTACK = key + KEY_ATTACK;
			KEY_HURT = key + KEY_HURT;
			KEY_WAIT = key + KEY_WAIT;
		}
	}

	protected override void InitStand()
	{
		// The new face is fetched first. Only if it loads is the current face released under its
		// recorded key and replaced, so a failed load keeps the old face.
		Material tempM = ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace) as Material;
		if (null != tempM)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial, false);
			_faceM.sharedMaterial = tempM;
			_curFaceKey = KEY_WAIT;
		}
		base.InitStand();
	}


	protected override void InitAttackStandBy()
	{
		Material tempM = ResourceManager.S.GetNewResources(KEY_ATTACK, _attackFace) as Material;
		if (null != tempM)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial, false);
			_faceM.sharedMaterial = tempM;
			_curFaceKey = KEY_ATTACK;
		}
		base.InitAttackStandBy();
	}


	protected override void InitHurt()
	{
		Material tempM = ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace) as Material;
		if (null != tempM)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial, false);
			_faceM.sharedMaterial = tempM;
			_curFaceKey = KEY_HURT;
		}
		base.InitHurt();
	}

	protected override void InitWin()
	{
		Material tempM = ResourceManager.S.GetNewResources(KEY_WIN, _winFace) as Material;
		if (null != tempM)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial, false);
			_faceM.sharedMaterial = tempM;
			_curFaceKey = KEY_WIN;
		}
		base.InitWin();
	}
	protected override void InitDead()
	{
		// Death reuses the hurt face and records the hurt key.
		Material tempM = ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace) as Material;
		if (null != tempM)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial, false);
			_faceM.sharedMaterial = tempM;
			_curFaceKey = KEY_HURT;
		}
		base.InitDead();
	}

	protected override void ExitAttack()
	{
		base.ExitAttack();
		TumnlerMove(true);
	}


	protected override void ExitComing()
	{
		base.ExitComing();
	}
	protected override void ExitHurt()
	{
		base.ExitHurt();
		// Hurt is the step that moves the player into the dead state once HP is zero or below.
		if (_selfProp.curHp <= 0)
		{
			SetState(ObjState.STATE_DEAD);
		}
	}
	public override void ExitDead()
	{
		base.ExitDead();
		// A 0.15 s scale shake plays first, and its completion hides the model.
		_showObj.transform.DOShakeScale(0.15f, 1f, 10, 90).OnComplete(delegate
		{
			ScaleBoom();
		});
	}


	private void ScaleBoom()
	{
		_showObj.SetActive(false);
		// Clears the swing tweens on the model and levels it before it is reported dead.
		_showObj.transform.DOKill();
		_showObj.transform.localRotation = Quaternion.identity;
		_bloodEffPart.SetActive(false);
		GameManager.S._isStartAttack = false;
		// Cancelling first keeps only one pending "aiDead" dispatch if this runs again.
		CancelInvoke("DelayDead");
		Invoke("DelayDead", 1.8f);
	}

	private void DelayDead()
	{
		EventManager.S.dispatchEvent("aiDead", string.Empty, this);
	}

	public override void SetState(ObjState state)
	{
		// Once dead, every later state request is ignored, which stops further hurt or win faces
		// from replacing the death state.
		if (objS == ObjState.STATE_DEAD)
		{
			return;
		}
		base.SetState(state);
	}

	public override void AiDecreaceHpLogic(int decrease)
	{
		base.AiDecreaceHpLogic(decrease);
		TumnlerMove(true);
	}

	protected override void StateToAttackOver(Vector3 start, Vector3 end)
	{
		base.StateToAttackOver(start, end);
		TumnlerMove(true);
	}
}
