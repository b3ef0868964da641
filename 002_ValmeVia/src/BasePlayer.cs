/*
 * Runs one fighter in a two-sided knife-throwing duel, player against AI. It holds the fighter's
 * hit points, combo state, current and queued weapons, pooled particle effects and the rules for
 * Balloon and DianJu modes. Start loads the effects, enters the coming-out state and, through
 * OnTheStart, hooks the fighter into GameManager's update, click and damage delegates;
 * OnTheDestroy removes those hooks. A throw clears atkSwitch and launches the current weapon, then
 * a new weapon rises into place over atkCD and sets atkSwitch again. BeAttacked, DecreaceHP and
 * the DianJu timer all lower HP through AddHP and then pick the hurt or dead state.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using ValmeVia.Framework.Res;
using ValmeVia.Framework.EnumSet;

/// <summary>
/// Subclasses override the virtual hooks (SetHurt, CantChangeToHurt, GetSelfColliders and others),
/// while the base class uses 'as' casts on several concrete subclasses to handle fighters grouped
/// under a parent.
/// </summary>
public abstract class BasePlayer : BaseInterface {
  [HideInInspector]
  public int alwaysBeHit;

  [Header("PlayerPram")]
  public GameObject _showObj;

  /// <summary>
  /// State changes are mirrored into this animator's "state" integer, and animation events report
  /// back through AnimEvent.
  /// </summary>
  public Animator _animTor;
  public Transform _targetPoint;
  /// <summary>
  /// Set by the InitProperty caller alongside the property objects, which the damage, combo and AI
  /// code reads without null checks.
  /// </summary>
  public FollowObj _followerObj;
  [SerializeField] private Transform _dieEffRoot;       //死亡消失特效
  [SerializeField] private Transform _bloodEffRoot;     //血飞溅特效
  [SerializeField] private Transform _hurtEffRoot;      //掉血的弹幕特效
  [SerializeField] private Transform _boomEffRoot;      //爆炸特效
  [SerializeField] protected SkinnedMeshRenderer _faceM;

  /// <summary>
  /// Target points for the opponent's throws in ExitAttack: a hit aims at a random entry, and a
  /// miss aims beside the first or the last entry.
  /// </summary>
  public Transform[] _colliders;             //角色碰撞盒
  [HideInInspector]
  public GameObject _dieEffPart;
  [HideInInspector]
  public GameObject _dieEffPart1;
  [HideInInspector]
  public GameObject _hurtEffPart;
  [HideInInspector]
  public GameObject _bloodEffPart;
  [HideInInspector]
  public GameObject _boomEff;
  [HideInInspector]
  public DecorateFire _fireEff;                 //悬挂火等级特效：用于消失
  [HideInInspector]
  public WeaponKnife3D _weapon;
  [HideInInspector]
  public WeaponKnife3D _weaponNext;

  public ValmeVia.Framework.PropertySet.PlayerProperty _prop;
  public ValmeVia.Framework.PropertySet.SelfProperty _selfProp;
  public ValmeVia.Framework.PropertySet.ActionProperty _actionProp;
  /// <summary>
  /// Invoked with the new weapon each time a queued weapon becomes the current one.
  /// </summary>
  public Action<WeaponKnife3D> CreatAction;
  private int _combo = 0;                      //普通刀连击

  /// <summary>
  /// Multicast list of DestroySelf calls, one added per weapon CreateWeapons makes, so every weapon
  /// still in flight can be removed at once.
  /// </summary>
  public Action WeaponsAllControl;          //攻击中的武器
  /// <summary>
  /// Collects DestroySelf of weapons that have struck this fighter; see BeAttacked.
  /// </summary>
  public Action WeaponHurtControl;          //撞击中的武器
  /// <summary>
  /// Filled by BaseHurtNext and run once, then cleared, by ExeHurtNext when the hurt animation
  /// returns to stand.
  /// </summary>
  public Action HurtNextAction;             //受伤特殊回调

  [HideInInspector]
  public int alwaysUnHit {
    get {
      if (_selfProp != null)
        return _selfProp.alwaysUnHit;
      return 0;
    }
    set{
      UnHitLogic(value);
    }
  }
  public int ComboNum {
    get {
      return _combo;
    }
    set {
      _combo = value;
    }
  }
  private void Start() {
    // Child fighters of a PlayerGhosts group skip face-material registration; only the parent or a
    // standalone fighter registers it.
    bool isNeedAddMaterial = true;
    if(this as PlayerGhosts) { //如果是有3个子类的都不需要添加资源加载
      PlayerGhosts temp = this as PlayerGhosts;
      if(temp._isChild) {
        isNeedAddMaterial = false;
      }
    }
    if(isNeedAddMaterial && _prop != null) {
      StartAddMaterial();
    }
    //状态机进入刚出场状态（该步骤耗时）
    SetState(ObjState.STATE_COMINGOUT);
    OnTheStart();
    //计算时间
    ChangeToNextSecond();
    HurtNextAction = null;
    // Spreads effect instantiation over several frames instead of doing it all in Start.
    StartCoroutine(LoadEffectParticle());
    #region 清耗电容模式特殊属性
    if (GameManager.S.gamemode == ValmeVia.Framework.EnumSet.GameMode.DianJu) {
      // Applies DianJu area damage once per second, starting one second after spawn.
      InvokeRepeating("checkDianJuHurt", 1f, 1f);
      EventManager.S.addEventListener("KEY_DIANJU_MAX_DISTANCE", DianJuFireComing);
      EventManager.S.addEventListener("KEY_DIANJU_SAFE_DISTANCE", DianJuFireLeft);
      // Configuration chooses which side starts inside the fire zone: 1 means the AI side, -1
      // means the player side.
      if (ConfigManager.dianjuSide == 1 && isAi || ConfigManager.dianjuSide == -1 && !isAi) {
        isDianJuFire = true;
      }
    }
    #endregion
  }
  private void OnDestroy() {
    #region 清耗电容模式特殊属性
    // The listeners are removed before the UI-tag check, which means fighters shown in UI also
    // drop them.
    EventManager.S.removeEventListener("KEY_DIANJU_MAX_DISTANCE", DianJuFireComing);
    EventManager.S.removeEventListener("KEY_DIANJU_SAFE_DISTANCE", DianJuFireLeft);
    #endregion
    try {
      // Fighters tagged UI never subscribed in OnTheStart and never loaded game resources, so the
      // rest of the teardown is skipped.
      if (gameObject.CompareTag("UI")) return;
      if (CreatAction != null)
        CreatAction = null;
      _selfProp = null;
      if(_bloodEffPart != null)
        Destroy(_bloodEffPart);
      if (_hurtEffPart != null)
        Destroy(_hurtEffPart);
      if (_dieEffPart != null)
        Destroy(_dieEffPart);
      if (_dieEffPart1 != null)
        Destroy(_dieEffPart1);
        
      OnTheDestroy();
      // Releases the prefab resource under the key "gameObject_" plus the fighter id; the catch
      // below logs any failure here so destruction still completes.
      ResourceManager.S.DeleteResources<string>("gameObject_" + _prop.id, DataManager._playerPropertyList[_prop.id].prefabPath);
    } catch(Exception e) {
      Debugger.Debuger._i(e.ToString());
    }
  }
  public virtual void StartAddMaterial() {
    // The key is stored so OnTheDestroy can release the same material entry.
    _curFaceKey = _prop.id + "_material_face_normal";
    if(_faceM != null)
      ResourceManager.S.AddNewReources<Material>(_curFaceKey, _faceM.sharedMaterial);
  }
  /// <summary>
  /// Each "yield return 5" in Unity waits one frame, so each effect type is created in its own
  /// frame.
  /// </summary>
  IEnumerator LoadEffectParticle() {
    if (_hurtEffRoot != null) {
      // Reuses an existing instance if one was assigned earlier, otherwise loads and clones the
      // prefab.
      if (_hurtEffPart == null)
        _hurtEffPart = (GameObject)Instantiate(Resources.Load("Prefabs/particles/12hurt"));
      _hurtEffPart.transform.SetParent(_hurtEffRoot);
      GameTools.S.ResetTransform(_hurtEffPart);
      _hurtEffPart.SetActive(false);
      yield return 5;
    }
    if (_bloodEffRoot != null) {
      if(_bloodEffPart == null)
        _bloodEffPart = (GameObject)Instantiate(Resources.Load("Prefabs/particles/newBloodEff"));
      _bloodEffPart.transform.SetParent(_bloodEffRoot);
      GameTools.S.ResetTransform(_bloodEffPart);
      _bloodEffPart.SetActive(false);
      yield return 5;
    }
    if (_dieEffRoot != null) {
      if(_dieEffPart == null)
        _dieEffPart = (GameObject)Instantiate(Resources.Load("Prefabs/particles/dieEff"));
      _dieEffPart.transform.SetParent(_dieEffRoot);
      _dieEffPart.SetActive(false);
      GameTools.S.ResetTransform(_dieEffPart);
      // PlayerMoles keeps the death effect at its root's reset local position; all other fighters
      // move it to their own world position.
      if(!(this as PlayerMoles))
        _dieEffPart.transform.position = transform.position;
      if (this as PlayerShorts || this as PlayerDog || this as PlayerMoles || this as PlayerTumbler) {
        if (_dieEffPart1 == null) {
          _dieEffPart1 = (GameObject)Instantiate(Resources.Load("Prefabs/particles/dieEffBottom"));
          _dieEffPart1.transform.SetParent(_dieEffRoot);
          _dieEffPart1.SetActive(false);
          GameTools.S.ResetTransform(_dieEffPart1);
          if (!(this as PlayerMoles))
            _dieEffPart1.transform.position = transform.position;
        }
      }
      yield return 5;
    }
    if (_boomEffRoot != null) {
      if (_boomEff == null)
        _boomEff = (GameObject)Instantiate(Resources.Load("Prefabs/particles/boomEff"));
      _boomEff.transform.SetParent(_boomEffRoot);
      GameTools.S.ResetTransform(_boomEff);
      _boomEff.SetActive(false);
      yield return 5;
    }
  }
  public virtual Transform[] GetSelfColliders() {
    return _colliders;
  }
  public virtual string GetRoleLV() {
    // An AI fighter reports its in-match level, while the player reports the level stored in saved
    // records for this fighter id.
    if(isAi)
      return _selfProp.curLv.ToString();
    return ValmeVia.Framework.RecordDatas.S.GetRoleLevel(_prop.id).ToString();
  }
  public virtual bool GetPlayerComboLogic() {
    // True once the combo state has reached COMBO_PRE3 or beyond, that is, past the ordinary combo
    // band.
    return _selfProp.comboS >= ComboState.COMBO_PRE3;
  }
  public virtual void SetGoldProperty(bool isGold) {
    // Only a real change is written, and that change is pushed to both the held and the queued
    // weapon.
    if(_selfProp.isGold != isGold) {
      _selfProp.isGold = isGold;
      SetWeaponGold(isGold);
    }
  }
  public void SetWeaponGold(bool gold) {
    if (_weaponNext != null && _weaponNext._isGold != gold) {
      _weaponNext._isGold = gold;
    }
    if (_weapon != null && _weapon._isGold != gold) {
      _weapon._isGold = gold;
    }
  }
  public virtual bool GetGoldProperty() {
    return _selfProp.isGold;
  }
  public virtual void UnHitLogic(int value) {
    //对免命中的
    if (_selfProp != null && _actionProp != null) {
      // Each miss stores the running count; for an AI each bonus below fires when the count is a
      // multiple of its threshold, for example injAfterMiss 3 forces an injury after misses 3, 6,
      // 9. A threshold of 0 turns that bonus off, and a count of 0 also counts as a multiple.
      _selfProp.alwaysUnHit = value;
      if (isAi) {
        //1次不命中：再下一次必定暴击
        if (_actionProp.injAfterMiss > 0 && value % _actionProp.injAfterMiss == 0)
          _selfProp.mustInjury = true;
        //每次不命中：命中率增加
        if (_actionProp.impHitAfterMs.afterN > 0 && value % _actionProp.impHitAfterMs.afterN == 0)
          _selfProp.hitExtra += _actionProp.impHitAfterMs.improveN;
        if (_actionProp.impInjAfterMs.afterN > 0 && value % _actionProp.impInjAfterMs.afterN == 0)
          _selfProp.injuryExtra += _actionProp.impInjAfterMs.improveN;
      }
    }
  }
  public virtual void AiDecreaceHpLogic(int decrease) {
    // Gives an AI hit and injury bonuses for each HP threshold that this hit crosses. Example:
    // curHp 100, new HP 70, threshold afterN 80: 80 < 100 and 80 >= 70, so improveN is added. Only
    // entries before the last one in each array are checked.
    if (isAi) {
      int num = _actionProp.hpImpHit.Length - 1;
      for(int i = 0; i < num; i++) {
        if (_actionProp.hpImpHit[i].afterN < _selfProp.curHp && _actionProp.hpImpHit[i].afterN >= decrease) {
          _selfProp.hitExtra += _actionProp.hpImpHit[i].improveN;
        }
      }
      num = _actionProp.hpImpInj.Length - 1;
      for (int i = 0; i < num; i++) {
        if (_actionProp.hpImpInj[i].afterN < _selfProp.curHp && _actionProp.hpImpInj[i].afterN >= decrease) {
          _selfProp.injuryExtra += _actionProp.hpImpInj[i].improveN;
        }
      }
    }
  }
  /// <summary>
  /// True during the one second after DecreaceHP accepts damage; any further calls in that second
  /// are ignored.
  /// </summary>
  private bool _secondDown;
  public virtual void DecreaceHP(int dmg,bool isPercent) {
    if (_secondDown || _selfProp.curHp <= 0)
      return;
    _secondDown = true;
    Invoke("ChangeToNextSecond", 1f);
    // In percent mode dmg is a share of max HP, rounded up: 5 percent of 250 is 12.5, which
    // becomes 13. Any result is raised to at least 1.
    int rampage = dmg;
    if (isPercent) rampage = Mathf.CeilToInt(dmg * _selfProp.curMaxHp / 100f);
    if (rampage < 1) rampage = 1;
    AddHP(-rampage);
    bool crit = false;
    // The floating damage number is placed at the fighter's screen position, scaled and lifted 8
    // units.
    Vector3 worldToScreenPoint = Camera.main.WorldToScreenPoint(transform.position)* GameManager.S.ScreenScale + (Vector3.up) * 8f;
    ValmeVia.Framework.PropertySet.BloodStruct data = new ValmeVia.Framework.PropertySet.BloodStruct(crit, rampage, worldToScreenPoint);
    EventManager.S.dispatchEvent("crit", null, data);
    if (IsDead()) {
      // Dead fighters return at the top of this method, so only one dead transition happens here.
      SetState(ObjState.STATE_DEAD);
    }
  }
  private void ChangeToNextSecond() {
    _secondDown = false;
  }
  public virtual int AddHP(int dmg) {
    // In guide mode the human player gets a tenth of every change, truncated toward zero: -13
    // becomes -1.
    if (GameManager.S.needGuide && !isAi)
      dmg = (int)(dmg*0.1f);
    int temp = _selfProp.curHp + dmg;
    // The AI threshold check receives the new HP value before clamping, while _selfProp.curHp
    // still holds the old value.
    if (dmg < 0)
      AiDecreaceHpLogic(temp);
    _selfProp.curHp = temp;
    // HP is clamped into the range 0 to curMaxHp before the bar percentage is computed.
    if (_selfProp.curHp > _selfProp.curMaxHp)
      _selfProp.curHp = _selfProp.curMaxHp;
    _selfProp.curHp = _selfProp.curHp > 0 ? _selfProp.curHp : 0;
    float percent = _selfProp.curHp * 1f / _selfProp.curMaxHp;
    #region 三重奏部分--发送小的血条的事件
    bool isGhostChild = false;
    // Grouped fighters send "hpUpdate_sp" for their small health bars. Any PlayerGhosts child
    // counts, while a dwarf or bird child counts only if it is in one of its parent's three slots.
    if (this as PlayerGhosts) {
      PlayerGhosts ghost = this as PlayerGhosts;
      if (ghost._isChild) {
        int hashCode = GetHashCode();
        //如果是子类
        for (int i = ghost._threeChilds.Count - 1; i >= 0; i--) {
          if (ghost._threeChilds[i].GetHashCode() == hashCode) {
            break;
          }
        }
        isGhostChild = true;
      }
    } else if (this as PlayerDwarf) {
      PlayerDwarf dwarf = this as PlayerDwarf;
      if (dwarf._isChild) {
        int hashCode = GetHashCode();
        if (dwarf._parent._redDwarf != null && dwarf._parent._redDwarf.GetHashCode() == hashCode) {
          isGhostChild = true;
        } else if (dwarf._parent._purpleDwarf != null && dwarf._parent._purpleDwarf.GetHashCode() == hashCode) {
          isGhostChild = true;
        } else if (dwarf._parent._blueDwarf != null && dwarf._parent._blueDwarf.GetHashCode() == hashCode) {
          isGhostChild = true;
        }
      }
    }
    else if (this as PlayerBird) {
      PlayerBird bird = this as PlayerBird;
      if (bird._isChild) {
        int hashCode = GetHashCode();
        if (bird._parent._upBird != null && bird._parent._upBird.GetHashCode() == hashCode)
          isGhostChild = true;
        else if (bird._parent._midBird != null && bird._parent._midBird.GetHashCode() == hashCode)
          isGhostChild = true;
        else if (bird._parent._downBird != null && bird._parent._downBird.GetHashCode() == hashCode)
          isGhostChild = true;
      }
    }
    // The percentage travels as a string and the fighter as the payload.
    if (isGhostChild) {
      EventManager.S.dispatchEvent("hpUpdate_sp", percent.ToString(), this);
    } else {
      EventManager.S.dispatchEvent("hpUpdate", percent.ToString(), this);
    }
    return _selfProp.curHp;
    #endregion

  }
  /// <summary>
  /// With isInit the count is set and the state goes to NORMAL1. Otherwise only a count of 0
  /// changes the state, and any other count just stores the number.
  /// </summary>
  public void SetCombo(int cnt, bool isInit = false) {
    if (isInit) {
      ComboNum = cnt;
      _selfProp.comboS = ComboState.NORMAL1;
    } else {
      if (cnt == 0) {
        // A reset from any combo state drops straight to NORMAL1. In the normal band it steps down
        // one state, and in the broken band it steps down and wraps from below BROKEN1 back to
        // BROKEN3.
        if (_selfProp.comboS >= ComboState.COMBO_PRE1) {
          _selfProp.comboS = ComboState.NORMAL1;
        } else if (_selfProp.comboS >= ComboState.NORMAL1) {
          _selfProp.comboS--;
        } else if (_selfProp.comboS >= ComboState.BROKEN1) {
          _selfProp.comboS--;
          if (_selfProp.comboS < ComboState.BROKEN1) {
            _selfProp.comboS = ComboState.BROKEN3;
          }
        }
      }
    }
    ComboNum = cnt;
    // Only the human player's breaks are reported to GameManager's combo counter.
    if (ComboNum == 0 && !isAi)
      GameManager.S.AddComboNum(0);
  }
  public virtual void ResetCombo(bool isMiss = false, bool isInit = false) {
    SetCombo(0);
    // A reset also removes the gold flag from the fighter and both of its weapons.
    SetGoldProperty(false);
    // isMiss makes the player's combo display show "0"; the AI never sends this.
    if (isMiss && !isAi) {
      EventManager.S.dispatchEvent("combo", "0", this);
    }
  }
  public virtual bool AddCombo() {
    ComboNum++;
    // The player's combo counter is reported from the second consecutive hit onward.
    if (ComboNum >= 2 && !isAi)
      GameManager.S.AddComboNum(1);
    // Any state up to NORMAL3, broken states included, starts a combo at COMBO_PRE1. Higher states
    // advance one step, and stepping past GOLDILOCKS3 lands on COMBO_DOUBLEDOUBLE.
    if (_selfProp.comboS <= ComboState.NORMAL3) {       //普通型连击
      _selfProp.comboS = ComboState.COMBO_PRE1;
    } else if (_selfProp.comboS > ComboState.NORMAL3) {
      _selfProp.comboS++;
      if (_selfProp.comboS > ComboState.GOLDILOCKS3) {
        _selfProp.comboS = ComboState.COMBO_DOUBLEDOUBLE;
      }
    }
    return true;
  }
  public float GetMultipleDmg() {
    // Damage factor by combo band: broken states halve damage, states up to COMBO_PRE3 deal normal
    // damage, states up to GOLDILOCKS3 deal 1.5 times, and anything higher falls back to normal.
    if (_selfProp.comboS <= ComboState.BROKEN3) {       //减伤型连击
      return 0.5f;
    } else if (_selfProp.comboS <= ComboState.COMBO_PRE3) { //普通型连击
      return 1;
    } else if (_selfProp.comboS <= ComboState.GOLDILOCKS3) { //暴击型连击
      return 1.5f;
    }
    return 1;
  }

  /// <summary>
  /// combo后增加分值
  /// </summary>
  public void doubleScore() {
    // Doubles the running score, so a score of 30 becomes 60, and may end the round.
    _selfProp.curScore = _selfProp.curScore + _selfProp.curScore;
    EventManager.S.dispatchEvent("KEY_BALLOON_SCORE_UPDATE", isAi.ToString(), _selfProp.curScore);
    checkWin();
  }
  public void addScore(int score) {
    _selfProp.curScore = _selfProp.curScore + score;
    EventManager.S.dispatchEvent("KEY_BALLOON_SCORE_UPDATE", isAi.ToString(), _selfProp.curScore);
    moveBoat();
    checkWin();
  }
  private void moveBoat() {
    // Kills any running tween on the parent so rapid score changes restart from the current
    // position.
    transform.parent.DOKill();
    int sign = isAi ? 1 : -1;
    // Places the fighter's parent along the track by score. Example: score 40 and bornX 50 give
    // 0.6 * (50 - 14) + 14 = 35.6. At 100 or more the position stops at 14, and the AI is placed
    // on the positive side while the player is placed on the negative side.
    float score = (100 - _selfProp.curScore) * 0.01f;
    int offset = 14;
    float posx = score * (MapManager.S.mapInfo.bornX - offset) + offset;
    if (posx < offset)
      posx = offset;
    posx = posx * sign;
    EventManager.S.dispatchEvent("KEY_BALLOON_POS_CHANGE", isAi.ToString(), posx);
    transform.parent.DOLocalMoveX(posx, 0.2f).OnComplete(() => {
      transform.DOKill();
    });
  }
  private void checkWin() {
    // Reaching 100 stops the countdown and ends the game; the payload says whether the AI scored
    // it.
    if (_selfProp.curScore >= 100) {
      EventManager.S.dispatchEvent("countDown", "-1", null);
      EventManager.S.dispatchEvent("gameOver", isAi.ToString(), null);
    }
  }
  public override void SetState(ObjState state) {
    if (_animTor != null) {
      //出场时候就已经进行动画表现，所以由于state不会切换到STAND是一个重复动作
      if (objPreS != ObjState.STATE_COMINGOUT || state != ObjState.STATE_STAND) {
        _animTor.SetInteger("state", (int)state);
      }
    }
    if (!isAi && state == ObjState.STATE_ATTACK)
      EventManager.S.dispatchEvent("changeColor","false",null);
    // An AI hurt while waiting to attack cancels its pending attack and queues StateToAttack to
    // run after the hurt animation, so the attack resumes later.
    if(isAi && objS == ObjState.STATE_AI_STANDBY && state == ObjState.STATE_HURT) {
      CancelInvoke("StateToAttack");
      BaseHurtNext();
    }
    // An AI in standby plays the attack animation at once, unless it is currently hurt.
    if(isAi && state == ObjState.STATE_AI_STANDBY && objS != ObjState.STATE_HURT && _animTor != null) {
      _animTor.SetInteger("state", (int)ObjState.STATE_ATTACK);
    }
    // Sets objS and objPreS, which the checks above read before the change.
    base.SetState(state);
  }
  public virtual void BaseHurtNext() {
    HurtNextAction = null;
    // Replaces any earlier callback, so at most one resumed attack is queued.
    HurtNextAction += StateToAttack;
  }
  public virtual void ExeHurtNext() {
    if(HurtNextAction != null) {
      HurtNextAction();
      // Cleared after running so a later hurt-to-stand event does not attack again.
      HurtNextAction = null;
    }
  }
  protected virtual void OnTheStart() {

    // UI-tagged fighters receive no game input or damage.
    if (gameObject.CompareTag("UI")) return;
    if (isAi) {
      // The AI acts through the per-frame update, while the player reacts to GameManager's press
      // and release actions.
      GameManager.S._UpdateLogic += AILogic;
    } else {
      if (GameManager.S != null) {
        GameManager.S._ClickUpAction += StateToAttackOver;
        GameManager.S._ClickDownAction += StateToAttack;
      }
    }
    // Subscriptions here are mirrored in OnTheDestroy. Removing handlers that were never added has
    // no effect on a delegate, so that method can remove all of them without checking isAi.
    GameManager.S._RampageLogic += DecreaceHP;
    GameManager.S._UpdateLogic += UpdateData;
  }

  protected virtual void OnTheDestroy() {
    if (GameManager.S != null) {
      GameManager.S._UpdateLogic -= AILogic;
      GameManager.S._ClickUpAction -= StateToAttackOver;
      GameManager.S._ClickDownAction -= StateToAttack;
      GameManager.S._UpdateLogic -= UpdateData;
      GameManager.S._RampageLogic -= DecreaceHP;
    }
    DestroyAllColliderWeapons();
    if(_faceM != null)
      ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
  }
  public virtual void lvChangeUpdate() {
    // Stats come from the level table plus base values, and a level change refills HP to the new
    // maximum.
    ValmeVia.Framework.PropertySet.PlayerLvAdd cur = DataManager.S.GetMatchAddProperty(_prop.id, _selfProp.curLv);
    _selfProp.curDmg = cur.atkAdd + _prop.dmg;
    _selfProp.curMaxHp = cur.hpAdd + _prop.maxHp;
    _selfProp.curHp = _selfProp.curMaxHp;
  }
  public virtual void InitProperty(ValmeVia.Framework.PropertySet.PlayerProperty prop, ValmeVia.Framework.PropertySet.ActionProperty stallProperty = null) {
    _prop = prop;
    _actionProp = stallProperty;
    // An existing _selfProp is reused, so values not set below survive re-initialisation.
    if(_selfProp == null) {
      _selfProp = new ValmeVia.Framework.PropertySet.SelfProperty();
    }
    _selfProp.curHp = prop.maxHp;
    _selfProp.curLv = prop.minLv;
    _selfProp.cdTime = 0;
    // atkSwitch true lets the fighter attack immediately.
    _selfProp.atkSwitch = true;

  }
  protected virtual void AILogic() {
    // A dead AI stops its pending invokes and unsubscribes itself from the update.
    if (objS == ObjState.STATE_DEAD) {
      CancelInvoke();
      GameManager.S._UpdateLogic -= AILogic;
    }
    //等级计时器
    if (_selfProp.atkSwitch && objS == ObjState.STATE_STAND) {
      SetState(ObjState.STATE_AI_STANDBY);
      // When the AI is idle and allowed to attack, it waits a random delay that shrinks with level
      // before charging: level 2 waits 0 to 2 seconds.
      float temp = UnityEngine.Random.Range(0f, 4f) / _selfProp.curLv;
      Invoke("StateToAttack", temp);
    }

  }
  protected virtual void UpdateData() {
  }
  protected virtual void StateToAttack() {
    if (!isAi) {
      // The colour event tells the player whether a throw is possible; the "true" value is sent
      // while the weapon is still recharging.
      if (!_selfProp.atkSwitch)
        EventManager.S.dispatchEvent("changeColor", "true", null);
      else
      EventManager.S.dispatchEvent("changeColor","false",null);
    }
    // Charging is refused during cooldown, while coming out, while already charging or attacking,
    // and after death or victory.
    if (!_selfProp.atkSwitch || objS == ObjState.STATE_COMINGOUT || objS == ObjState.STATE_ATTACK || objS == ObjState.STATE_ATTACK_STANDBY || objS == ObjState.STATE_DEAD || objS == ObjState.STATE_WIN) {
      Debugger.Debuger._w("ATtack逻辑不走:" + objS);
      return;
    }
    SetState(ObjState.STATE_ATTACK_STANDBY);
  }
  protected virtual void StateToAttackOver(Vector3 start, Vector3 end) {
    try {
      // A release during cooldown just returns the fighter to stand.
      if (!_selfProp.atkSwitch) {
        SetState(ObjState.STATE_STAND);
        return;
      }
      // Only a release that follows a charge throws.
      if (objS != ObjState.STATE_ATTACK && objS != ObjState.STATE_ATTACK_STANDBY) return;

      if (!isAi) {
        EventManager.S.dispatchEvent("changeColor","false",null);
      }
      WeapontoAttackOver(start, end);
      //播放角色攻击音效
      AudioManager.S.PlayAudio("audio_Role_attack");
      SetState(ObjState.STATE_ATTACK_OVER);
    } catch (Exception e) {
      Debugger.Debuger._e(e.ToString());
    }
  }
  public virtual void WeapontoAttackOver(Vector3 start, Vector3 end) {
    // The swipe is extended by GameManager's scale percent: start (0,0), end (10,0) and 0.5 give
    // an end of (15,0).
    end = end + (end - start) * GameManager.S.GetScalePercent();
    // Attacking stays disabled until the replacement weapon finishes rising.
    _selfProp.atkSwitch = false;
    _selfProp.cdTime = 0;
    if (_weapon != null) {
      // The end point takes the screen depth of the AI and the start point takes the depth of the
      // weapon, so the screen points can be projected at the right distance.
      end.z = Camera.main.WorldToScreenPoint(GameManager.S._playerAI.transform.position).z;
      start.z = Camera.main.WorldToScreenPoint(_weapon.transform.position).z;
      // The weapon leaves the fighter's hierarchy and keeps only its z rotation before flying.
      _weapon.transform.SetParent(null);
      _weapon.transform.localRotation = Quaternion.Euler(0, 0, _weapon.transform.localRotation.eulerAngles.z);
      _weapon.StartMove(start, end);
      CameraShake.S.setTarget(_weapon.transform, 15f);
      EventManager.S.dispatchEvent("KEY_WEAPON_THROW", null);
    }
    CreateWeapons(true);
    // The replacement starts 6 units below the fighter and rises to its rest height over atkCD
    // seconds; when it arrives it becomes the current weapon and attacking is allowed again.
    _weaponNext.transform.localPosition = Vector3.up * -6f;
    _weaponNext.transform.DOLocalMoveY(_weaponNext.bornOffsetY, _prop.atkCD).OnComplete(() => {
      CameraShake.S.setTarget(_weaponNext.transform, 15f);
      _weapon = _weaponNext;
      if (CreatAction != null)
        CreatAction(_weaponNext);
        if (this as PlayerBird) {
          PlayerBird temp = this as PlayerBird;
          if (temp._isChild) {
            // A bird child also re-enables its parent, so the group can throw again.
            temp._parent._selfProp.atkSwitch = true;
          }
        }
      _selfProp.atkSwitch = true;

      if (_weapon != null) {
        _weapon.ChangeWhiteShader();
      }
      EventManager.S.dispatchEvent("changeColor","false",null);
      EventManager.S.dispatchEvent("KEY_WEAPON_READY", null);
      // If the button is still held when the weapon is ready, charging starts again without a new
      // press.
      if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0)) {
        SetState(ObjState.STATE_ATTACK_STANDBY);
      }
    }); 
  }
  public virtual void AnimEvent(int i = 0) {
    // Called from animation events with an ObjState value. A dead fighter accepts only HIDEDOWN,
    // and a finished walk counts as stand.
    ObjState s = (ObjState)i;
    if (objS == ObjState.STATE_DEAD && s != ObjState.STATE_HIDEDOWN)
      return;
    if (s == ObjState.STATE_WALK) {
      s = ObjState.STATE_STAND;
    }
    if (i == (int)ObjState.STATE_ATTACK_OVER && isAi) {
      SetState(ObjState.STATE_ATTACK_OVER);
    } else {
      // A player's repeated ATTACK_OVER event is ignored, since StateToAttackOver already set that
      // state.
      if (!isAi && objS == ObjState.STATE_ATTACK_OVER && i == (int)ObjState.STATE_ATTACK_OVER) {
        return;
      }
      // Recorded before the state change, because a return from hurt to stand must run the queued
      // hurt callback.
      bool temp = objS == ObjState.STATE_HURT && s == ObjState.STATE_STAND;
      SetState(s);
      if (temp) {
        Debugger.Debuger._e("角色是否死亡:" + _selfProp.curHp);
        ExeHurtNext();
      }
    }
  }
  protected override void InitComing() {
    if (gameObject.CompareTag("UI")) {
      ComingtoStand();
    } else {
      // Game fighters start at 1 percent scale and switch to stand after half a second; ExitComing
      // then scales them up.
      transform.localScale = Vector3.one * 0.01f;
      Invoke("ComingtoStand", 0.5f);
    }
  }
  private void ComingtoStand() {
    SetState(ObjState.STATE_STAND);
  }
  protected override void ExitComing() {
    // _isState guards the scale-up so it runs once per entry.
    if(!_isState)
      return;
    _isState = false;
    transform.DOScale(Vector3.one, 0.9f).OnComplete(() => {
      EventManager.S.dispatchEvent("role_Enter", false.ToString(), this);
    });
  }
  public virtual void CreateWeapons(bool isNext = false) {
    WeaponKnife3D temp = GameManager.S.CreatePlayerWeapon(this);
    // Each weapon registers its own removal so death or destruction can clear every weapon
    // created.
    WeaponsAllControl += temp.DestroySelf;
    //当前关卡元素是磁石
    if(MapManager.S.EleID == ElementType.Lodestone) {
      // The Lodestone element tilts each new weapon by a random whole angle from -45 up to 44
      // degrees.
      temp.transform.localRotation = Quaternion.Euler(new Vector3(0,0, UnityEngine.Random.Range(-45,45)));
    }
    if (isNext) {
      _weaponNext = temp;
      _weaponNext.SetBelongPlayer(this);
    } else {
      _weapon = temp;
      _weapon.SetBelongPlayer(this);
    }
    // New weapons take the fighter's current gold flag.
    temp._isGold = GetGoldProperty();
  }


  protected override void ExitAttack() {
    try {
      // Runs when leaving the attack state; only a real charge leads to a throw, and an AI with no
      // player to target does nothing.
      if (objPreS != ObjState.STATE_ATTACK && objPreS != ObjState.STATE_ATTACK_STANDBY) return;
      //针对ai需要增加target设置
      if (isAi && GameManager.S._player == null) {
        return;
      }
      AudioManager.S.PlayAudio("audio_Role_attack");
      _selfProp.atkSwitch = false;
      _selfProp.cdTime = 0;
      if (_weapon != null) {
        // AI outcome rolls. If the hit chance beats the injury chance, the hit is rolled first and
        // injury only after a hit: hit 60, inj 30 gives 60 percent hits and 18 percent injuries.
        // Otherwise injury is rolled first and always counts as a hit. mustHit and mustInjury
        // force a result once and are then cleared.
        int hit = _selfProp.hitExtra + _actionProp.hitBase;
        int inj = _selfProp.injuryExtra + _actionProp.injuryBase;
        bool _hitFirst = hit > inj;
        bool _hit = _selfProp.mustHit;
        bool _inj = _selfProp.mustInjury;
        _selfProp.mustHit = false;
        _selfProp.mustInjury = false;
        if (_hitFirst) {
          if (!_hit) _hit = (UnityEngine.Random.Range(0, 100) < hit);
          if (_hit) {
            _inj = (UnityEngine.Random.Range(0, 100) < inj);
          }
        } else {
          if (!_inj) _inj = (UnityEngine.Random.Range(0, 100) < inj);
          if (!_inj) _hit = _hit || (UnityEngine.Random.Range(0, 100) < hit);
          else _hit = true;
        }
        Vector3 end;
        Vector3 start = _weapon.transform.position;
        // The target is the opponent's colliders; DianJu mode aims at the object named "dianjufly"
        // instead and sets the miss offset to zero.
        Transform[] colliders = (isAi ? GameManager.S._player : GameManager.S._playerAI).GetSelfColliders();
        // Random.Range with integers excludes the upper bound, so rand is 1 to 5 and a miss lands
        // 2 to 6 units to the side of the outermost collider.
        int rand = UnityEngine.Random.Range(1, 6);
        if (GameManager.S.gamemode == ValmeVia.Framework.EnumSet.GameMode.DianJu) {
          colliders = new Transform[1] {GameObject.Find("dianjufly").transform};
          rand = 0;
        }
        if (colliders.Length < 1 || colliders[0] == null) {
          // Without usable colliders the throw aims at the opponent's root position.
          end = (isAi ? GameManager.S._playerRoot : GameManager.S._aiRoot).position;
        } else {
          if (!_hit) {
            if(UnityEngine.Random.Range(0,2) > 0)
              end = colliders[0].position + new Vector3((rand + 1), 1f, 0f);
            else
              end = colliders[colliders.Length - 1].position + new Vector3(-(rand + 1), 0f, 0f);
          } else {
            end = colliders[UnityEngine.Random.Range(0, colliders.Length)].position;
          }
        }
        _weapon.transform.SetParent(null);
        _weapon.transform.localRotation = Quaternion.Euler(0, 0, _weapon.transform.localRotation.eulerAngles.z);
        // Arc height is 15, 20 for PlayerBoom and 1 in DianJu, with up to one unit of random
        // change, and it is turned into an initial velocity under scene gravity.
        float high = 15f;
        if (this as PlayerBoom)
          high = 20f;
        if (GameManager.S.gamemode == ValmeVia.Framework.EnumSet.GameMode.DianJu)
          high = 1f;
        ValmeVia.Framework.PropertySet.PowerTime vec = PhysicalTools.FindInitialVelocity(start, end, high + UnityEngine.Random.Range(-1f,1f), Physics.gravity, 0.11f);
        _weapon.StartMove(vec, _inj);
        CreateWeapons(true);
        _weaponNext.transform.localPosition = Vector3.up * -6f;
        // The replacement sequence matches WeapontoAttackOver, except that it adds no camera shake
        // and sends no ready events.
        _weaponNext.transform.DOLocalMoveY(_weaponNext.bornOffsetY, _prop.atkCD).OnComplete(() => {
          _weapon = _weaponNext;
          if (CreatAction != null)
            CreatAction(_weaponNext);
            if(this as PlayerBird) {
              PlayerBird temp = this as PlayerBird;
              if (temp._isChild) {
                temp._parent._selfProp.atkSwitch = true;
              }
            }
          _selfProp.atkSwitch = true;
          if (_weapon != null) {
            _weapon.ChangeWhiteShader();
          }
        });
      }
    } catch (Exception e) {
      Debugger.Debuger._e(e.ToString());
    }
  }
  protected override void InitDead() {
    base.InitDead();
    if (_dieEffPart != null) {
      // Turning the pooled effect off and on again restarts it on every death.
      _dieEffPart.SetActive(false);
      _dieEffPart.SetActive(true);
    }
    if (this as PlayerShorts || this as PlayerDog || this as PlayerMoles || this as PlayerTumbler) {
      if (_dieEffPart1 != null) {
        _dieEffPart1.SetActive(false);
        _dieEffPart1.SetActive(true);
      }
    }
    if (isAi)
        CancelInvoke("StateToAttack");
  }
  public override void ExitDead() {
    base.ExitDead();
    if (WeaponsAllControl != null) {
      // Leaving the dead state removes every weapon this fighter created and every weapon that
      // struck it.
      WeaponsAllControl();
    }
    if (WeaponHurtControl != null) {
      WeaponHurtControl();
    }
  }
  #region 角色动作音效相关
  public virtual void PlayGroundAudio() {
    AudioManager.S.PlayAudio("audio_weapon_ground_" + _prop.id);
  }
  public virtual void PlayAttackAudio() {
    AudioManager.S.PlayAudio("audio_weapon_attack_" + _prop.id);
  }
  #endregion
  public virtual void BeAttacked(ValmeVia.Framework.EnumSet.HurtPart part, WeaponKnife3D murder, Vector3 hitpoint, ValmeVia.Framework.EnumSet.HurtPart boomPart = ValmeVia.Framework.EnumSet.HurtPart.HURT_NULL) {
    // Damage multiplier by hit area: an inside blast counts 2 and an outside blast counts 1;
    // otherwise head, body or leg use the fighter's crit values. A result of 0 ignores the hit
    // completely.
    int critNum = boomPart == ValmeVia.Framework.EnumSet.HurtPart.HURT_BOOM_IN ? 2 : boomPart == ValmeVia.Framework.EnumSet.HurtPart.HURT_BOOM_OUT ? 1 : (part == ValmeVia.Framework.EnumSet.HurtPart.HURT_HEAD ? _prop.headCrit : (part == ValmeVia.Framework.EnumSet.HurtPart.HURT_BODY ? _prop.bodyCrit : (part == ValmeVia.Framework.EnumSet.HurtPart.HURT_LEG ? _prop.legCrit : 0)));
    if (critNum == 0)
      return;
    if(this as PlayerDwarf) {
      PlayerDwarf temp = this as PlayerDwarf;
      // For a dwarf, the striking weapon is registered on the parent, and only while the parent's
      // list is empty.
      if(temp._parent != null && temp._parent.WeaponHurtControl == null) {
        temp._parent.WeaponHurtControl += murder.DestroySelf;
      }
    } else {
      WeaponHurtControl += murder.DestroySelf;
    }
    BasePlayer attacker = murder._player;
    // Damage is attacker damage times the multiplier times the attacker's combo factor, truncated:
    // 20 * 2 * 1.5 gives 60.
    float cur = attacker._selfProp.curDmg * critNum * attacker.GetMultipleDmg();
    Debugger.Debuger._i(string.Format("伤害总值{0}  武器伤害:{1}  参数:{2}  倍数:{3}", cur, attacker._selfProp.curDmg, critNum, attacker.GetMultipleDmg()));
    AddHP(-(int)cur);
    bool crit = false;
    // The floating number is marked as critical only when the AI takes a multiplied or blast hit.
    if (critNum > 1 || boomPart >= ValmeVia.Framework.EnumSet.HurtPart.HURT_BOOM_IN) {
      if (isAi)
        crit = true;
    }

    Vector3 worldToScreenPoint = Camera.main.WorldToScreenPoint(hitpoint) * GameManager.S.ScreenScale;

    ValmeVia.Framework.PropertySet.BloodStruct data = new ValmeVia.Framework.PropertySet.BloodStruct(crit, (int)cur, worldToScreenPoint);
    EventManager.S.dispatchEvent("crit", null, data);
    if (GameManager.S.gamemode == ValmeVia.Framework.EnumSet.GameMode.Balloon) {
      // In Balloon mode a hit doubles the opponent's score, which may end the game.
      GameManager.S.GetOtherPlayer(this).doubleScore();
    }
    if (boomPart == ValmeVia.Framework.EnumSet.HurtPart.HURT_BOOM_IN || boomPart == ValmeVia.Framework.EnumSet.HurtPart.HURT_BOOM_OUT || part == ValmeVia.Framework.EnumSet.HurtPart.HURT_HEAD) {
      if (this as PlayerUnicorn)
        AudioManager.S.PlayAudio("audio_crit_girl");
      else
        AudioManager.S.PlayAudio("audio_crit_boy");
    } else {
      if (this as PlayerUnicorn)
        AudioManager.S.PlayAudio("audio_hurt_girl");
      else
        AudioManager.S.PlayAudio("audio_hurt_boy");
    }

    if (IsDead()) {
      SetState(ObjState.STATE_DEAD);
    } else {
      // Leg or higher hit parts on the AI shake the camera.
      if (isAi && part >= ValmeVia.Framework.EnumSet.HurtPart.HURT_LEG) {
        GameManager.S._camera._shake = 0.1f;
      }
      // A fighter that is charging or throwing takes the damage but keeps its state.
      if (CantChangeToHurt()) return;

      SetHurt();
    }
  }
  public void DianJuFireComing(string side, object obj) {
    // The event names the side as "right" for the AI or "left" for the player; only the matching
    // fighter changes its fire flag.
    if (side == "right" && isAi || side == "left" && !isAi) {
      isDianJuFire = true;
    }
  }
  public void DianJuFireLeft(string side, object obj) {
    if (side == "right" && isAi || side == "left" && !isAi) {
      isDianJuFire = false;
    }
  }
  private bool isDianJuFire;    //火焰掉血
  private bool isDianJuBody;    //本体掉血
  /// <summary>
  /// Set and cleared from outside to mark contact with the DianJu body; together with the fire flag
  /// it drives the once-per-second damage.
  /// </summary>
  public void DianJuComing() {
    isDianJuBody = true;
  }
  public void DianJuLeft() {
    isDianJuBody = false;
  }
  /// <summary>
  /// 清耗电容掉血逻辑
  /// </summary>
  private void checkDianJuHurt() {
    if (isDianJuFire || isDianJuBody) {
      BeAttackedByDianJuTime();
    }
  }
  private void BeAttackedByDianJuTime() {
    // Each tick removes a percentage of max HP plus a fixed amount, truncated: max 200, 5 percent
    // and base 3 give 13.
    AddHP(-(int)(_selfProp.curMaxHp * ConfigManager.dianJuPercentDmg*0.01f  + ConfigManager.dianJuBaseDmg));
    if (IsDead()) {
      SetState(ObjState.STATE_DEAD);
    } else {
      if (CantChangeToHurt()) return;
      // Unlike BeAttacked, this path calls SetHurtPrepare before entering the hurt state.
      SetHurtPrepare();
      SetHurt();
    }
  }
  public virtual bool IsDead() {
    return _selfProp.curHp <= 0;
  }
  protected virtual void SetHurtPrepare() {
  }
  protected virtual void SetHurt() {
    SetState(ObjState.STATE_HURT);
  }
  protected virtual bool CantChangeToHurt() {
    // Fighters that are charging or throwing are not moved into the hurt state.
    return objS == ObjState.STATE_ATTACK || objS == ObjState.STATE_ATTACK_STANDBY;
  }

  /// <summary>
  /// 清除自身
  /// </summary>
  public virtual void DestroyPlayer(bool isResetCombo = true) {
    // Weapons are removed before the object is destroyed; with isResetCombo the combo and gold
    // state are also reset, and the player's display is told the combo is 0.
    DestroyAllColliderWeapons();
    if (_fireEff != null) {
      _fireEff.SetRecircle();
    }
    if (isResetCombo) {
      ResetCombo(true);
    }
    if (gameObject != null) {
      Destroy(gameObject);
    }
  }
  protected virtual void DestroyAllColliderWeapons() {
    if (WeaponHurtControl != null) {
      // Both delegate lists are invoked but not cleared, then the held and queued weapons are
      // removed and their references cleared.
      WeaponHurtControl();
    }
    if (WeaponsAllControl != null) {
      WeaponsAllControl();
    }
    if (_weapon != null) {
      _weapon.DestroySelf();
      _weapon = null;
    }
    if (_weaponNext != null) {
      _weaponNext.DestroySelf();
      _weaponNext = null;
    }
  }
  /// <summary>
  /// Lets a weapon take its own removal call out of both lists.
  /// </summary>
  public virtual void RemoveWeaponControl(Action action) {
    WeaponHurtControl -= action;
    WeaponsAllControl -= action;
  }
}
