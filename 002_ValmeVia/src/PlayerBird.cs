/*
 * Runs a grouped player: one root bird spawns up to three child birds (up, mid, down) from
 * property ids and coordinates them. Only the root subscribes to input or AI ticks. It fans attack
 * states out to the children, reopens its own attack switch only when every present child's switch
 * is on, and moves the children apart and together. The children hold HP, swap face materials per
 * state and throw the weapons. Many child overrides forward to the root, so combo, hurt data,
 * audio, gold and level live in one place. The root's _shurikenKeys string tracks in-flight
 * weapons and a once-per-volley combo marker. A dying child counts its living siblings before the
 * root is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.Res;
using UnityEngine;
using Debugger;
using DG.Tweening;

public class PlayerBird : BasePlayer {

	/// <summary>
	/// Compared against each spawned child's _prop.id to decide which slot it fills and which face
	/// keys it uses; the UI path also spawns exactly these three ids.
	/// </summary>
	const int UP_ONE = 2005 ;
	const int MID_ONE = 2006;
	const int DOWN_ONE = 2007;
	
	[Header("Widget")]
	[HideInInspector]public bool _isChild = false;
	[HideInInspector]public PlayerBird _parent;
	
	//初始化父子对象
	[HideInInspector]public PlayerBird _upBird;
    [HideInInspector]
    public PlayerBird _midBird;
	[HideInInspector]public PlayerBird _downBird;
	
	//晃动坐标
	[SerializeField]private Transform _allMove;
	/// <summary>
	/// Movement state kept on the root: children write it in AiDecreaceHpLogic and the root reads
	/// it each tick in UpdateData; _multi is the sign (+1 or -1) of the step.
	/// </summary>
	private bool _moveDownUp;
	private float targetPosZ;

	
    /// <summary>
    /// On the root this holds weapon hash codes, each followed by "_", plus an optional
    /// "addAlready" marker; an empty string is what lets ResetCombo go through.
    /// </summary>
    private string _shurikenKeys ;
    private int _multi = 1;

    /// <summary>
    /// Bare suffixes; OnTheStart prefixes only the set matching this child's slot, e.g. the up
    /// child with id 2005 gets "2005_material_face_win_01", while the other sets stay bare.
    /// </summary>
    private string KEY_WIN = "win_01";
    private string KEY_ATTACK = "attack_01";
    private string KEY_HURT = "hurt_01";
    private string KEY_WAIT = "normal_01";
    private string KEY_WIN1 = "win_02";
    private string KEY_ATTACK1 = "attack_02";
    private string KEY_HURT1 = "hurt_02";
    private string KEY_WAIT1 = "normal_02";
    private string KEY_WIN2 = "win_03";
    private string KEY_ATTACK2 = "attack_03";
    private string KEY_HURT2 = "hurt_03";
    private string KEY_WAIT2 = "normal_03";

    /// <summary>
    /// Load paths handed to GetNewResources together with the matching key; index 0 is the up
    /// child, 1 mid and 2 down.
    /// </summary>
    private string _winFace = "Materials/Players/Nijia/xiaoniao_Rwin";
    private string _hurtFace = "Materials/Players/Nijia/xiaoniao_Rgethit";
    private string _attackFace = "Materials/Players/Nijia/xiaoniao_Rattack";
    private string _waitFace = "Materials/Players/Nijia/xiaoniao_Rwait";
    private string _winFace1 = "Materials/Players/Nijia/xiaoniao_Bwin";
    private string _hurtFace1 = "Materials/Players/Nijia/xiaoniao_Bgethit";
    private string _attackFace1 = "Materials/Players/Nijia/xiaoniao_Battack";
    private string _waitFace1 = "Materials/Players/Nijia/xiaoniao_Bwait";
    private string _winFace2 = "Materials/Players/Nijia/xiaoniao_Ywin";
    private string _hurtFace2 = "Materials/Players/Nijia/xiaoniao_Ygethit";
    private string _attackFace2 = "Materials/Players/Nijia/xiaoniao_Yattack";
    private string _waitFace2 = "Materials/Players/Nijia/xiaoniao_Ywait";

    protected override void OnTheStart(){
        _shurikenKeys = string.Empty;
        
        //材质key
		if(_prop != null){
            // Same prefix shape as StartAddMaterial, so state keys and the registered normal key
            // share one id namespace.
            string keyPrefix = _prop.id + "_material_face_" ;
            if(_isChild){
                // Identity checks against the parent's slot fields; this works only once the
                // parent's create method has stored this object in its slot.
                if(this == _parent._upBird){
                    KEY_WIN = keyPrefix + KEY_WIN;
                    KEY_ATTACK = keyPrefix + KEY_ATTACK;
                    KEY_HURT = keyPrefix + KEY_HURT;
                    KEY_WAIT = keyPrefix + KEY_WAIT;
                }else if(this ==  _parent._midBird){
                    KEY_WIN1 = keyPrefix + KEY_WIN1;
                    KEY_ATTACK1 = keyPrefix + KEY_ATTACK1;
                    KEY_HURT1 = keyPrefix + KEY_HURT1;
                    KEY_WAIT1 = keyPrefix + KEY_WAIT1;
                }else if(this == _parent._downBird){
                    KEY_WIN2 = keyPrefix + KEY_WIN2;
                    KEY_ATTACK2 = keyPrefix + KEY_ATTACK2;
                    KEY_HURT2 = keyPrefix + KEY_HURT2;
                    KEY_WAIT2 = keyPrefix + KEY_WAIT2;
                }
            }
            // Only the root listens to the click events or the AI tick; children are driven
            // through the root's calls.
            if(!_isChild){
                if(isAi){
                    GameManager.S._UpdateLogic += AILogic;
                }else{
					if(GameManager.S != null ){
						GameManager.S._ClickUpAction += StateToAttackOver;
						GameManager.S._ClickDownAction += StateToAttack;
					}
				}
            }
			

			//角色更新事件
			GameManager.S._UpdateLogic += UpdateData;
			
			
			//角色受伤事件,playerbird只有子对象受伤逻辑
			GameManager.S._RampageLogic += DecreaceHP;
        }
		
        // The root spawns its children here: a UI-tagged root uses the fixed three ids and the UI
        // layer, a game root uses its group ids and is raised 2.5 units.
        if(!_isChild){
		
			//初始化子对象,开始动画
			if(base.gameObject.CompareTag("UI")){
				List<int> groupIds1 = new List<int>();
				groupIds1.Add(UP_ONE);
				groupIds1.Add(MID_ONE);
				groupIds1.Add(DOWN_ONE);
				
				CreateChildPlayerUI(groupIds1,this);
				
				GameTools.S.ChangeLayerWithChildren(base.gameObject,"UI");
			}else{
				CreateChildPlayer(_prop.groupID,this);
				transform.localPosition += Vector3.up * 2.5f;
			}
			
			
			// Children start from stand; a child forwards stand to the root only when its previous
			// state was hurt, so these calls do not loop back.
			_upBird.SetState(ObjState.STATE_STAND);
			_midBird.SetState(ObjState.STATE_STAND);
			_downBird.SetState(ObjState.STATE_STAND);
				
			//上下晃动
			_upBird._allMove.transform.localPosition +=  Vector3.up * 2.5f;
			_downBird._allMove.transform.localPosition -=  Vector3.up * 2.5f;
			
			
			//监听事件
			//部分动画处理
			EventManager.S.addEventListener("nijiaShuriken",ComboMissLogic);
		}

    }
	
	public override void DecreaceHP(int dmg,bool isPercent){
		// The root has no HP handling of its own; damage events reaching it are ignored.
		if(_isChild){
			base.DecreaceHP(dmg,isPercent);
		}
    }

	//添加动态加载的材质key
	public override void StartAddMaterial () {
		_curFaceKey = _prop.id + "_material_face_normal";
		if(_isChild){
			if(this == _parent._upBird){
				_curFaceKey += "_01";
			}else if(this ==  _parent._midBird){
				_curFaceKey += "_02";
			}else if(this == _parent._downBird){
				_curFaceKey += "_03";
			}
		}
		
		if (_faceM != null) {
			var m = _faceM.sharedMaterial;
			ResourceManager.S.AddNewReources<Material> (_curFaceKey, m);
		}
	}
	
	protected override void OnTheDestroy(){
		//监听事件
		//部分动画处理
		EventManager.S.removeEventListener("nijiaShuriken",ComboMissLogic);

        base.OnTheDestroy();
	}

    //逻辑播放
    protected override void AILogic()
    {
        // Once dead, pending Invoke calls such as StateToAttack are cancelled; only a child
        // unsubscribes from the AI tick here.
        if (objS == ObjState.STATE_DEAD)
        {
            CancelInvoke();

			if(_isChild){
	            GameManager.S._UpdateLogic -= AILogic;
			}
        }

        //None --> attackStandby
        if (_selfProp.atkSwitch)
        {
            // The delay is a random value in [0, 4) divided by level, e.g. 3.0 at level 2 gives
            // 1.5 s; the root schedules itself and each present child with the same delay, so all
            // throws start together.
            if (objS == ObjState.STATE_STAND || objS == ObjState.NULL)
            {
                //扔飞镖
                float time_standby = (UnityEngine.Random.Range(0, 4f)) / _selfProp.curLv;
                SetState(ObjState.STATE_AI_STANDBY);
                Invoke("StateToAttack", time_standby);

		        if(!_isChild){
                	if(_upBird != null){
						_upBird.SetState(ObjState.STATE_AI_STANDBY);
						_upBird.Invoke("StateToAttack", time_standby);
					}
					
                	if(_midBird != null){
						_midBird.SetState(ObjState.STATE_AI_STANDBY);
						_midBird.Invoke("StateToAttack", time_standby);
					}
					
                	if(_downBird != null){
						_downBird.SetState(ObjState.STATE_AI_STANDBY);
						_downBird.Invoke("StateToAttack", time_standby);
					}
				}

            }
        }
		
		
    }
	
	/***
	 *	开始受伤数据处理
	 */
	public override void BaseHurtNext() {
	   if (_isChild) {
		   _parent.BaseHurtNext ();
	   } else {
		   base.BaseHurtNext ();
	   }
	}
	
	/***
	 *	结束受伤数据处理
	 */
	public override void ExeHurtNext (){
	   if (_isChild) {
		   _parent.ExeHurtNext ();
	   } else {
		   base.ExeHurtNext ();
	   }
	}
	
	
	/// <summary>
	/// Called when a thrown shuriken reports; removes that weapon's "hash_" token from the root's
	/// string, so once every thrown weapon has reported and the marker is gone, ResetCombo can go
	/// through.
	/// </summary>
	private void ComboMissLogic(string combo, object shuriken){

	   	if (_isChild) {
            return;
        }
        bool b = bool.Parse(combo);

        String str = ((WeaponShuriken)shuriken).GetHashCode() + "_";
        _shurikenKeys = _shurikenKeys.Replace(str,string.Empty);
		
	}

    //重置当前连击数
    public override void ResetCombo(bool isMiss = false,bool isInit = false)
    {
        if (_isChild) {
            _parent.ResetCombo(isMiss,isInit);
            return;
        }

		if (string.IsNullOrEmpty(_shurikenKeys)){
			base.ResetCombo(isMiss,isInit);
		}
    }

    //添加连击数
    public override bool AddCombo()
    {
        if (_isChild)
        {
			return _parent.AddCombo();
		}
		
		if(_shurikenKeys.Contains("addAlready")){
			return false;
		}
		
		_shurikenKeys += "addAlready";

        return base.AddCombo();
    }
	
	
	/// <summary>
	/// The root shrinks to 0.01 and enters stand after 0.5 s; ExitComing scales it back to full
	/// size.
	/// </summary>
	protected override void InitComing()
	{
	    if (!_isChild)
	    {
	        transform.localScale = Vector3.one * 0.01f;
	        base.Invoke("ComingtoStand", 0.5f);
	    }
	}
	
	
	protected override void InitStand()
	{
		//转换材质，动态加载
	    if (_isChild)
	    {
			// The up child's face is the default, so any child that is neither mid nor down also
			// gets it.
			string faceKey = KEY_WAIT;
			string face = _waitFace;
			
		    if (this == _parent._midBird)
		    {
			    faceKey = KEY_WAIT1;
			    face =  _waitFace1;
			}
			else if (this == _parent._downBird)
			{
			    faceKey = KEY_WAIT2;
			    face =  _waitFace2;
			}
			
			// The old keyed material is released before the swap because DeleteResources is passed
			// the material still assigned; if loading returns null, the current face is kept.
			var m = (Material)ResourceManager.S.GetNewResources (faceKey,face);
			if(m != null){
				ResourceManager.S.DeleteResources<Material> (_curFaceKey, _faceM.sharedMaterial,false);
				
				_faceM.sharedMaterial = m;
				_curFaceKey = faceKey;
			}
	    }

	    base.InitStand();
	}

	protected override void InitAttackStandBy()
	{
		//转换材质，动态加载
	    if (_isChild)
	    {
			// Same slot choice and release-then-assign swap as InitStand, using the attack faces.
			string faceKey = KEY_ATTACK;
			string face = _attackFace;
			
		    if (this == _parent._midBird)
		    {
			    faceKey = KEY_ATTACK1;
			    face =  _attackFace1;
			}
			else if (this == _parent._downBird)
			{
			    faceKey = KEY_ATTACK2;
			    face =  _attackFace2;
			}
			
			var m = (Material)ResourceManager.S.GetNewResources (faceKey,face);
			if(m != null && _faceM != null){
				
				ResourceManager.S.DeleteResources<Material> (_curFaceKey, _faceM.sharedMaterial,false);
				
				_faceM.sharedMaterial = m;
				_curFaceKey = faceKey;
			}
	    }

		
	    base.InitAttackStandBy();
	}

	protected override void InitHurt(){

		//转换材质，动态加载
	    if (_isChild)
	    {
			// Same swap as InitStand, using the hurt faces.
			string faceKey = KEY_HURT;
			string face = _hurtFace;
			
		    if (this == _parent._midBird)
		    {
			    faceKey = KEY_HURT1;
			    face =  _hurtFace1;
			}
			else if (this == _parent._downBird)
			{
			    faceKey = KEY_HURT2;
			    face =  _hurtFace2;
			}
			
			var m = (Material)ResourceManager.S.GetNewResources (faceKey,face);
			if(m != null){
				ResourceManager.S.DeleteResources<Material> (_curFaceKey, _faceM.sharedMaterial,false);
				if(_faceM != null){
					_faceM.sharedMaterial = m;
					_curFaceKey = faceKey;
				}
			}
	    }

	    base.InitHurt();
	}

	protected override void InitWin(){
		//转换材质，动态加载
	    if (_isChild)
	    {
			// Same swap as InitStand, using the win faces.
			string faceKey = KEY_WIN;
			string face = _winFace;
			
		    if (this == _parent._midBird)
		    {
			    faceKey = KEY_WIN1;
			    face =  _winFace1;
			}
			else if (this == _parent._downBird)
			{
			    faceKey = KEY_WIN2;
			    face =  _winFace2;
			}
			
			var m = (Material)ResourceManager.S.GetNewResources (faceKey,face);
			if(m != null){
				ResourceManager.S.DeleteResources<Material> (_curFaceKey, _faceM.sharedMaterial,false);
				if(_faceM != null){
					_faceM.sharedMaterial = m;
					_curFaceKey = faceKey;
				}
			}

	    }

	    base.InitWin();
	}


	/***
	 *	死亡位置加绿色圈圈特效
	 */
	protected override void InitDead(){
		//转换材质，动态加载
	    if (_isChild)
	    {
			// Dead reuses the hurt faces; there are no separate dead faces.
			string faceKey = KEY_HURT;
			string face = _hurtFace;
			
		    if (this == _parent._midBird)
		    {
			    faceKey = KEY_HURT1;
			    face =  _hurtFace1;
			}
			else if (this == _parent._downBird)
			{
			    faceKey = KEY_HURT2;
			    face =  _hurtFace2;
			}
			
			var m = (Material)ResourceManager.S.GetNewResources (faceKey,face);
			if(m != null){
				ResourceManager.S.DeleteResources<Material> (_curFaceKey, _faceM.sharedMaterial,false);
				if(_faceM != null){
					_faceM.sharedMaterial = m;
					_curFaceKey = faceKey;
				}
			}
	    }

        //死亡特效
        if (_dieEffPart != null)
        {
            // Turning the effect off and on again restarts it even if it is still active.
            _dieEffPart.SetActive(false);
            _dieEffPart.SetActive(true);
        }
		
		//取消ai投掷
		if(isAi){
			// Stops a throw that AILogic already scheduled from firing after death.
			CancelInvoke("StateToAttack");
		}
		
		DestroyAllColliderWeapons();
	}
	

    public override void SetState(ObjState state)
    {
        // Captured before any change so the child branch can detect the hurt-to-stand move.
        var oldState = objS;
		
		//子对象
		if(_isChild){
			
			//自身保持僵直之外，同步父元素
			if (oldState != ObjState.STATE_DEAD)
	        {
	            base.SetState(state);
	        }
			
			//受伤，父对象
			if(state == ObjState.STATE_STAND && oldState == ObjState.STATE_HURT && _parent.objS != state){
				_parent.SetState(state);
			}
			
		}else{

	        //自身使用部分状态,其他状态都交予子元素完成
	        if (state == ObjState.STATE_ATTACK_STANDBY || state == ObjState.STATE_ATTACK || state == ObjState.STATE_ATTACK_OVER
	            || state == ObjState.STATE_WIN || state == ObjState.STATE_STAND || state == ObjState.STATE_AI_STANDBY)
	        {
	            base.SetState(state);
				
				if(_upBird != null && _upBird.objS != ObjState.STATE_DEAD && _upBird.objS != state){
					_upBird.SetState(state);
				}
				
				if(_midBird != null && _midBird.objS != ObjState.STATE_DEAD && _midBird.objS != state){
					_midBird.SetState(state);
				}
				
				if(_downBird != null && _downBird.objS != ObjState.STATE_DEAD && _downBird.objS != state){
					_downBird.SetState(state);
				}
	        }
		}
    }
	
	
    //投掷飞镖
    protected override void StateToAttack()
    {
        // The player root tells listeners whether the attack switch is off ("true") or on
        // ("false").
        if (!isAi && !_isChild)
        {
            if (_selfProp.atkSwitch == false)
            {
                EventManager.S.dispatchEvent("changeColor", "true");
            }
            else
            {
                EventManager.S.dispatchEvent("changeColor", "false");
            }
        }
		
	   // Throws are refused while the switch is off or the bird is coming out, already attacking,
	   // in standby, dead or won.
	   if(!_selfProp.atkSwitch || objS == ObjState.STATE_COMINGOUT || objS == ObjState.STATE_ATTACK || objS == ObjState.STATE_ATTACK_STANDBY || objS == ObjState.STATE_DEAD || objS == ObjState.STATE_WIN){
			return;
		}
		
		// The root triggers the children first (up, down, mid) and then itself; its own SetState
		// then skips children already in standby.
		if(!_isChild){
			if(_upBird != null){_upBird.StateToAttack();}
			if(_downBird != null){_downBird.StateToAttack();}
			if(_midBird != null){_midBird.StateToAttack();}
		}
		
		SetState(ObjState.STATE_ATTACK_STANDBY);
			
    }
	
    protected override void StateToAttackOver(Vector3 start, Vector3 end)
    {
		try{

			// Only the root checks the gate: switch off sends it back to stand, and a release
			// outside attack or standby is ignored. Children trust the root's check.
			if(!_isChild){
				if (_selfProp.atkSwitch == false)
				{
				    SetState(ObjState.STATE_STAND);
				    return;
				}
				if (objS != ObjState.STATE_ATTACK && objS != ObjState.STATE_ATTACK_STANDBY)
				{
				    return;
				}
			}

	
			if (!isAi && !_isChild)
			{
			    EventManager.S.dispatchEvent("changeColor", "false");
			}

			if (_isChild)
			{
				WeapontoAttackOver(start, end);
			}
			
           //触发子对象，一切逻辑都在子对象上完成.同步父节点。
            if (!_isChild)
            {
				
				// Each child's WeapontoAttackOver has just placed its next weapon 6 below; the
				// root then nudges it per slot: up +3 in x and 50 degrees, down -7 and -50
				// degrees, mid -2.
				if(_upBird != null){
					 
					_upBird.StateToAttackOver(start, end);
					
					//微调距离
					_upBird._weaponNext.transform.localPosition += 3f * Vector3.right;
					_upBird._weaponNext.transform.localRotation = Quaternion.Euler(0,0,50);
				}
				
				if(_downBird != null){
					_downBird.StateToAttackOver(start, end);
					
					//微调距离
					_downBird._weaponNext.transform.localPosition -= 7f * Vector3.right;
					_downBird._weaponNext.transform.localRotation = Quaternion.Euler(0,0,-50);
				}
				
                if(_midBird != null){
					_midBird.StateToAttackOver(start, end);
					//微调距离
					_midBird._weaponNext.transform.localPosition -= 2f * Vector3.right;
				}
				
            }
            

            if (!_isChild)
            {
                AudioManager.S.PlayAudio("audio_Role_attack");
            }

		   // Any exception in the sequence is logged and swallowed, so one broken child does not
		   // stop the frame.
		   SetState(ObjState.STATE_ATTACK_OVER);
		   
		}catch(Exception e){
			Debuger._e (e.ToString());
		}
    }

    public override void WeapontoAttackOver(Vector3 start, Vector3 end)
    {
		// Pushes the end point further along the throw direction, e.g. start (0,0,0), end (10,0,0)
		// and a percent of 0.2 give (12,0,0).
		end = end + ((end - start) * GameManager.S.GetScalePercent());
		
		// Closing both switches blocks new attacks until the reload tween reopens the child's
		// switch and UpdateData reopens the root's.
		if(_isChild){
			_parent._selfProp.atkSwitch = false;
            _parent._selfProp.cdTime = 0;
			
		}
			
        _selfProp.atkSwitch = false;
        _selfProp.cdTime = 0;

        if (_weapon != null )
        {
			
#region timestart
			// Only the z of each point is replaced, with the screen depth of the AI player and of
			// the weapon.
			end.z = Camera.main.WorldToScreenPoint(GameManager.S._playerAI.transform.position).z;
			start.z = Camera.main.WorldToScreenPoint(_weapon.transform.position).z;
			
#endregion
			// The weapon is detached so it flies in world space, keeping only its z rotation.
			_weapon.transform.SetParent (null);
			_weapon.transform.localRotation = Quaternion.Euler (0, 0, _weapon.transform.localRotation.eulerAngles.z);
            _weapon.StartMove(start, end);
			
			CameraShake.S.setTarget(_weapon.transform,15f);
		}

        //已经投掷引用丢失
        CreateWeapons(true);
		
        _weaponNext.transform.localPosition = Vector3.up * -6;
        // The new weapon rises from 6 below to its born offset over atkCD. On completion it
        // becomes the live weapon and its token replaces the combo marker in the root's string.
        // The switch reopens, and if the mouse is still held, child and root go back to standby,
        // so holding keeps the cycle going.
        _weaponNext.transform.DOLocalMoveY(_weaponNext.bornOffsetY, _prop.atkCD).OnComplete(()=>{
			
			CameraShake.S.setTarget( _weaponNext.transform ,15f);
			_weapon = _weaponNext;
			
			if(CreatAction != null)CreatAction(_weaponNext);
			
			
			if(_isChild){
				
				_parent._shurikenKeys = _parent._shurikenKeys.Replace("addAlready",string.Empty);
				_parent._shurikenKeys = _parent._shurikenKeys + _weapon.GetHashCode() + "_";
			}
			
            _selfProp.atkSwitch = true;
            if(_weapon != null)_weapon.ChangeWhiteShader();

            if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
            {
                SetState(ObjState.STATE_ATTACK_STANDBY);
				if(_isChild){
					_parent.SetState(ObjState.STATE_ATTACK_STANDBY);
				}
            }
        });

    }

    protected override void ExitAttackOver()
    {
        // Each child takes back its own wait face, picked as in InitStand. The root's bare key
        // loads nothing.
        string faceKey = KEY_WAIT;
        string face = _waitFace;
        if (_isChild && this == _parent._midBird)
        {
            faceKey = KEY_WAIT1;
            face = _waitFace1;
        }
        else if (_isChild && this == _parent._downBird)
        {
            faceKey = KEY_WAIT2;
            face = _waitFace2;
        }
        Material m = (Material)ResourceManager.S.GetNewResources(faceKey, face);
        if(m != null){
            // As in InitStand, the current keyed material is released before being replaced.
            ResourceManager.S.DeleteResources<Material> (_curFaceKey, _faceM.sharedMaterial,false);
			_faceM.sharedMaterial = m;
			_curFaceKey = faceKey;
		}

        base.ExitAttackOver();
    }
	
	protected override void ExitHurt(){
		base.ExitHurt();
		
		// Runs after the base exit so hurt finishes first; a child at zero HP or below then dies.
		if(_isChild && _selfProp.curHp <= 0){
			SetState(ObjState.STATE_DEAD);
		}
	}
	
    protected override void ExitAttack()
    {
        try
        {
            // Only an exit from attack or attack standby throws; other exits do nothing.
            if (objPreS != ObjState.STATE_ATTACK && objPreS != ObjState.STATE_ATTACK_STANDBY)
            {
                return;
            }
			
			//ai
			if(isAi && GameManager.S._player == null){
				return;
			}
			
			
			if(_isChild){
				_parent._selfProp.atkSwitch = false;
				_parent._selfProp.cdTime = 0;
				
			}else{
				AudioManager.S.PlayAudio("audio_Role_attack");
			}
				
			_selfProp.atkSwitch = false;
			_selfProp.cdTime = 0;

            //投掷飞镖逻辑处理
            if (_weapon != null)
            {
                // Level values are percentages, compared with a roll from Range(0,100), which
                // gives 0 to 99.
                int hitLevel = _selfProp.hitExtra + _actionProp.hitBase;
                int injuryLevel = _selfProp.injuryExtra + _actionProp.injuryBase;

                //判断是命中优先还是暴击优先
                bool hitPrior = hitLevel > injuryLevel;
                // Forced hit and injury flags are read once and cleared, so they affect a single
                // throw.
                bool isHit = _selfProp.mustHit;
                bool isInjury = _selfProp.mustInjury;
                _selfProp.mustHit = false;
                _selfProp.mustInjury = false;

                // Hit-first: roll hit, then injury only on a hit, e.g. hit 70 and injury 30 give a
                // 70% hit and 21% injury overall. Otherwise injury is rolled first and an injury
                // always counts as a hit.
                if (hitPrior)
                {
                    if (!isHit)
                    {
                        isHit = UnityEngine.Random.Range(0, 100) < hitLevel;
                    }
                    if (isHit && !isInjury)
                    {
                        isInjury = UnityEngine.Random.Range(0, 100) < injuryLevel;
                    }


                }
                else
                {
                    if (!isInjury)
                    {
                        isInjury = UnityEngine.Random.Range(0, 100) < injuryLevel;
                    }
                    if (!isInjury)
                    {
                        isHit = isHit || UnityEngine.Random.Range(0, 100) < hitLevel;
                    }
                    else
                    {
                        isHit = true;
                    }

                }

                //防止首位置差异
                Vector3 final_pos = _weapon.transform.position;
                Vector3 end_pos;

                Transform[] trans;
                // Aims at the opponent's colliders; an AI bird targets the player and the player
                // targets the AI.
                trans = isAi ?  GameManager.S._player.GetSelfColliders() : GameManager.S._playerAI.GetSelfColliders();
				
				// Miss offset in whole units 1 to 5, since the integer Range excludes its upper
				// bound.
				int rdnoff = UnityEngine.Random.Range(1,6);

                if(GameManager.S.gamemode == GameMode.DianJu)
                {
                    // In DianJu mode the only target is the object named "dianjufly", hit exactly
                    // with no offset.
                    trans = new Transform[] { GameObject.Find("dianjufly").transform };
                    rdnoff = 0;
                }

                if (!isHit)
                {
                    // A miss lands beside either the first collider (right and up) or the last
                    // (left), with equal odds.
                    int rdnLen = UnityEngine.Random.Range(0, 2);
                if (rdnLen > 0 )
                {
                    end_pos = trans[0].transform.position + new Vector3(1 + rdnoff, 1, 0);
                }
                else
                {
                    end_pos = trans[trans.Length - 1].transform.position + new Vector3(-1 - rdnoff, 0, 0);
                }

                }
                else
                {
                    int rdnLen = UnityEngine.Random.Range(0, trans.Length);
                    end_pos = trans[rdnLen].transform.position;

                }

                _weapon.transform.SetParent(null);
                _weapon.transform.localRotation = Quaternion.Euler(0, 0, _weapon.transform.localRotation.eulerAngles.z);

                //参数时间
                float flightTime = 15f;
                if(GameManager.S.gamemode == GameMode.DianJu)
                {
                    flightTime = 1f;
                }

                // A nominal flight time of 15 (1 in DianJu), varied by ±1, is turned into a launch
                // velocity under scene gravity for the weapon to follow.
                PowerTime p = PhysicalTools.FindInitialVelocity(final_pos, end_pos, flightTime + UnityEngine.Random.Range(-1f, 1f), Physics.gravity, 0.11f);

                _weapon.StartMove(p, isInjury);

                //已经投掷引用丢失
                CreateWeapons(true);
                _weaponNext.transform.localPosition = Vector3.up * -6;
                // Same per-slot offsets that the root applies in the click path, so replacement
                // weapons sit the same way on both paths.
                if (_isChild)
                {
                    //special logic
                    if (this == _parent._upBird)
                    {
                        _weaponNext.transform.localPosition += 3f * Vector3.right;
                        _weaponNext.transform.localRotation = Quaternion.Euler(0, 0, 50);
                    }else if (this == _parent._downBird)
                    {
                        _weaponNext.transform.localPosition -= 7f * Vector3.right;
                        _weaponNext.transform.localRotation = Quaternion.Euler(0, 0, -50);
                    }else if (this == _parent._midBird)
                    {
                        _weaponNext.transform.localPosition -= 2f * Vector3.right;
                    }
                }

                // Same reload as WeapontoAttackOver, except that holding the mouse does not
                // restart standby here.
                _weaponNext.transform.DOLocalMoveY(_weaponNext.bornOffsetY, _prop.atkCD).OnComplete(() =>
                {
                    _weapon = _weaponNext;
                    if (CreatAction != null) CreatAction(_weaponNext);

                    if (_isChild)
                    {
                        _parent._shurikenKeys = _parent._shurikenKeys.Replace("addAlready", string.Empty);
                        _parent._shurikenKeys = _parent._shurikenKeys + _weapon.GetHashCode() + "_";
                    }

                    _selfProp.atkSwitch = true;
                    if (_weapon != null) _weapon.ChangeWhiteShader();
                });

                Debuger._i ("时间_:"+p.time+"力度_:"+p.power+"命中_:"+isHit+"伤害_:"+isInjury);
            }
        }catch (Exception e){
            Debuger._e (e.ToString());
        }
    }

    protected override void ExitComing()
    {
        // _isState guards against running twice; only the root clears it and plays the scale-in.
        if (!_isState) return;
	    
	    if (!_isChild)
        {
            _isState = false;
		
	        // 预备
	        transform.DOScale(Vector3.one, 0.9f).OnComplete(() =>
	        {
	            // false.ToString() sends "False" as the event argument once the scale reaches full
	            // size.
	            EventManager.S.dispatchEvent("role_Enter", false.ToString(), this);
	        });
		}
    }

    public override void ExitDead()
    {
        // A dead child fires its weapon-hurt callback instead of the base death exit; the root
        // runs the base exit.
        if (_isChild)
        {
            if (WeaponHurtControl != null)
            {
                WeaponHurtControl();
            }
        }
        else
        {
            base.ExitDead();
        }

        if (_isChild && _parent != null )
        {
            // A short scale shake plays before the child is hidden and its death is finished.
            _showObj.transform.DOShakeScale(0.15f, 1, 10, 90).OnComplete(() =>
            {
                ScaleBoom();
            });

        }
    }

    void ScaleBoom()
    {
        _showObj.SetActive(false);
        _bloodEffPart.SetActive(false);
        
        // Cancelling first means repeated calls leave a single pending DelayDead.
        CancelInvoke("DelayDead");
        Invoke("DelayDead", 0.8f);
    }

    void DelayDead()
    {
        //检测是否全部死掉，都死亡需要去掉锁子
        string hashCodeStr = string.Empty;

        if(_parent._upBird != null && _parent._upBird.objS != ObjState.STATE_DEAD){
            hashCodeStr = hashCodeStr + _parent._upBird.GetHashCode() + "_";
        }
		
        if(_parent._midBird != null && _parent._midBird.objS != ObjState.STATE_DEAD){
            hashCodeStr = hashCodeStr + _parent._midBird.GetHashCode() + "_";
        }
		
        if(_parent._downBird != null && _parent._downBird.objS != ObjState.STATE_DEAD){
            hashCodeStr = hashCodeStr + _parent._downBird.GetHashCode() + "_";
        }
		

        //所有子对象都死亡
        if (string.IsNullOrEmpty(hashCodeStr))
        {
            // Last bird: destroys itself and the root, sets the group counter to 1 and announces
            // the root's death.
            DestroyPlayer(false);
            _parent.DestroyPlayer(true);
			
			if(isAi){
				GameManager._listCountAi = 1;
			}else{
				GameManager._listCount = 1;
            }
			
			
            //事件
            EventManager.S.dispatchEvent("aiDead", string.Empty, _parent);

        }
        else
        {
			
			// Other birds remain: the group counter drops by one, e.g. 3 to 2 after the first
			// loss.
			if(isAi){
				GameManager._listCountAi--;
			}else{
				GameManager._listCount--;
			}
			
			
            // Removes this bird's own token in case it was not yet marked dead; if nothing else
            // remains, this is treated as the last bird.
            hashCodeStr = hashCodeStr.Replace( GetHashCode() + "_", string.Empty);

			DestroyPlayer(false);
            //自身
            if(string.IsNullOrEmpty(hashCodeStr)){
                _parent.DestroyPlayer(true);
				
				if(isAi){
					GameManager._listCountAi = 1;
				}else{
					GameManager._listCount = 1;
				}
				
				//事件
				EventManager.S.dispatchEvent("aiDead", string.Empty, _parent);

			}else{
			    // Survivors resume: the root's stand is pushed to each living child.
			    _parent.SetState(ObjState.STATE_STAND);
			}
		}
		
    }

    public override void UnHitLogic(int value)
    {
		//alwaysUnHit+1
        if(_isChild){
            // A child counts one unhit on the root and ignores value.
            _parent.alwaysUnHit++;
        }else{
            base.UnHitLogic(value);
        }
    }
	
	public override void AiDecreaceHpLogic(int decrease){
		
        // Snapshot before the base call so that only the base's change is copied to the root, e.g.
        // a child's hitExtra going 5 to 8 adds 3 to the root.
        int hitExtra = _selfProp.hitExtra;
        int injuryExtra = _selfProp.injuryExtra;
		
        base.AiDecreaceHpLogic(decrease);
        
        if (_isChild)
        {
            _parent._selfProp.hitExtra += _selfProp.hitExtra - hitExtra;
            _parent._selfProp.injuryExtra += _selfProp.injuryExtra - injuryExtra;
        }
		
		//移动ai
		if(_isChild){
			float sourcePosZ = _parent.targetPosZ;
			// Draws an inward step from [-1.5, -0.8] by default; it becomes outward below if the
			// spread is judged too tight.
			_parent.targetPosZ = UnityEngine.Random.Range(-1.5f,-0.8f);
			
			_parent._multi = -1;
			
			// only means the mid bird alone is left; all means both up and down remain.
			bool only = _parent._upBird == null && _parent._downBird == null;
			bool all = _parent._upBird != null && _parent._downBird != null;
			
			//算出相对距离
			if(_parent._midBird != null){
				
				if(only){
					// Mid alone: local z below 0 turns movement outward (false), above 1 inward
					// (true), and values between keep the previous direction.
					if(_parent._midBird.transform.localPosition.z < 0){
						_parent._moveDownUp = false;
					}else if(_parent._midBird.transform.localPosition.z > 1){
						_parent._moveDownUp = true;
					}
				}else{
					float mag =  (((_parent._upBird != null ?  _parent._upBird : _parent._downBird).transform.position - 
					_parent._midBird.transform.position).magnitude);
					
					// Distance from mid to up (or down if up is gone): under 2 spreads, over 6
					// contracts, anything between keeps the previous direction.
					if(mag < 2){
						_parent._moveDownUp = false;
					}else if(mag > 6){
						_parent._moveDownUp = true;
					}
				}

				
			}else{
				
				float mag = 0f;
				if(all){
					mag = (_parent._downBird.transform.position - _parent._upBird.transform.position).magnitude;
					if(mag < 2){
						_parent._moveDownUp = false;
					}else if(mag > 6){
						_parent._moveDownUp = true;
					}
				}else{
					mag =  (((_parent._upBird != null ?  _parent._upBird : _parent._downBird).transform.position - 
					_parent.transform.position).magnitude);
					
					// One side bird and no mid: its distance to the root decides, over 4 contracts
					// and under 0.1 spreads.
					if(mag > 4){
						_parent._moveDownUp = true;
					}else if(mag < 0.1){
						_parent._moveDownUp = false;
					}
				}
			}
			
			if(!_parent._moveDownUp){
				_parent._moveDownUp = false;
				// Spreading: a fresh outward step from [0.8, 1.5] with a positive sign.
				_parent.targetPosZ = UnityEngine.Random.Range(0.8f,1.5f);
				_parent._multi = 1;
			}
			
			// The step is relative to the previous target, e.g. 2.0 plus -1.0 gives 1.0; only the
			// upper end is capped, at 4.5.
			_parent.targetPosZ += sourcePosZ;
			if(_parent.targetPosZ > 4.5){
				_parent.targetPosZ = 4.5f;
			}
		}
		
	}

	
    //统一刷新子对象的判定
	protected override void UpdateData(){
		base.UpdateData();
		
		if(_isChild){
			return;
		}
		
		//开火按钮
        if (!_selfProp.atkSwitch)
        {
            // The root's switch reopens only when every present child has its own switch on again,
            // which happens in each child's reload tween callback.
            bool b = true;

            if(_upBird != null && _upBird._selfProp.atkSwitch == false){
				b = false;
			}
			
			if(_downBird != null && _downBird._selfProp.atkSwitch == false){
				b = false;
			}
			
			if(_midBird !=null && _midBird._selfProp.atkSwitch == false){
				b = false;
			}
			
			_selfProp.atkSwitch = b;
        }
		
		//移动
		//中间
		if(_midBird != null){
			// The mid bird moves along local z at 6 units per second with the _multi sign until it
			// passes half the target. The up bird does the same along y toward the target, and the
			// down bird mirrors it toward minus the target.
			if((_moveDownUp && (_midBird.transform.localPosition.z > (targetPosZ/ 2))) ||
			(!_moveDownUp && (_midBird.transform.localPosition.z < (targetPosZ/ 2)))){
				_midBird.transform.localPosition += _multi * Vector3.forward * (Time.deltaTime * 6);
			}
		}
		
		//上
		if(_upBird != null){
			if((_moveDownUp && (_upBird.transform.localPosition.y > targetPosZ)) ||
			(!_moveDownUp && (_upBird.transform.localPosition.y < targetPosZ))){
				_upBird.transform.localPosition += _multi * Vector3.up * (Time.deltaTime * 6);
			}
		}
		
		//下
		if(_downBird != null){
			// Down uses the opposite sign and the negated target, e.g. with a target of 1.2 and
			// _multi of -1 it climbs from below -1.2 until it reaches it.
			if((_moveDownUp && (_downBird.transform.localPosition.y < -targetPosZ)) ||
			(!_moveDownUp && (_downBird.transform.localPosition.y > -targetPosZ))){
				_downBird.transform.localPosition += -_multi * Vector3.up * (Time.deltaTime * 6);
			}
		}
	}


    /// <summary>
    /// Builds display-only children: level 1, never AI, no weapons or layer changes; an empty list
    /// returns null and any exception is logged and returns null.
    /// </summary>
    private List<PlayerBird> CreateChildPlayerUI(List<int> groupIds,PlayerBird parent = null)
    {
		try{
        int num = groupIds.Count;
        if (num <= 0)
        {
            return null;
        }

        bool isAi = false;

        //list
        List<PlayerBird> listT = new List<PlayerBird>();

        for (int i = 0; i < num; i++)
		{
   		    int id = groupIds[i];
		    
		    PlayerProperty prop = DataManager._playerPropertyList[id];
		
		    //初始化prefab,  clear
            UnityEngine.Object par = (UnityEngine.Object)ResourceManager.S.GetNewResources("gameObject_" + id, prop.prefabPath);

		    //id唯一性奠定player、image id,
		    PlayerBird tmePlayer = (Instantiate(par) as GameObject).GetComponent<PlayerBird>();

		    //transform
		    Transform tf = tmePlayer.transform;

		    //init property
		    tmePlayer.InitProperty(prop, parent._actionProp);
			tmePlayer._selfProp.curLv = 1;
		    tmePlayer.isAi = isAi;

		    //init value animator、layer
		    if (tmePlayer._animTor != null)
		    {
		        tmePlayer._animTor.SetBool("isAI", isAi);
		    }

		    tmePlayer._parent = parent;
		    tmePlayer._isChild = true;
		    listT.Add(tmePlayer);

		    tf.gameObject.SetActive(true);
		    tf.SetParent(parent.transform);
			// The slot is chosen by the property id, not by list order; an id outside the three
			// constants is parented but fills no slot.
			if(tmePlayer._prop.id == UP_ONE){
				_upBird = tmePlayer;
				tf.name = "upNijia";
			}else if(tmePlayer._prop.id == MID_ONE){
				_midBird = tmePlayer;
				tf.name = "midNijia";
			}else if(tmePlayer._prop.id == DOWN_ONE){
				_downBird = tmePlayer;
				tf.name = "downNijia";
			}
		
		    //同步坐标
		    tf.localRotation = Quaternion.identity;
		    tf.localPosition = Vector3.zero;
		    tf.localScale = Vector3.one;
		}

        return listT;
		}catch(Exception e){
			Debuger._e("复制角色报错_:"+e.ToString());
		}
		
		return null;
    }


    /// <summary>
    /// Builds the game children: each inherits level, AI flag, create callback and layer, gets a
    /// starting weapon and is slotted by id.
    /// </summary>
    private List<PlayerBird> CreateChildPlayer(List<int> groupIds, PlayerBird parent = null)
    {
		try{
        int num = groupIds.Count;
        if (num <= 0)
        {
            return null;
        }

        //对象
        bool isAi =  parent.isAi;

		//敌人数量
		if(isAi){
			// The living-bird counter starts at 3 for this side; DelayDead counts it down.
			GameManager._listCountAi = 3;
		}else{
			GameManager._listCount = 3;
		}
		
        //list
        List<PlayerBird> listT = new List<PlayerBird>();
		
        GameManager.S.ClearWeaponList(this);

        for (int i = 0; i < num; i++)
		{
   		    int id = groupIds[i];
		    
		    PlayerProperty prop = DataManager._playerPropertyList[id];
		
		    //初始化prefab,  clear
            UnityEngine.Object par = (UnityEngine.Object)ResourceManager.S.GetNewResources("gameObject_" + id, prop.prefabPath);
		    
		    //id唯一性奠定player、image id,
		    PlayerBird tmePlayer = (Instantiate(par) as GameObject).GetComponent<PlayerBird>();
		    
		    //transform
		    Transform tf = tmePlayer.transform;
	
		    //init property
		    tmePlayer.InitProperty(prop, parent._actionProp);
		    tmePlayer._selfProp.curLv = parent._selfProp.curLv;
		    //lvChangeUpdate
		    tmePlayer.lvChangeUpdate();
		    tmePlayer.isAi = isAi;
		    
		    //init value animator、layer
		    if (tmePlayer._animTor != null)
		    {
		        tmePlayer._animTor.SetBool("isAI", isAi);
		    }

            int layerV = parent.gameObject.layer;
			
			//add action
			tmePlayer.CreatAction = parent.CreatAction;
			
		    // The root's layer is copied to every descendant except those on LAYER_SIMULATE.
		    Transform[] childT = tmePlayer.GetComponentsInChildren<Transform>(true);
		    foreach (Transform t in childT)
		    {
		        if (t.gameObject.layer != ConstantSet.LAYER_SIMULATE)
		        {
		            t.gameObject.layer = layerV;
		        }
			}

		    tmePlayer._parent = parent;
		    tmePlayer._isChild = true;
			
#region weapon
			GameManager.S.GetWeapon(prop.weaponId);
			tmePlayer.CreateWeapons (false);
			// Each starting weapon's token is added to the root's string, so ResetCombo waits on
			// these too.
			if(tmePlayer._weapon != null)_shurikenKeys = _shurikenKeys + tmePlayer._weapon.GetHashCode() + "_";
			
            if (tmePlayer.CreatAction != null) tmePlayer.CreatAction(tmePlayer._weapon);
#endregion
            
		    listT.Add(tmePlayer);
		
		    tf.gameObject.SetActive(true);
		    tf.SetParent(parent.transform);
			if(tmePlayer._prop.id == UP_ONE){
				_upBird = tmePlayer;
				tf.name = "upNijia";
				
				//微处理方向
				_upBird._weapon.transform.localPosition += 3f * Vector3.right;
				_upBird._weapon.transform.localRotation = Quaternion.Euler(0f,0f,50f);
				
			}else if(tmePlayer._prop.id == MID_ONE){
				_midBird = tmePlayer;
				tf.name = "midNijia";
				
				//微处理方向
				_midBird._weapon.transform.localPosition -= 2f * Vector3.right;
				
			}else if(tmePlayer._prop.id == DOWN_ONE){
				_downBird = tmePlayer;
				tf.name = "downNijia";
				
				//微处理方向
				_downBird._weapon.transform.localPosition -= 7f * Vector3.right;
				_downBird._weapon.transform.localRotation = Quaternion.Euler(0f,0f,-50f);
				
			}
		
		    //同步坐标
		    tf.localRotation = Quaternion.identity;
		    tf.localPosition = Vector3.zero;
			
		    tf.localScale = Vector3.one;
			
			// The transform hash is appended to the name so that birds from different groups keep
			// distinct names.
			tf.name = tf.name + string.Empty + tf.GetHashCode();
		}

		//更新hp
#region hp
		String str = string.Format("{0}_{1}_{2}",listT[0].GetHashCode(),listT[1].GetHashCode(),listT[2].GetHashCode());
		EventManager.S.dispatchEvent("hp_id_reset", str, this);
		
		for(int hp = 0;hp < listT.Count;hp++){
			// One "hpUpdate_sp" event is sent for each child, after "hp_id_reset".
			EventManager.S.dispatchEvent("hpUpdate_sp","1",listT[hp]);
		}
#endregion
        return listT;

		}catch(Exception e){
			Debuger._e("复制角色报错_:"+e.ToString());
		}
		
		return null;
	}
	
	public override Transform[] GetSelfColliders(){
		
        // For the root, slot 0 is refreshed with the first living child's first collider in up,
        // mid, down order, falling back to the root's own transform. Opponents aim at this in
        // ExitAttack.
        if(!_isChild){
			if(_upBird != null){
				_colliders[0] = _upBird._colliders[0];
			}else if(_midBird != null){
				_colliders[0] = _midBird._colliders[0];
			}else if(_downBird !=null){
				_colliders[0] = _downBird._colliders[0];
			}
			
			if(_colliders[0] == null){
				_colliders[0] = transform;
			}
        }
		
		return _colliders;
	}
	
	public override string GetRoleLV(){
		// Level is read from the root; children copy it only at creation.
		if(_isChild){
			return _parent.GetRoleLV();
		}
		return  base.GetRoleLV ();
	}
	

    #region 子对象接管全体对象

    public override void PlayGroundAudio()
    {
        // Forwarded so ground audio plays once for the group, from the root.
        if (_isChild)
        {
            _parent.PlayGroundAudio();
            return;
        }
		
		base.PlayGroundAudio();
    }
    public override void PlayAttackAudio()
    {
        // Forwarded so attack audio plays once for the group, from the root.
        if (_isChild)
        {
            _parent.PlayAttackAudio();
            return;
        }
		base.PlayAttackAudio();
    }
    public override int AddHP(int dmg){
	    // Only children take healing; the root always returns 0, as does a dead or winning child.
	    if(!_isChild){
	            return 0;
        }
		
        //death animator to add event
        if(_selfProp.curHp <= 0 ||  objS == ObjState.STATE_WIN || objS == ObjState.STATE_WINCIRCLE){
            return 0;
        }

		return base.AddHP(dmg);
    }
	public override bool GetPlayerComboLogic(){
		if(_isChild){
			// Combo state is read from the root for both branches; AI birds always return false.
			return !isAi && (_parent._selfProp.comboS >= ComboState.MidAttack);
		}else{
			return !isAi && (_selfProp.comboS >= ComboState.MidAttack);
		}
  }
  
  public override void SetGoldProperty(bool isGold){
      if(!_isChild){
          // The root ignores repeated values, then pushes gold to each child's weapon; a child
          // forwards to the root only when the value differs.
          if(_selfProp.isGold == isGold)return;
          
          base.SetGoldProperty(isGold);
          
          //set three bird
          if(_upBird != null){
              _upBird.SetWeaponGold(isGold);
          }
          
          if(_midBird != null){
              _midBird.SetWeaponGold(isGold);
          }
          
          if(_downBird != null){
              _downBird.SetWeaponGold(isGold);
          }
      }else{
          if(_parent._selfProp.isGold == isGold)return;
          _parent.SetGoldProperty(isGold);
      }
  }
  
  public override bool GetGoldProperty(){
      if(_isChild){
          // Gold is stored on the root, so the children report the root's value.
          return _parent._selfProp.isGold;
      }else{
          return _selfProp.isGold;
      }
  }
  
  public override void RemoveWeaponControl (Action action){
	  base.RemoveWeaponControl (action);
	  
	  // A child removes the action from itself and then from the root.
	  if(_isChild && _parent != null){
		  _parent.RemoveWeaponControl (action);
	  }
	  
  }
    #endregion
}
