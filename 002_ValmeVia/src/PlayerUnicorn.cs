/*
 * Drives a unicorn player that changes its face material with each state and bobs vertically each
 * time it takes damage. Each hit flips the bob direction and sets a target height, and UpdateData
 * moves the transform toward it every frame. OnTheStart prefixes the face keys with the property
 * id and starts the base logic only when a property exists. Hurt is refused while walking, and
 * hurt with no HP left leads to death. Leaving the dead state shakes and hides the model, then
 * dispatches "aiDead" after 0.8 s.
 */
using UnityEngine;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.Res;
using DG.Tweening;
public class PlayerUnicorn : BasePlayer
{
	[SerializeField]
	private Transform _allMove;

	/// <summary>
	/// True after an odd number of hits, meaning the unicorn moves up toward targetPosY.
	/// </summary>
	private bool _moveUpOrDown;

	/// <summary>
	/// Local Y that UpdateData moves toward. It starts at 0, so before any hit a unicorn placed
	/// above 0 sinks to it.
	/// </summary>
	private float targetPosY;

	private string KEY_WIN = "win";

	private string KEY_ATTACK = "attack";

	private string KEY_HURT = "hurt";

	private string KEY_WAIT = "normal";

	private string _winFace = "Materials/Players/Unicorn/dujiaoshou_win";

	private string _hurtFace = "Materials/Players/Unicorn/dujiaoshou_gethit";

	private string _attackFace = "Materials/Players/Unicorn/dujiaoshou_attack";

	private string _waitFace = "Materials/Players/Unicorn/dujiaoshou_wait";

	/// <summary>
	/// Direction of each vertical step: 1 while moving up, -1 while moving down.
	/// </summary>
	public int _multi = -1;

	protected override void OnTheStart()
	{
		// Without a property, the keys stay bare and neither the base start nor the random offset
		// runs.
		if (_prop!=null)
		{
			string key = _prop.id + "_material_face_";
			KEY_WIN = key + KEY_WIN;
			KEY_ATTACK = key + KEY_ATTACK;
			KEY_HURT = key + KEY_HURT;
			KEY_WAIT = key + KEY_WAIT;

			base.OnTheStart();
			// Offsets the inner moving transform by up to 1.5 units along this object's up, so
			// units stand at varied heights.
			_allMove.localPosition += transform.up * Random.Range(0, 1.5f);
		}
	}

	public override void InitProperty(ValmeVia.Framework.PropertySet.PlayerProperty prop, ValmeVia.Framework.PropertySet.ActionProperty actionProperty = null)
	{
		base.InitProperty(prop, actionProperty);

	}


	protected override void InitStand()
	{
		// The current face is released and replaced only when the new material loads, so a failed
		// load keeps the old face.
		Material tempM = ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace) as Material;
		if (null != tempM)
		{
			ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial, false);
			_faceM.sharedMaterial = tempM;
			_curFaceKey = KEY_WAIT;
		}
		base.InitStand();
	}
	protected override void InitWalk()
	{
		base.InitWalk();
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
	protected override void InitAttack()
	{
		base.InitAttack();
	}
	protected override void InitAttackOver()
	{
		base.InitAttackOver();
		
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
	public override void AiDecreaceHpLogic(int decrease)
	{
		base.AiDecreaceHpLogic(decrease);
		// The first hit sets the target to 7.5 going up, and the second sets it to -0.8 going
		// down. At 5 units/s, rising from 0 to 7.5 takes 1.5 s.
		_moveUpOrDown = !_moveUpOrDown;
		float mag = -0.8f;
		_multi = -1;
		if (_moveUpOrDown)
		{
			mag = 7.5f;
			_multi = 1;
		}
		targetPosY = mag;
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

	protected override bool CantChangeToHurt()
	{
		// The walk state is added to the base refusals, so hits while walking do not switch the
		// state to hurt.
		return base.CantChangeToHurt() || objS == ObjState.STATE_WALK;
	}


	protected override void UpdateData()
	{
		base.UpdateData();
		// The step runs only while the target is still ahead in the current direction. The last
		// frame can pass the target by up to one step.
		if ((_moveUpOrDown && transform.localPosition.y < targetPosY) || (!_moveUpOrDown && transform.localPosition.y > targetPosY))
		{
			transform.localPosition += _multi * Vector3.up * (Time.deltaTime * 5);
		}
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
	
	protected override void ExitDefence()
	{
		base.ExitDefence();
	}

	protected override void ExitWin()
	{
		base.ExitWin();
	}

	public override void ExitDead()
	{
		base.ExitDead();
		_showObj.transform.DOShakeScale(0.15f, 1f, 10, 90).OnComplete(delegate
		{
				ScaleBoom();
			});
	}


	private void ScaleBoom()
	{
		_showObj.SetActive(false);
		_bloodEffPart.SetActive(false);
		GameManager.S._isStartAttack = false;
		// Cancelling first keeps only one pending "aiDead" dispatch.
		CancelInvoke("DelayDead");
		Invoke("DelayDead", 0.8f);
	}

	private void DelayDead()
	{
		EventManager.S.dispatchEvent("aiDead", string.Empty, this);
	}

	protected override void ExitComing()
	{
		base.ExitComing();
	}
}
