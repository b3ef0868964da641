/*
 * A BasePlayer built from two animated bodies, pp and yw, that orbit opposite each other and each
 * carry a face material that is swapped per state. On start, the material keys get the property id
 * as a prefix, and both current face materials are registered with ResourceManager. Each face
 * change then fetches the new material by key, releases the old one under its recorded key and
 * records the new key, so OnTheDestroy can release each material under the key it was fetched
 * with. _animTor names the active body; the other body's animator is sent state integers directly.
 * BeAttacked turns the hit part into damage, applies it, dispatches events and either kills or
 * hurts the player. ExitDead shakes and hides the object, then dispatches "aiDead" after a delay.
 */
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.Res;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;

public class PlayerBean : BasePlayer
{

    #region 配置数据区
    /// <summary>
    /// Key suffixes that OnTheStart prefixes with "&lt;id&gt;_material_face_" when _prop exists.
    /// For example, an id of 3 turns "win_01" into "3_material_face_win_01". The 01 keys belong to
    /// pp's face and the 02 keys to yw's.
    /// </summary>
    string KEY_WIN = "win_01";
    string KEY_ATTACK = "attack_01";
    string KEY_HURT = "hurt_01";
    string KEY_WAIT = "normal_01";

    string KEY_WIN1 = "win_02";
    string KEY_ATTACK1 = "attack_02";
    string KEY_HURT1 = "hurt_02";
    string KEY_WAIT1 = "normal_02";

    //win_01、attack_01、hurt_01、normal_01
    //win_02、attack_02、hurt_02、normal_02
    string _winFace = "Materials/Players/BeansMan/chidouren01_win";
    /// <summary>
    /// Together with _winFace, these are the paths passed with the pp keys to GetNewResources; the
    /// 02 paths below pair with the yw keys.
    /// </summary>
    string _hurtFace = "Materials/Players/BeansMan/chidouren01_gethit";
    string _attackFace = "Materials/Players/BeansMan/chidouren01_attack";
    string _waitFace = "Materials/Players/BeansMan/chidouren01_wait";

    string _winFace1 = "Materials/Players/BeansMan/chidouren02_win";
    string _hurtFace1 = "Materials/Players/BeansMan/chidouren02_gethit";
    string _attackFace1 = "Materials/Players/BeansMan/chidouren02_attack";
    string _waitFace1 = "Materials/Players/BeansMan/chidouren02_wait";

    #endregion

    [Header("BeansRoot")]
    [SerializeField]
    Transform _allRoot;
    /// <summary>
    /// Each field records the key under which that face's current material was fetched, so it can
    /// be released under the same key when replaced or destroyed.
    /// </summary>
    protected string _ppFaceKey;
    protected string _ywFaceKey;

    //动画绑定区
    [SerializeField]Animator _ppAnimtor;
    [SerializeField]Animator _ywAnimtor;
    [SerializeField]SkinnedMeshRenderer _facePpM;
    [SerializeField]SkinnedMeshRenderer _faceYwM;
    //表情融合动画区
    float _flyingTime;
    /// <summary>
    /// _flyingTime is the orbit angle in radians, advanced by elapsed seconds; _moveRadis is the
    /// orbit radius, taken from pp's starting local distance to its parent.
    /// </summary>
    float _moveRadis;

    Transform _ppTrans;
    Transform _ywTrans;


    protected override void OnTheStart()
    {
        base.OnTheStart();
        // Both animators must be assigned before start, because their transforms are read here and
        // cached for the orbit.
        _ppTrans = _ppAnimtor.transform;
        _ywTrans = _ywAnimtor.transform;
        _flyingTime = 0;
        // If pp starts at its parent's origin, the radius is 0 and UpdateData skips the orbit
        // entirely.
        _moveRadis = _ppTrans.localPosition.magnitude;

        // Without a property, the keys stay unprefixed and no face materials are registered.
        if(_prop!=null)
        {
            string pt = _prop.id +"_material_face_";
            KEY_WIN = pt + KEY_WIN;
            KEY_ATTACK = pt + KEY_ATTACK;
            KEY_HURT = pt + KEY_HURT;
            KEY_WAIT = pt + KEY_WAIT;

            KEY_WIN1 = pt + KEY_WIN1;
            KEY_ATTACK1 = pt + KEY_ATTACK1;
            KEY_HURT1 = pt + KEY_HURT1;
            KEY_WAIT1 = pt + KEY_WAIT1;

            // Releases whatever material _faceM holds under _curFaceKey, since faces are handled
            // from here on through the two renderers.
            if (_faceM != null)
            {
                ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
            }
            _ppFaceKey = KEY_WAIT;
            _ywFaceKey = KEY_WAIT1;
            // Registers the materials already on the two renderers under the wait keys, so the
            // first swap can release them under _ppFaceKey and _ywFaceKey.
            ResourceManager.S.AddNewReources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
            ResourceManager.S.AddNewReources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);

            if (_ywAnimtor != null)
            {
                // Mirrors the coming-out state onto yw's animator when the player starts in that
                // state.
                if (objS == ObjState.STATE_COMINGOUT)
                    _ywAnimtor.SetInteger("state", (int)ObjState.STATE_COMINGOUT);
            }
            // pp becomes the active body if no animator has been set yet.
            if (_animTor == null)
                _animTor = _ppAnimtor;
        }
    }

    protected override void OnTheDestroy()
    {
        base.OnTheDestroy();
        // Releases each face's current material under the key it was last fetched with.
        ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
        ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
    }


    public override void InitProperty(PlayerProperty prop, ActionProperty actionProperty = null)
    {
        base.InitProperty(prop,actionProperty);
    }

    protected override void UpdateData()
    {
        base.UpdateData();
        // The orbit pauses while the player is hurt or dead, so both bodies hold their positions
        // during those states.
        if (_moveRadis > 0 && objS != ObjState.STATE_HURT && objS != ObjState.STATE_DEAD)
        {
            _flyingTime += Time.deltaTime;
            // The angle is in radians, so it wraps at a full turn of 2π, which keeps the float small
            // without a jump.
            if (_flyingTime > Mathf.PI * 2)
                _flyingTime -= Mathf.PI * 2;
            // Example: with radius 1 at angle π/2, yw sits at local (0, 1, 0) and pp at (0, -1,
            // 0). The bodies always stay on opposite sides in the parent's local y-z plane.
            Vector3 pos = new Vector3(0, _moveRadis * Mathf.Sin(_flyingTime), _moveRadis * Mathf.Cos(_flyingTime));
            _ppTrans.localPosition = -pos;
            _ywTrans.localPosition = pos;
        }
    }


    public override void SetState(ObjState state)
    {
        // Before the base state change, the body other than _animTor is also put into attack
        // standby.
        if (state == ObjState.STATE_ATTACK_STANDBY)
        {
            var isActive = _animTor == _ppAnimtor;
            Animator a = isActive ? _ywAnimtor : _ppAnimtor;
            a.SetInteger("state", (int)state);
        }
        base.SetState(state);
    }

    protected override void InitStand()
    {
        // Only logs the active animator when standing follows hurt; it changes no state.
        if(objPreS == ObjState.STATE_HURT)
        {
            Debugger.Debuger._i("检测受伤_" + _animTor);
           
        }
        // Every face change follows this pattern: fetch the new material by key and path, and only
        // if it loads, release the old one under its recorded key, assign the new one and record
        // the new key. yw is changed only when pp's wait face loaded.
        Material ppMat = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
        if (ppMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
            _ppFaceKey = KEY_WAIT;
            _facePpM.sharedMaterial = ppMat;
            // _curFaceKey follows pp's face key.
            _curFaceKey = _ppFaceKey;

            Material ywMat = (Material)ResourceManager.S.GetNewResources(KEY_WAIT1, _waitFace1);
            if (ywMat != null)
            {
                ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
                _ywFaceKey = KEY_WAIT1;
                _faceYwM.sharedMaterial = ywMat;
            }
        }
        base.InitStand();
    }

    protected override void InitAttackStandBy()
    {
        // Both faces switch to their attack materials, and yw is tried only after pp's material
        // loaded.
        Material ppMat = (Material)ResourceManager.S.GetNewResources(KEY_ATTACK, _attackFace);
        if (ppMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
            _ppFaceKey = KEY_ATTACK;
            _facePpM.sharedMaterial = ppMat;
            _curFaceKey = _ppFaceKey;

            Material ywMat = (Material)ResourceManager.S.GetNewResources(KEY_ATTACK1, _attackFace1);
            if (ywMat != null)
            {
                ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
                _ywFaceKey = KEY_ATTACK1;
                _faceYwM.sharedMaterial = ywMat;
            }
        }
        base.InitAttackStandBy();
    }

    protected override void InitAttack()
    {
        // Only the animator other than _animTor is sent to attack-in here.
        var isPpActive = _animTor == _ppAnimtor;
        Animator a = isPpActive ? _ywAnimtor : _ppAnimtor;
        a.SetInteger("state", (int)ObjState.STATE_ATTACK_IN);
        base.InitAttack();
    }

    protected override void InitAttackOver()
    {
        // The other body goes to attack-over here, and ExitAttackOver later returns it to stand.
        var isActive = _animTor == _ppAnimtor;
        Animator a = isActive ? _ywAnimtor : _ppAnimtor;
        a.SetInteger("state", (int)ObjState.STATE_ATTACK_OVER);
        base.InitAttackOver();
    }

    protected override void InitHurt()
    {
        // The hurt face goes on whichever body is _animTor, and the other body gets its wait face.
        if (_animTor == _ppAnimtor)
        {
            Material ppMat = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
            if (ppMat != null)
            {
                ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
                _facePpM.sharedMaterial = ppMat;
                _ppFaceKey = KEY_HURT;
                _curFaceKey = _ppFaceKey;

                Material ywMat = (Material)ResourceManager.S.GetNewResources(KEY_WAIT1, _waitFace1);
                if (ywMat != null)
                {
                    ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
                    _faceYwM.sharedMaterial = ywMat;
                    _ywFaceKey = KEY_WAIT1;
                }
            }
        }
        else
        {
            // When yw is the active body, yw shows its hurt face and pp falls back to wait;
            // _curFaceKey still tracks pp's key.
            Material ywMat = (Material)ResourceManager.S.GetNewResources(KEY_HURT1, _hurtFace1);
            if (ywMat != null)
            {
                ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
                _faceYwM.sharedMaterial = ywMat;
                _ywFaceKey = KEY_HURT1;
                Material ppMat = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
                if (ppMat != null)
                {
                    ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
                    _facePpM.sharedMaterial = ppMat;
                    _ppFaceKey = KEY_WAIT;
                    _curFaceKey = _ppFaceKey;
                }
            }
        }
        base.InitHurt();
    }

    protected override void InitWin()
    {
        // Unlike stand and attack standby, yw's win face is tried even if pp's material fails to
        // load.
        Material ppMat = (Material)ResourceManager.S.GetNewResources(KEY_WIN, _winFace);
        if (ppMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
            _ppFaceKey = KEY_WIN;
            _facePpM.sharedMaterial = ppMat;
            _curFaceKey = _ppFaceKey;
        }

        Material ywMat = (Material)ResourceManager.S.GetNewResources(KEY_WIN1, _winFace1);
        if (ywMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
            _ywFaceKey = KEY_WIN1;
            _faceYwM.sharedMaterial = ywMat;
        }
        base.InitWin();
    }

    protected override void InitDead()
    {
        // Dead reuses the hurt materials on both faces, and each face is loaded independently.
        Material ppMat = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
        if (ppMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
            _ppFaceKey = KEY_HURT;
            _facePpM.sharedMaterial = ppMat;
            _curFaceKey = KEY_HURT;
            _curFaceKey = _ppFaceKey;
        }

        Material ywMat = (Material)ResourceManager.S.GetNewResources(KEY_HURT1, _hurtFace1);
        if (ywMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
            _ywFaceKey = KEY_HURT1;
            _faceYwM.sharedMaterial = ywMat;
        }
        base.InitDead();
    }

    public override void BeAttacked(HurtPart part, WeaponKnife3D murder, Vector3 hitpoint, HurtPart boomPart )
    {
        // criMux is the damage multiplier: 2 for boom-in, 1 for boom-out, and otherwise the
        // property's crit value for the head, body or leg. Any other part leaves it at 0.
        int criMux = 0;
        if (boomPart == HurtPart.HURT_BOOM_IN)//DOUBLE
        {
            criMux = 2;
        }
        else if (boomPart == HurtPart.HURT_BOOM_OUT)//bOOM
        {
            criMux = 1;
        }
        else
        {
            switch (part)
            {
                case HurtPart.HURT_HEAD: criMux = _prop.headCrit; break;
                case HurtPart.HURT_BODY: criMux = _prop.bodyCrit; break;
                case HurtPart.HURT_LEG: criMux = _prop.legCrit; break;
            }
        }
        // A zero multiplier ignores the hit entirely, returning before the weapon is hooked or
        // scheduled for removal.
        if (criMux == 0)
            return;

        // murder and its _player must be set, since both are dereferenced here and below.
        WeaponHurtControl += murder.DestroySelf;
        BasePlayer attacker = murder._player;

        // Example: curDmg 10, criMux 2 and a multiplier of 1.5 give 30, which is applied as -30
        // HP. The int cast truncates fractions toward zero.
        float hp = (attacker._selfProp.curDmg * criMux) * attacker.GetMultipleDmg();
        Debugger.Debuger._i(string.Format("伤害总值{0}  武器伤害:{1}  参数:{2}  倍数:{3}",hp,attacker._selfProp.curDmg,criMux, attacker.GetMultipleDmg()));
        AddHP(-(int)hp);
        bool isDouble = false;
        // The hit text is flagged as double only for an AI victim, and only for a multiplier above
        // 1 or a boom part at or after HURT_BOOM_OUT in the enum.
        if(criMux>1 || boomPart >= HurtPart.HURT_BOOM_OUT)
        {
            if(isAi)
                isDouble = true;
        }
        // The hit point in screen pixels, scaled by ScreenScale, travels with the damage in the
        // crit event.
        Vector3 screenP = Camera.main.WorldToScreenPoint(hitpoint) * GameManager.S.ScreenScale;

        BloodStruct cirt = new BloodStruct(isDouble, (int)hp, screenP);
        EventManager.S.dispatchEvent("crit", null, cirt);
        
        // In Balloon mode, every damaging hit calls doubleScore on the other player.
        if(GameManager.S.gamemode == GameMode.Balloon)
        {
            GameManager.S.GetOtherPlayer(this).doubleScore();
        }
        // Boom hits and head hits play the crit sound; all other hits play the hurt sound.
        if (boomPart == HurtPart.HURT_BOOM_IN || boomPart == HurtPart.HURT_BOOM_OUT || part == HurtPart.HURT_HEAD)
        {
            AudioManager.S.PlayAudio("audio_crit_boy");
        }
        else
        {
            AudioManager.S.PlayAudio("audio_hurt_boy");
        }
        

        // Death takes priority; otherwise the hurt reaction can still be refused below.
        if (IsDead())
        {
            SetState(ObjState.STATE_DEAD);
        }
        else
        {
            // The camera shakes only for an AI victim hit on the head or a part later in the enum.
            if (isAi && part >= HurtPart.HURT_HEAD)
            GameManager.S._camera._shake = 0.1f;

            // When the current state cannot change to hurt, the weapon is still removed after 0.45
            // s.
            if (CantChangeToHurt())
            {
                murder.Invoke("DestroySelf", 0.45f);
                return;
            }
            // The hit body becomes _animTor before SetHurt: a head hit picks pp and a body hit
            // picks yw, while other parts keep the current body.
            if (part == HurtPart.HURT_HEAD)
            {
                _animTor = _ppAnimtor;
            }
            else if (part == HurtPart.HURT_BODY)
            {
                _animTor = _ywAnimtor;
            }

            SetHurt();
        }
        murder.Invoke("DestroySelf", 0.45f);
    }

    protected override void SetHurtPrepare()
    {
        // Picks the body farther from world z = 0 as _animTor; on a tie, yw is picked.
        if (Mathf.Abs(_ppAnimtor.transform.position.z) > Mathf.Abs(_ywAnimtor.transform.position.z))
        {
            _animTor = _ppAnimtor;
        }
        else
        {
            _animTor = _ywAnimtor;
        }
    }

    protected override void ExitAttackOver()
    {
        // The other body returns to stand before the base exit, and then both faces go back to
        // wait, each loaded independently.
        var isActive = _animTor == _ppAnimtor;
        Animator a = isActive ? _ywAnimtor : _ppAnimtor;
        a.SetInteger("state",(int)ObjState.STATE_STAND);
        base.ExitAttackOver();

        Material ppMat = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
        if (ppMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ppFaceKey, _facePpM.sharedMaterial);
            _ppFaceKey = KEY_WAIT;
            _facePpM.sharedMaterial = ppMat;
            _curFaceKey = KEY_WAIT;
        }


        Material ywMat = (Material)ResourceManager.S.GetNewResources(KEY_WAIT1, _waitFace1);
        if (ywMat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_ywFaceKey, _faceYwM.sharedMaterial);
            _ywFaceKey = KEY_WAIT1;
            _faceYwM.sharedMaterial = ywMat;
        }
    }

    protected override void ExitHurt()
    {
        base.ExitHurt();
        // Catches HP that reached zero while the hurt state was running.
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
        //爆炸效果
        base.ExitDead();

        // Shakes the shown object's scale for 0.15 s with strength 1, vibrato 10 and randomness
        // 90, then hides it through ScaleBoom.
        _showObj.transform.DOShakeScale(0.15f, 1, 10, 90).OnComplete(()=> 
        { 
            ScaleBoom(); 
        });
    }

    void ScaleBoom()
    {
        _showObj.SetActive(false);
        _bloodEffPart.SetActive(false);
        // Attacks are switched off globally. Cancelling first keeps a single pending DelayDead,
        // which runs 0.8 s later.
        GameManager.S._isStartAttack = false;
        CancelInvoke("DelayDead");
        Invoke("DelayDead", 0.8f);
    }

    void DelayDead()
    {
        // Announces the death with this player as the event data.
        EventManager.S.dispatchEvent("aiDead", string.Empty, this);
    }
    protected override void ExitComing()
    {
        base.ExitComing();
    }

}
