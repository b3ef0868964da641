/*
 * Drives a player or AI character that, once defeated with a non-empty group list, splits into
 * cloned child copies that share combat state with the original. The non-child instance subscribes
 * to GameManager input or AI update events in OnTheStart. Each state entry (stand, attack standby,
 * hurt, win, dead) swaps the face material through ResourceManager, releasing the previous one by
 * _curFaceKey. On ExitDead a parent with groupID entries runs DelayDead1, which clones it through
 * CreateChildPlayer, hides it and points its first collider at the first child, while children
 * forward hurt, audio, level and weapon-control calls to _parent. After the split the parent's
 * attack handlers push every child through standby and attack-over, and DelayDead2 destroys each
 * dead child until none remain and "aiDead" is dispatched.
 */
using System;
using UnityEngine;

using DG.Tweening;

using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.Res;
using Debugger;

using System.Collections.Generic;
using ValmeVia.Framework;

/// <summary>
/// Extends BasePlayer; a parent and its clones are all PlayerGhosts, told apart by _isChild and
/// linked through _parent and _threeChilds.
/// </summary>
public class PlayerGhosts : BasePlayer
{
    /// <summary>
    /// Root of the visible parts; the parent turns it off in InitDeadHide, and CreateChildPlayer
    /// turns it on for each clone.
    /// </summary>
    [SerializeField]
    private GameObject _allObjs;
    //隐藏动画,预制体上隐藏 
    [SerializeField]
    private Transform _shadow;
    /// <summary>
    /// Set true only by a non-child in InitDeadHide; it selects the split branches in StateToAttack
    /// and StateToAttackOver and the death rule in ExitHurt.
    /// </summary>
    private bool _isDeadHide = false;
    //tag bool
    [HideInInspector]
    public bool _isChild = false;
    //分身人 是自己为父 再创建 三个分身 父拥有引用 依次为WIN
    [HideInInspector]
    public List<PlayerGhosts> _threeChilds;
    //根据父引用所属来判断 在里边重新赋值一份 逻辑
    private PlayerGhosts _parent;

    //链接在hashkey 保证其txt唯一性
    string KEY_WIN = "win";
    /// <summary>
    /// These keys are prefixed in OnTheStart with the prop id and "_material_face_", so an id of 7
    /// turns "attack" into "7_material_face_attack"; if _prop is null they stay bare.
    /// </summary>
    string KEY_ATTACK = "attack";
    string KEY_HURT = "hurt";
    string KEY_WAIT = "normal";
    string KEY_WAITSMALL = "normalsmall";


    /// <summary>
    /// Resource paths passed to GetNewResources together with the matching key; children use the
    /// small wait face, parents the normal one.
    /// </summary>
    string _winFace = "Materials/Players/Ghost/youling_win";
    string _hurtFace = "Materials/Players/Ghost/youling_gethit";
    string _attackFace = "Materials/Players/Ghost/youling_attack";
    string _waitFace = "Materials/Players/Ghost/youling_wait";
    string _waitSmallFace = "Materials/Players/Ghost/youling_small_wait";

    /// <summary>
    /// Does nothing when _prop is null, so neither the keys nor any GameManager event subscriptions
    /// are set up in that case.
    /// </summary>
    protected override void OnTheStart()
    {
        if (this._prop != null)
        {
            //加任意一个面的名字 当ai 血条死亡时 我不加标记会把eff 资源释放了 运营配表应该把texture和 eff 名字分开
            string _init_facekey = _prop.id + "_material_face_";
            KEY_WIN = _init_facekey + KEY_WIN;
            KEY_ATTACK = _init_facekey + KEY_ATTACK;
            KEY_HURT = _init_facekey + KEY_HURT;
            KEY_WAIT = _init_facekey + KEY_WAIT;
            KEY_WAITSMALL = _init_facekey + KEY_WAITSMALL;


            // Only the non-child takes AI ticks or click input; children act when their parent or
            // its handlers change their state.
            if (!this._isChild)
            {
                if (this.isAi)
                {
                    GameManager.S._UpdateLogic += AILogic;
                }
                else if (GameManager.S != null)
                {
                    GameManager.S._ClickUpAction += StateToAttackOver;
                    GameManager.S._ClickDownAction += StateToAttack;
                }
            }

            // Every instance, children included, subscribes to the update and rampage events.
            GameManager.S._UpdateLogic += UpdateData;
            GameManager.S._RampageLogic += this.DecreaceHP;
        }
    }


    /// <summary>
    /// Each update while the weapon is ready and the character stands, it moves to AI standby and
    /// schedules one StateToAttack.
    /// </summary>
    protected override void AILogic()
    {

        if (objS == ObjState.STATE_DEAD)
        {
            // Dropping every pending Invoke stops a scheduled StateToAttack from firing after
            // death.
            CancelInvoke();
            if (this._isChild) { GameManager.S._UpdateLogic -= this.AILogic; }
        }
        if (_selfProp.atkSwitch && objS == ObjState.STATE_STAND)
        {
            //这边时间已经包含 武器cd了
            SetState(ObjState.STATE_AI_STANDBY);
            // The random delay is divided by the level: a roll of 3.0 at curLv 2 waits 1.5 s, so
            // higher levels attack sooner.
            float _delayTime = UnityEngine.Random.Range(0.0f, 4.0f) / _selfProp.curLv;
            Invoke("StateToAttack", _delayTime);
        }
    }

    //做成了public 本体调用时 给父方 处理分身攻击赋值 更新修改 使用基类方法 出发父方黑屏
    public override void BaseHurtNext()
    {
        // A child hands the call to its parent, so the base effect runs once on the parent for all
        // clones.
        if (this._isChild)
        {
            this._parent.BaseHurtNext();
        }
        else { base.BaseHurtNext(); }
    }

    //UpState的状态里边没有保持分身继续攻击，没有抽出Hurt的方法，导致击飞前的攻击Event被击飞状态 修改改变状态的
    public override void ExeHurtNext()
    {
        // Same forwarding as BaseHurtNext: only the parent runs the base logic.
        if (this._isChild) { this._parent.ExeHurtNext(); }
        else { base.ExeHurtNext(); }
    }

    public override void InitProperty(PlayerProperty prop, ActionProperty actionProperty = null)
    {
        base.InitProperty(prop, actionProperty);
    }

    /// <summary>
    /// UI-tagged copies go straight to stand; others start at 1% scale, and ExitComing later grows
    /// them back.
    /// </summary>
    protected override void InitComing()
    {

        if (gameObject.CompareTag("UI"))
        {
            Invoke("ComingtoStand", 0.0f);

            return;
        }

        transform.localScale = Vector3.one * 0.01f;
        if (this._isChild)
        {
            // Puts the child's shadow at the parent's shadow height so every clone's shadow sits
            // on the same line.
            this._shadow.position = new Vector3(this._shadow.position.x, this._parent._shadow.position.y,
                                                this._shadow.position.z);

            Invoke("ComingtoStand", 0.1f);
        }
        else
        {
            Invoke("ComingtoStand", 0.5f);
        }
    }

    /// <summary>
    /// Chooses the small wait face for a child and the normal one for a parent before the base
    /// stand setup.
    /// </summary>
    protected override void InitStand()
    {
        if (this._isChild)
        {
            Material _mat = (Material)ResourceManager.S.GetNewResources(
                       KEY_WAITSMALL,
                       _waitSmallFace
                   );

            if (_mat != null)
            {
                // Order matters: the new material is fetched first, then the old one is released
                // by its key, then the renderer and key are updated, so _curFaceKey always names
                // the material on the renderer.
                ResourceManager.S.DeleteResources<Material>(this._curFaceKey, this._faceM.sharedMaterial, false);
                this._faceM.sharedMaterial = _mat;
                _curFaceKey = KEY_WAITSMALL;
            }
        }
        else
        {
            Material _mat = (Material)ResourceManager.S.GetNewResources(
                        KEY_WAIT,
                        _waitFace
                    );

            if (_mat != null)
            {
                ResourceManager.S.DeleteResources<Material>(this._curFaceKey, this._faceM.sharedMaterial, false);
                this._faceM.sharedMaterial = _mat;
                _curFaceKey = KEY_WAIT;
            }
        }
        // The shadow is realigned after base.InitStand so any change the base makes is overridden
        // for children.
        base.InitStand();

        if (this._isChild)
        {
            this._shadow.position = new Vector3(this._shadow.position.x, this._parent._shadow.position.y,
                                                this._shadow.position.z);
        }
    }

    /// <summary>
    /// Same swap as InitStand but with the attack face; the renderer is touched only when _faceM
    /// exists.
    /// </summary>
    protected override void InitAttackStandBy()
    {
        Material _mat = (Material)ResourceManager.S.GetNewResources(
                   KEY_ATTACK,
                   _attackFace
               );

        if (_mat != null)
        {
            if (_faceM != null)
            {
                ResourceManager.S.DeleteResources<Material>(this._curFaceKey, this._faceM.sharedMaterial, false);
                this._faceM.sharedMaterial = _mat;
            }
            // The key is updated even when _faceM is null, so a later release uses the attack key.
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

    /// <summary>
    /// A child also runs the parent's InitHurt, so the hidden parent shows the hurt face and runs
    /// base hurt too.
    /// </summary>
    protected override void InitHurt()
    {
        Material _mat = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
        if (_mat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, this._faceM.sharedMaterial, false);
            if (_faceM != null)
            {
                _faceM.sharedMaterial = _mat;
            }
            _curFaceKey = KEY_HURT;
        }
        base.InitHurt();

        if (this._isChild)
        {
            _parent.InitHurt();
        }
    }

    /// <summary>
    /// Switches to the win face; for an AI parent it also brings its children into the win pose.
    /// </summary>
    protected override void InitWin()
    {
        Material _mat = (Material)ResourceManager.S.GetNewResources(KEY_WIN, _winFace);
        if (_mat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, this._faceM.sharedMaterial, false);
            if (_faceM != null)
            {
                _faceM.sharedMaterial = _mat;
            }
            _curFaceKey = KEY_WIN;
        }

        if (!this._isChild && this._threeChilds.Count > 0)
        {
            for (int i = _threeChilds.Count - 1; i >= 0; i--)
            {
                PlayerGhosts _player = _threeChilds[i];
                // Only for AI parents: each child cancels its pending StateToAttack and takes the
                // parent's win material and key directly, without releasing its own material.
                if (isAi)
                {
                    _player.CancelInvoke("StateToAttack");
                    _player._faceM.sharedMaterial = _mat;
                    _player._curFaceKey = KEY_WIN;
                }
            }
        }

        base.InitWin();
    }


    /// <summary>
    /// Only the parent hides: it marks itself dead-hidden, turns off all visuals and goes back to
    /// stand after 0.1 s so its state machine keeps running for the children.
    /// </summary>
    protected override void InitDeadHide()
    {
        //主方做隐藏
        base.InitDeadHide();

        if (!this._isChild)
        {
            this._isDeadHide = true;
            this._allObjs.SetActive(false);
            Invoke("ComingtoStand", 0.1f);
        }
    }

    /// <summary>
    /// Shows the hurt face, restarts the death effect, stops pending AI attacks and clears collider
    /// weapons.
    /// </summary>
    protected override void InitDead()
    {
        Material _mat = (Material)ResourceManager.S.GetNewResources(
                          KEY_HURT,
                          _hurtFace
                      );
        if (_mat != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, this._faceM.sharedMaterial, false);
            if (_faceM != null)
            {
                _faceM.sharedMaterial = _mat;
            }
            _curFaceKey = KEY_HURT;
        }
        //关掉重开 策划要求没屏幕血时 设置 active false 出现会重置escape_Particle
        _dieEffPart.SetActive(false);
        _dieEffPart.SetActive(true);

        if (this.isAi)
        {
            CancelInvoke("StateToAttack");
        }

        // Removes weapons tied to colliders so nothing keeps hitting after death.
        DestroyAllColliderWeapons();
    }
    /// <summary>
    /// 注意 auto 改成无停顿指令 需要知道你怎么调用此方法 
    /// </summary>
    /// <param name="state"></param>
    public override void SetState(ObjState state)
    {
        // Only the first child in the parent's list, found by hash code, mirrors states to the
        // parent. Because && binds tighter than ||, attack and attack-over are always forwarded,
        // while stand is forwarded only when leaving attack-over or hurt.
        if (this._isChild && this._parent._threeChilds != null
           && this._parent._threeChilds.Count > 0 &&
           this.GetHashCode() == this._parent._threeChilds[0].GetHashCode())
        {
            if (state == ObjState.STATE_ATTACK ||
             state == ObjState.STATE_ATTACK_OVER ||
             state == ObjState.STATE_STAND &&
             (objS == ObjState.STATE_ATTACK_OVER || objS == ObjState.STATE_HURT))
            {
                this._parent.SetState(state);
            }
        }

        // A dead child ignores every state except coming-out, so late calls from siblings or
        // tweens cannot revive it.
        if (this._isChild && this.objS == ObjState.STATE_DEAD && state != ObjState.STATE_COMINGOUT)
        {
            return;
        }

        base.SetState(state);
    }

    protected override void UpdateData()
    {
        base.UpdateData();
    }

    //攻击事件，或三个分身独自点击的攻击
    protected override void StateToAttack()
    {
        // For a player character, broadcasts "changeColor" as "true" while the weapon is not ready
        // and "false" when it is.
        if (!this.isAi)
        {
            if (_selfProp.atkSwitch == false)
            {
                EventManager.S.dispatchEvent("changeColor", "true", null);
            }
            else
            {
                EventManager.S.dispatchEvent("changeColor", "false", null);
            }
        }
        // Attacks are refused while the weapon is not ready or the character is entering,
        // attacking, already in standby, dead or winning.
        if (_selfProp.atkSwitch == false ||
            objS == ObjState.STATE_COMINGOUT ||
            objS == ObjState.STATE_ATTACK ||
            objS == ObjState.STATE_ATTACK_STANDBY ||
            objS == ObjState.STATE_DEAD ||
            objS == ObjState.STATE_WIN)
        {
            Debuger._w("ATtack逻辑不走:" + objS);
            return;
        }

        // After the split the parent moves every child into attack standby, last first, before
        // doing so itself.
        if (this._isDeadHide && this._threeChilds.Count > 0)
        {
            int lengthCnt = this._threeChilds.Count;

            if (lengthCnt > 0)
            {
                for (int i = lengthCnt - 1; i >= 0; i--)
                {
                    _threeChilds[i].SetState(ObjState.STATE_ATTACK_STANDBY);
                }
            }
        }

        SetState(ObjState.STATE_ATTACK_STANDBY);

    }

    //攻击过程的处理
    protected override void StateToAttackOver(Vector3 start, Vector3 end)
    {
        // Only a dead-hidden parent takes this path; everything else uses the base throw.
        if (this._isDeadHide)
        {

            try
            {
                // Starts at the last index so the loops walk the list from the end.
                int cntLength = this._threeChilds.Count - 1;
                // Releasing before the weapon is ready cancels the attack: all children and the
                // parent return to stand.
                if (_selfProp.atkSwitch == false)
                {
                    while (cntLength >= 0)
                    {
                        _threeChilds[cntLength].SetState(ObjState.STATE_STAND);
                        cntLength--;
                    }

                    SetState(ObjState.STATE_STAND);
                    return;
                }

                // Ignores a release unless the parent is attacking or in standby.
                if (objS != ObjState.STATE_ATTACK && objS != ObjState.STATE_ATTACK_STANDBY)
                {
                    return;
                }

                //再次点击seestand有出现人已经hide状态的出现，再次点击在此方法中如果是怪物和ai不进else 会导致，状态又转换为stand
                if (!this.isAi)
                {
                    EventManager.S.dispatchEvent("changeColor", "false", null);
                }

                if (!this._isChild)
                {
                    // Plays the attack sound once from the parent, not once per child.
                    AudioManager.S.PlayAudio("audio_Role_attack", 0);
                }

                //给射出去的方向 偏移 加一们 在位置上补充一点
                end += (end - start) * GameManager.S.GetScalePercent();

                //添加有可能运营修改 每次动态重构控制点定义
                _selfProp.atkSwitch = false;
                // Before this, end was pushed further along the throw by the GetScalePercent
                // fraction: start (0,0), end (10,0) and 0.2 give end (12,0). The switch stays
                // false until the new weapon's tween finishes, so no second throw can start.
                _selfProp.cdTime = 0;

                if (_weapon != null)
                {
                    // Start and end take screen-space depths of the weapon and the AI player, then
                    // the weapon is unparented so it flies on its own.
                    end.z = Camera.main.WorldToScreenPoint(GameManager.S._playerAI.transform.position).z;
                    start.z = Camera.main.WorldToScreenPoint(_weapon.transform.position).z;
                    _weapon.transform.SetParent(null);
                    _weapon.transform.localRotation = Quaternion.Euler
                            (0, 0, (_weapon.transform.localRotation).eulerAngles.z);

                    _weapon.StartMove(start, end);
                    CameraShake.S.setTarget(_weapon.transform, 15);
                }

                // All children move to attack-over; null entries left by DestroyPlayer are
                // skipped.
                cntLength = this._threeChilds.Count - 1;
                while (cntLength >= 0)
                {
                    if (_threeChilds[cntLength] != null)
                    {
                        _threeChilds[cntLength].SetState(ObjState.STATE_ATTACK_OVER);
                    }
                    --cntLength;
                }

                // CreateWeapons fills _weaponNext, which rises from -6 to bornOffsetY over atkCD
                // seconds and becomes the usable weapon on completion.
                CreateWeapons(true);
                //以下为子方列表为空时操作，
                _weaponNext.transform.localPosition = Vector3.up * -6f;

                _weaponNext.transform.DOLocalMoveY(
                    _weaponNext.bornOffsetY,
                    _prop.atkCD
                    ).OnComplete(() =>
                    {
                        // The captured counter is reset inside the callback because the loops
                        // above have already run it down to -1.
                        cntLength = this._threeChilds.Count - 1;
                        _weapon = _weaponNext;
                        if (CreatAction != null) CreatAction(_weaponNext);
                        _selfProp.atkSwitch = true;
                        if (_weapon != null)
                        {
                            _weapon.ChangeWhiteShader();
                        }

                        // If the mouse is still held when the weapon is ready, parent and children
                        // go straight back to standby, so holding the button keeps them attacking.
                        if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
                        {
                            SetState(ObjState.STATE_ATTACK_STANDBY);
                            while (cntLength >= 0)
                            {

                                if (_threeChilds[cntLength] != null)
                                {
                                    _threeChilds[cntLength].SetState(ObjState.STATE_ATTACK_STANDBY);
                                }

                                --cntLength;
                            }
                        }
                    });

            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, so the release handler never throws to
                // GameManager.
                Debuger._e(e.ToString());
            }
        }
        else
        {
            base.StateToAttackOver(start, end);
        }
    }

    /// <summary>
    /// A child triggers the parent's hurt first, then its own.
    /// </summary>
    protected override void SetHurt()
    {
        if (this._isChild)
        {
            this._parent.SetHurt();
        }

        base.SetHurt();
    }

    /// <summary>
    /// A child asks the parent, so all clones share one rule for entering hurt.
    /// </summary>
    protected override bool CantChangeToHurt()
    {
        if (this._isChild)
        {
            return this._parent.CantChangeToHurt();
        }

        return base.CantChangeToHurt();
    }

    /// <summary>
    /// A child shows the small wait face and gives the same material and key to every sibling,
    /// itself included; base.ExitAttackOver runs only for the parent.
    /// </summary>
    protected override void ExitAttackOver()
    {
        if (this._isChild)
        {
            Material _mat = (Material)ResourceManager.S.GetNewResources
                                (KEY_WAITSMALL,
                                _waitSmallFace);
            if (_mat != null)
            {
                ResourceManager.S.DeleteResources<Material>(this._curFaceKey, this._faceM.sharedMaterial, false);
                this._faceM.sharedMaterial = _mat;
                _curFaceKey = KEY_WAITSMALL;
            }
            // Siblings receive the material without releasing their previous one; only this child
            // released its own.
            for (int i = _parent._threeChilds.Count - 1; i >= 0; i--)
            {
                _parent._threeChilds[i]._faceM.sharedMaterial = _mat;
                _parent._threeChilds[i]._curFaceKey = KEY_WAITSMALL;
            }
        }
        else
        {
            Material _mat = (Material)ResourceManager.S.GetNewResources
                                (KEY_WAIT,
                                _waitFace);
            if (_mat != null)
            {
                ResourceManager.S.DeleteResources<Material>(this._curFaceKey, this._faceM.sharedMaterial, false);
                this._faceM.sharedMaterial = _mat;
                _curFaceKey = KEY_WAIT;
            }
            base.ExitAttackOver();
        }
    }


    protected override void ExitHurt()
    {
        base.ExitHurt();

        // An unsplit character dies at 0 HP. A split parent dies only when its last child's HP is
        // gone as well.
        if (_selfProp.curHp <= 0)
        {
            // 若自己没有拆分，或者拆分后的最后一个只要有没血，父层将会死亡，而非保留；
            if (!this._isDeadHide ||
                (this._threeChilds != null && this._threeChilds.Count == 1 &&
                 this._threeChilds[0]._selfProp.curHp <= 0))
            {
                // With _isDeadHide true, a parent whose one remaining child has curHp 0 dies,
                // while one with two children left stays alive.
                SetState(ObjState.STATE_DEAD);
            }
        }
    }

    /// <summary>
    /// Sets the animator's isDeadHide flag once leaving the dead-hide state.
    /// </summary>
    protected override void ExitDeadHide()
    {
        base.ExitDeadHide();

        _animTor.SetBool("isDeadHide", true);

    }

    /// <summary>
    /// The _isState flag makes this run once per entry; it grows the object from 0.01 to 1, or to
    /// 0.7 for a child, over 0.9 s, then dispatches "role_Enter" with the text "False".
    /// </summary>
    protected override void ExitComing()
    {
        if (this._isState == false) { return; }
        this._isState = false;
        Vector3 scale = Vector3.one;
        if (this._isChild)
        {
            scale *= 0.7f;
        }

        transform.DOScale(scale, 0.9f).OnComplete(() =>
      {
          EventManager.S.dispatchEvent("role_Enter", false.ToString(), this);
      });
    }

    //死亡时座位点
    public override void ExitDead()
    {
        //待机破碎效果
        base.ExitDead();

        // Three outcomes: a child is removed and destroyed after a delay, a parent with group ids
        // splits, and otherwise "aiDead" is sent.
        if (this._isChild && this._parent != null && this._parent._threeChilds.Count > 0)
        {
            // The child leaves the list before DelayDead2 runs, so the count there counts only
            // survivors.
            this._parent._threeChilds.Remove(this);
            this._showObj.transform.DOShakeScale(0.15f, 1.0f, 10, 90).OnComplete(() =>
            {
                this._showObj.SetActive(false);
                this._bloodEffPart.SetActive(false);

                //有可能出现再次点击需求 状态切走已经被切了 需要封装 再次Dead 时 进入状态的时间再见
                base.CancelInvoke("DelayDead2");
                Invoke("DelayDead2", 0.8f);
            });

        }
        else if (!this._isChild && this._prop.groupID.Count > 0)
        {
            // After a short shake the parent hides its visuals and splits into clones through
            // DelayDead1.
            this._showObj.transform.DOShakeScale(0.15f, 1.0f, 10, 90).OnComplete(() =>
            {
                Debuger._i(" Another one come Out!!");
                this._showObj.SetActive(false);
                this._bloodEffPart.SetActive(false);
                DelayDead1();
            });
        }
        //无人再重拾武器的时候
        else
        {
            // The final death event always carries the parent, even when a child calls it.
            if (this._isChild)
            {
                EventManager.S.dispatchEvent("aiDead", string.Empty, this._parent);
            }
            else
            {
                EventManager.S.dispatchEvent("aiDead", string.Empty, this);
            }

        }
    }

    /// <summary>
    /// Clones the parent, aims its first collider at the first child so hits land on a clone, and
    /// hides the parent.
    /// </summary>
    void DelayDead1()
    {
        _threeChilds = CreateChildPlayer(_prop.groupID, this);
        _colliders[0] = _threeChilds[0]._colliders[0];
        SetState(ObjState.STATE_HIDEDOWN);
    }

    /// <summary>
    /// Runs after this child left the parent's list. With none left it destroys itself and reports
    /// the parent dead; otherwise the parent goes back to stand and retargets its collider.
    /// </summary>
    void DelayDead2()
    {
        int _length = this._parent._threeChilds.Count;
        if (_length <= 0)
        {
            DestroyPlayer();
            EventManager.S.dispatchEvent("aiDead", string.Empty, this._parent);
        }
        else
        {
            DestroyPlayer();
            this._parent.SetState(ObjState.STATE_STAND);
            this._parent._colliders[0] = this._parent._threeChilds[0]._colliders[0];
            if (_length >= 2)
            {
                // With two or more survivors the parent's weapon id becomes this child's id plus
                // one, so id 3 turns into 4, which is then requested from GameManager.
                this._parent._prop.weaponId = this._prop.weaponId + 1;
                GameManager.S.GetWeapon(this._parent._prop.weaponId);
            }
        }
    }

    /// <summary>
    /// Destroys this object, then, for a parent, each child recursively with isResetCombo false.
    /// </summary>
    public override void DestroyPlayer(bool isResetCombo = true)
    {
        DestroyAllColliderWeapons();

        if (this.gameObject != null)
        {
            GameObject.Destroy(this.gameObject);
        }

        if (!this._isChild && this._threeChilds != null && this._threeChilds.Count > 0)
        {
            // The backward walk stops at the first null entry, so children before it are not
            // visited.
            for (int i = _threeChilds.Count - 1; i >= 0 && _threeChilds[i] != null; --i)
            {
                _threeChilds[i].DestroyPlayer(false);
                _threeChilds[i] = null;
            }
        }
    }

    #region Method_Price For AI Logic

    /// <summary>
    /// A child adds one to the parent's alwaysUnHit and ignores value; only a parent runs the base
    /// logic.
    /// </summary>
    public override void UnHitLogic(int value)
    {
        if (this._isChild)
        {
            this._parent.alwaysUnHit++;
        }
        else { base.UnHitLogic(value); }
    }

    /// <summary>
    /// Whatever the base call adds to this child's hitExtra and injuryExtra is also added to the
    /// parent: hitExtra going from 2 to 5 adds 3 to the parent.
    /// </summary>
    public override void AiDecreaceHpLogic(int decrease)
    {
        int _tempprevHitEx = _selfProp.hitExtra;
        int _tempprevInjureEx = _selfProp.injuryExtra;
        base.AiDecreaceHpLogic(decrease);
        if (this._isChild)
        {
            _parent._selfProp.injuryExtra += _selfProp.injuryExtra - _tempprevInjureEx;
            _parent._selfProp.hitExtra += _selfProp.hitExtra - _tempprevHitEx;
        }
    }

    #endregion Method_Price End
    /// <summary>
    /// Returns null when groupIds is empty or an exception is caught. groupIds only sets the count;
    /// every clone gets the same _childProp object, built from the entry of the parent's first
    /// group id.
    /// </summary>
    List<PlayerGhosts> CreateChildPlayer(List<int> groupIds, PlayerGhosts parent = null)
    {
        try
        {
            int count = groupIds.Count;
            if (count <= 0) { return null; }

            // 获取parent的ai属性，这时候已经通过人物层播种了，播给子几个Ai  
            bool _ai = parent.isAi;

            List<PlayerGhosts> _available = new List<PlayerGhosts>();

            PlayerProperty _childProp = new PlayerProperty();

            PlayerProperty.DataClone(DataManager._playerPropertyList[parent._prop.groupID[0]], ref _childProp);

            for (int j = 0; j < count; j++)
            {
                // Instantiate copies the parent's object, so each clone starts with the parent's
                // serialized settings.
                PlayerGhosts ghostShadow = Instantiate(parent);

                ghostShadow._showObj.SetActive(true);

                var _childTransform = ghostShadow.transform;

                ghostShadow.InitProperty(_childProp, parent._actionProp);
                ghostShadow._selfProp.curLv = parent._selfProp.curLv;
                ghostShadow.lvChangeUpdate();
                ghostShadow.isAi = _ai;
                if (ghostShadow._animTor != null) ghostShadow._animTor.SetBool("isAI", _ai);

                int _parentlayer = parent.gameObject.layer;

                // The parent is set to hide-down on every pass; repeating it has no extra effect
                // beyond the first.
                parent.SetState(ObjState.STATE_HIDEDOWN);
                ghostShadow.CreatAction = parent.CreatAction;

                Transform[] _childTrans = ghostShadow.GetComponentsInChildren<Transform>(true);

                foreach (Transform t in _childTrans)
                {
                    // Gives every child transform the parent's layer, except those on the simulate
                    // layer.
                    if (t.gameObject.layer != ConstantSet.LAYER_SIMULATE) t.gameObject.layer = _parentlayer;
                }

                ghostShadow._parent = parent;
                ghostShadow._allObjs.SetActive(true);
                ghostShadow._isChild = true;

                _available.Add(ghostShadow);

                _childTransform.SetParent(parent.transform.parent);
                _childTransform.localRotation = Quaternion.Euler(0, 0, 0);

                // Spreads clones left, middle and right: j=0 gives x = 2 minus 5..9 (from -7 to
                // -3), j=1 gives x=2 and j=2 gives 7..11. Values under -3 become -3 to -1, and
                // over 8 become 6 to 8 for AI, so a roll of 6 at j=0 gives -4, which is moved to
                // that range.
                int _direction = j % 2;
                float z = _direction > 0 ? 0 : UnityEngine.Random.Range(1, 4);
                int _dirCount = (j == 1) ? 0 : (j < 1) ? -1 : 1;
                float x = UnityEngine.Random.Range(5, 10) * _dirCount + 2;
                if (_ai)
                {
                    if (x > 8.0f) x = 6 + UnityEngine.Random.Range(0.0f, 2.0f);
                    if (x < -3.0f) x = -3 + UnityEngine.Random.Range(0.0f, 2.0f);
                }
                else
                {
                    if (x > 11.0f) x = 9 + UnityEngine.Random.Range(0.0f, 2.0f);
                    if (x < -3.0f) x = -3 + UnityEngine.Random.Range(0.0f, 2.0f);
                }

                _childTransform.localPosition = Vector3.zero;
                _childTransform.gameObject.SetActive(true);
                // Each clone tweens from the parent's position to a random height of 4 to 9 and
                // the computed x over one second.
                _childTransform.DOLocalMove(
                     new Vector3(0, UnityEngine.Random.Range(4, 10), x),
                     1);

                // Appends the hash code to the name so each clone's name differs.
                _childTransform.name = _childTransform.name + string.Empty + _childTransform.GetHashCode();
            }
            // Uses indices 0 to 2, so at least three clones are needed; with fewer the indexer
            // throws, the catch logs it and null is returned.
            string _childhashCodes = string.Format("{0}_{1}_{2}", _available[0].GetHashCode(),
                _available[1].GetHashCode(), _available[2].GetHashCode());
            EventManager.S.dispatchEvent("hp_id_reset", _childhashCodes, this);

            for (int i = 0; i < _available.Count; i++)
            {
                // Sends one "hpUpdate_sp" event for each clone.
                EventManager.S.dispatchEvent("hpUpdate_sp", "1", _available[i]);
            }


            //初始化值武器值
            DestroyAllColliderWeapons();

            // The parent takes its weapon and crit values from the first clone, so its attack
            // matches theirs.
            _prop.weaponId = _available[0]._prop.weaponId;
            _prop.atkCD = _available[0]._prop.atkCD;
            _prop.dmg = _available[0]._selfProp.curDmg;
            //分身之间的cd不再拆分
            _prop.headCrit = _available[0]._prop.headCrit;
            _prop.bodyCrit = _available[0]._prop.bodyCrit;
            _prop.legCrit = _available[0]._prop.legCrit;
            GameManager.S.GetWeapon(_prop.weaponId);
            //初始化位置改为InitAttackOver 改变成攻击4 以操作攻击判断
            CreateWeapons(true);
            // The parent cannot attack until the new weapon finishes rising over atkCD seconds.
            this._selfProp.atkSwitch = false;
            _weaponNext.transform.localPosition = Vector3.up * -6f;

            _weaponNext.transform.DOLocalMoveY(
                _weaponNext.bornOffsetY,
               _prop.atkCD
                ).OnComplete(() =>
                {
                    _weapon = _weaponNext;
                    if (CreatAction != null) CreatAction(_weaponNext);
                    this._selfProp.atkSwitch = true;
                    if (_weapon != null)
                    {
                        _weapon.ChangeWhiteShader();
                    }
                });

            return _available;

        }
        catch (System.Exception e)
        {
            Debuger._e("复制角色报错_:" + e.ToString());
        }

        return null;
    }

    #region Return_Objects_
    /// <summary>
    /// A split parent returns the first child's collider, falling back to its own transform if that
    /// is null.
    /// </summary>
    public override Transform[] GetSelfColliders()
    {
        if (!this._isChild && this._threeChilds != null && this._threeChilds.Count > 0)
        {
            _colliders[0] = _threeChilds[0]._colliders[0];
            if (_colliders[0] == null) _colliders[0] = transform;
        }

        return _colliders;
    }

    public override string GetRoleLV()
    {
        // Children report the parent's level.
        if (this._isChild)
        {
            return this._parent.GetRoleLV();
        }

        return base.GetRoleLV();
    }

    public override void PlayGroundAudio()
    {
        // Only the parent plays the ground sound.
        if (this._isChild)
        {
            this._parent.PlayGroundAudio();
        }
        else
        {
            base.PlayGroundAudio();
        }
    }

    public override void PlayAttackAudio()
    {
        // Only the parent plays the attack sound.
        if (this._isChild)
        {
            this._parent.PlayAttackAudio();
        }
        else
        {
            base.PlayAttackAudio();
        }
    }

    #endregion Return_Objects_End
    public override int AddHP(int dmg)
    {
        // Zero is returned and no HP is added once HP is gone or while hidden or winning.
        if (_selfProp.curHp <= 0 ||
            objS == ObjState.STATE_HIDEDOWN || objS == ObjState.STATE_WIN || objS == ObjState.STATE_WINCIRCLE)
        {
            return 0;
        }

        return base.AddHP(dmg);
    }
    //将系列的武器控制表中退份方法冲突 为了封装 拷贝的人在结束状态时调用父类方法
    public override void RemoveWeaponControl(System.Action action)
    {
        // A child also removes the action from its parent, so a clone leaving its state clears
        // both lists.
        base.RemoveWeaponControl(action);
        if (_isChild && this._parent != null)
        {
            _parent.RemoveWeaponControl(action);
        }
    }
}
