/*
 * A dwarf character built from one leader object and three child dwarfs, told apart by the
 * property ids in REDONE, PURPLEONE and BLUEONE. The leader spawns the children in OnTheStart and
 * parents them under itself and its left and right anchors. The leader takes input or AI ticks and
 * passes group states such as stand, attack standby and win to its living children through
 * SetState. The children take damage, swap face materials per state, and send hurt, audio, level
 * and miss bookkeeping back to the leader. A child whose HP reaches zero after a hurt goes dead,
 * shakes, hides and is destroyed 0.8 seconds later; if it was the last living child, the leader is
 * destroyed too and an aiDead event is sent.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework;
using EnumSet = ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.Res;
using ValmeVia.Framework.PropertySet;
using System;

/// <summary>
/// One component serves as both leader and child, and _isChild picks which branch of each override
/// runs. The leader reaches its children through the red, purple and blue fields, and children
/// reach the leader through _parent.
/// </summary>
public class PlayerDwarf : BasePlayer {
    /// <summary>
    /// Property ids of the three children. Both spawn methods match each spawned child's _prop.id
    /// against these to decide which slot field and which anchor it gets.
    /// </summary>
    private const int REDONE = 2002;
    private const int PURPLEONE = 2003;
    private const int BLUEONE = 2004;
    [HeaderAttribute("Widget")]
    public GameObject _speakerEff;

    /// <summary>
    /// Head anchor of a child; at start the red child is moved onto the purple or blue child's head
    /// point.
    /// </summary>
    [SerializeField]
    private Transform _headPoint;
    /// <summary>
    /// Parent transform for the purple child, and the rotation source copied onto every spawned
    /// child.
    /// </summary>
    [SerializeField]
    private Transform _left;
    /// <summary>
    /// Parent transform for the blue child.
    /// </summary>
    [SerializeField]
    private Transform _right;
    /// <summary>
    /// Leader of a child, set when the child is spawned; children forward hurt, audio, level and
    /// miss calls through it.
    /// </summary>
    [HideInInspector]
    public PlayerDwarf _parent;

    /// <summary>
    /// Set true on each spawned child; the leader keeps false and takes the non-child branch of
    /// every override.
    /// </summary>
    [HideInInspector]
    public bool _isChild = false;
    /// <summary>
    /// Filled on the leader by the spawn methods. Under Unity's object equality a destroyed child
    /// compares equal to null, so the null checks below also treat destroyed children as absent.
    /// </summary>
    [HideInInspector]
    public PlayerDwarf _redDwarf;
    [HideInInspector]
    public PlayerDwarf _purpleDwarf;
    [HideInInspector]
    public PlayerDwarf _blueDwarf;

    /// <summary>
    /// Read on the red child only: true means it sits on the blue child and false on the purple
    /// one, and DelayDead drops it to that child's spot when that child dies.
    /// </summary>
    private bool isBlue = false;
    /// <summary>
    /// Hash codes of the living siblings, each followed by an underscore; built in ScaleBoom and
    /// trimmed in DelayDead.
    /// </summary>
    private string _key;

    /// <summary>
    /// Cache keys for the red child's faces. OnTheStart prefixes them with the property id, so on a
    /// red child of id 2002 KEY_WIN becomes 2002_material_face_win_01.
    /// </summary>
    private string KEY_WIN = "win_01";
    private string KEY_ATTACK = "attack_01";
    private string KEY_HURT = "hurt_01";
    private string KEY_WAIT = "normal_01";

    /// <summary>
    /// Purple child's face keys, prefixed the same way but only on the purple child.
    /// </summary>
    private string KEY_WIN1 = "win_02";
    private string KEY_ATTACK1 = "attack_02";
    private string KEY_HURT1 = "hurt_02";
    private string KEY_WAIT1 = "normal_02";

    /// <summary>
    /// Blue child's face keys, prefixed only on the blue child.
    /// </summary>
    private string KEY_WIN2 = "win_03";
    private string KEY_ATTACK2 = "attack_03";
    private string KEY_HURT2 = "hurt_03";
    private string KEY_WAIT2 = "normal_03";

    /// <summary>
    /// Resource paths passed to GetNewResources alongside the matching key; set 01 goes with red,
    /// 02 with purple and 03 with blue.
    /// </summary>
    private string _winFace = "Materials/Players/Dwarf/xiaoairen01_win";
    private string _hurtFace = "Materials/Players/Dwarf/xiaoairen01_gethit";
    private string _attackFace = "Materials/Players/Dwarf/xiaoairen01_attack";
    private string _waitFace = "Materials/Players/Dwarf/xiaoairen01_wait";

    private string _winFace1 = "Materials/Players/Dwarf/xiaoairen02_win";
    private string _hurtFace1 = "Materials/Players/Dwarf/xiaoairen02_gethit";
    private string _attackFace1 = "Materials/Players/Dwarf/xiaoairen02_attack";
    private string _waitFace1 = "Materials/Players/Dwarf/xiaoairen02_wait";

    private string _winFace2 = "Materials/Players/Dwarf/xiaoairen03_win";
    private string _hurtFace2 = "Materials/Players/Dwarf/xiaoairen03_gethit";
    private string _attackFace2 = "Materials/Players/Dwarf/xiaoairen03_attack";
    private string _waitFace2 = "Materials/Players/Dwarf/xiaoairen03_wait";

    protected override void OnTheStart() {
        if (_prop != null) {
            string prefAdd = _prop.id + "_material_face_";
            // Each child prefixes only the key set for its own slot, and the other two sets stay
            // bare. These checks read _parent and the leader's slot fields, so both must be set
            // before this runs on a child.
            if (_isChild) {
                if (this == _parent._redDwarf) {
                    KEY_WIN = prefAdd + KEY_WIN;
                    KEY_ATTACK = prefAdd + KEY_ATTACK;
                    KEY_HURT = prefAdd + KEY_HURT;
                    KEY_WAIT = prefAdd + KEY_WAIT;
                } else if (this == _parent._purpleDwarf) {
                    KEY_WIN1 = prefAdd + KEY_WIN1;
                    KEY_ATTACK1 = prefAdd + KEY_ATTACK1;
                    KEY_HURT1 = prefAdd + KEY_HURT1;
                    KEY_WAIT1 = prefAdd + KEY_WAIT1;
                } else if (this == _parent._blueDwarf) {
                    KEY_WIN2 = prefAdd + KEY_WIN2;
                    KEY_ATTACK2 = prefAdd + KEY_ATTACK2;
                    KEY_HURT2 = prefAdd + KEY_HURT2;
                    KEY_WAIT2 = prefAdd + KEY_WAIT2;
                }
            }
            // Input and AI scheduling are hooked on the leader only; children follow the leader's
            // states instead.
            if (!_isChild) {
                if (isAi) {
                    GameManager.S._UpdateLogic += AILogic;
                } else {
                    if (GameManager.S != null) {
                        GameManager.S._ClickUpAction += StateToAttackOver;
                        GameManager.S._ClickDownAction += StateToAttack;
                    }
                }
            }
            // Every member ticks UpdateData and is hooked to rampage damage, though DecreaceHP
            // drops that damage on the leader.
            GameManager.S._UpdateLogic += UpdateData;
            GameManager.S._RampageLogic += DecreaceHP;
        }
        // Only the leader builds the three children. The red, purple and blue fields are set by
        // CreateChildPlayer or CreateChildPlayerUI, and the lines below rely on all three being
        // non-null afterwards.
        if (!_isChild) {
            // A UI-tagged leader spawns the fixed three ids at level 1 and moves the whole tree to
            // the UI layer; in play, the ids come from the property's groupID.
            if (gameObject.CompareTag("UI")) {
                List<int> ids = new List<int>();
                ids.Add(REDONE); ids.Add(PURPLEONE); ids.Add(BLUEONE);
                CreateChildPlayerUI(ids, this);
                GameTools.S.ChangeLayerWithChildren(gameObject, "UI");
            } else {
                CreateChildPlayer(_prop.groupID, this);
            }
            // Integer Range(0, 2) returns 0 or 1, so red picks blue or purple with even odds and
            // is placed at that child's head point.
            _redDwarf.isBlue = UnityEngine.Random.Range(0, 2) > 0;
            _redDwarf.transform.position = _redDwarf.isBlue ? _blueDwarf._headPoint.position : _purpleDwarf._headPoint.position;

            _redDwarf.SetState(EnumSet.ObjState.STATE_STAND);
            _purpleDwarf.SetState(EnumSet.ObjState.STATE_STAND);
            _blueDwarf.SetState(EnumSet.ObjState.STATE_STAND);
        }
    }

    /// <summary>
    /// Runs on each logic tick for an AI leader. When attacks are on and the member is idle, it
    /// enters AI standby and schedules its own attack.
    /// </summary>
    protected override void AILogic() {
        // A dead member drops every pending Invoke, including a scheduled StateToAttack.
        if (objS == EnumSet.ObjState.STATE_DEAD) {
            CancelInvoke();
            if (_isChild) {
                GameManager.S._UpdateLogic -= AILogic;
            }
        }
        if (_selfProp.atkSwitch) {
            // The leader ignores the coming-out state, so it is still NULL until its first group state.
            if (objS == EnumSet.ObjState.STATE_STAND || objS == EnumSet.ObjState.NULL) {
                // AI standby is one of the leader's group states, so on the leader this also
                // reaches the living children.
                SetState(EnumSet.ObjState.STATE_AI_STANDBY);
                // The delay is a random 0 to 4 seconds divided by the level; at curLv 2, a roll of
                // 3.0 gives 1.5 seconds.
                float time = UnityEngine.Random.Range(0f, 4f) / _selfProp.curLv;
                Invoke("StateToAttack", time);
            }
        }
    }

    /// <summary>
    /// Only children lose HP here, so rampage damage that reaches the leader is dropped.
    /// </summary>
    public override void DecreaceHP(int dmg, bool isPercent) {
        if (_isChild) {
            base.DecreaceHP(dmg, isPercent);
        }
    }

    /// <summary>
    /// A child runs the hurt follow-up on the leader, so the base version executes with the
    /// leader's data.
    /// </summary>
    public override void BaseHurtNext() {
        if (_isChild) {
            _parent.BaseHurtNext();
        } else {
            base.BaseHurtNext();
        }
    }
    /// <summary>
    /// Same routing as BaseHurtNext.
    /// </summary>
    public override void ExeHurtNext() {
        if (_isChild) {
            _parent.ExeHurtNext();
        } else {
            base.ExeHurtNext();
        }
    }

    /// <summary>
    /// Registers the material currently on the face renderer under a per-member key, so the first
    /// state change can release it by _curFaceKey. A red child of id 2002 uses
    /// 2002_material_face_normal_01. The leader's key gets no suffix and is registered with a null
    /// material.
    /// </summary>
    public override void StartAddMaterial() {
        Material oldM = null;
        _curFaceKey = _prop.id + "_material_face_normal";
        if (_isChild) {
            if (this == _parent._redDwarf) {
                _curFaceKey += "_01";
                if (_faceM != null) {
                    oldM = _faceM.sharedMaterial;
                }
            } else if (this == _parent._purpleDwarf) {
                _curFaceKey += "_02"; if (_faceM != null) {
                    oldM = _faceM.sharedMaterial;
                }
            } else if (this == _parent._blueDwarf) {
                _curFaceKey += "_03";
                if (_faceM != null) {
                    // The blue child takes slot 0 of sharedMaterials instead of sharedMaterial.
                    oldM = _faceM.sharedMaterials[0];
                }
            }
        }
        ResourceManager.S.AddNewReources<Material>(_curFaceKey, oldM);
    }

    /// <summary>
    /// Only the leader plays the entry: it shrinks to 1% of its size, then invokes ComingtoStand
    /// half a second later; ExitComing grows it back.
    /// </summary>
    protected override void InitComing() {
        if (!_isChild) {
            transform.localScale = Vector3.one * 0.01f;
            Invoke("ComingtoStand", 0.5f);
        }
    }

    /// <summary>
    /// A child swaps to its wait face. Red uses the default set, and purple and blue override it.
    /// </summary>
    protected override void InitStand() {
        if (_isChild) {
            string newKey = KEY_WAIT;
            string newImgM = _waitFace;
            if (this == _parent._purpleDwarf) {
                newKey = KEY_WAIT1;
                newImgM = _waitFace1;
            } else if (this == _parent._blueDwarf) {
                newKey = KEY_WAIT2;
                newImgM = _waitFace2;
            }
            // The new material is fetched first, and the old one is released under _curFaceKey
            // only when that fetch returns a material, so a failed load leaves the current face in
            // place.
            Material nM = (Material)ResourceManager.S.GetNewResources(newKey, newImgM);
            if (nM != null) {
                ResourceManager.S.DeleteResources<UnityEngine.Material>(_curFaceKey, _faceM.sharedMaterial, false);
                _faceM.sharedMaterial = nM;
                _curFaceKey = newKey;
            }
        }
        base.InitStand();
    }

    /// <summary>
    /// Same swap with the attack face; this version also skips the swap when no face renderer is
    /// set.
    /// </summary>
    protected override void InitAttackStandBy() {
        if (_isChild) {
            string newKey = KEY_ATTACK;
            string newImgM = _attackFace;
            if (this == _parent._purpleDwarf) {
                newKey = KEY_ATTACK1;
                newImgM = _attackFace1;
            } else if (this == _parent._blueDwarf) {
                newKey = KEY_ATTACK2;
                newImgM = _attackFace2;
            }
            Material nM = (Material)ResourceManager.S.GetNewResources(newKey, newImgM);
            if (nM != null && _faceM != null) {
                ResourceManager.S.DeleteResources<UnityEngine.Material>(_curFaceKey, _faceM.sharedMaterial, false);
                _faceM.sharedMaterial = nM;
                _curFaceKey = newKey;
            }
        }
        base.InitAttackStandBy();
        // The leader pushes the attack-standby face setup to every living child not already in
        // attack standby, which has run it on entering.
        if (!_isChild) {
            if (_redDwarf != null && _redDwarf.objS != EnumSet.ObjState.STATE_DEAD && _redDwarf.objS != EnumSet.ObjState.STATE_ATTACK_STANDBY) {
                _redDwarf.InitAttackStandBy();
            }
            if (_purpleDwarf != null && _purpleDwarf.objS != EnumSet.ObjState.STATE_DEAD && _purpleDwarf.objS != EnumSet.ObjState.STATE_ATTACK_STANDBY) {
                _purpleDwarf.InitAttackStandBy();
            }
            if (_blueDwarf != null && _blueDwarf.objS != EnumSet.ObjState.STATE_DEAD && _blueDwarf.objS != EnumSet.ObjState.STATE_ATTACK_STANDBY) {
                _blueDwarf.InitAttackStandBy();
            }
        }
    }

    /// <summary>
    /// Hurt face swap, using the same fetch-then-release steps as InitStand.
    /// </summary>
    protected override void InitHurt() {
        if (_isChild) {
            string newKey = KEY_HURT;
            string newImgM = _hurtFace;
            if (this == _parent._purpleDwarf) {
                newKey = KEY_HURT1;
                newImgM = _hurtFace1;
            } else if (this == _parent._blueDwarf) {
                newKey = KEY_HURT2;
                newImgM = _hurtFace2;
            }
            Material nM = (Material)ResourceManager.S.GetNewResources(newKey, newImgM);
            if (nM != null) {
                ResourceManager.S.DeleteResources<UnityEngine.Material>(_curFaceKey, _faceM.sharedMaterial, false);
                if (_faceM != null) {
                    _faceM.sharedMaterial = nM;
                    _curFaceKey = newKey;
                }
            }
        }
        base.InitHurt();
    }
    /// <summary>
    /// Win face swap, using the same steps.
    /// </summary>
    protected override void InitWin() {
        if (_isChild) {
            string newKey = KEY_WIN;
            string newImgM = _winFace;
            if (this == _parent._purpleDwarf) {
                newKey = KEY_WIN1;
                newImgM = _winFace1;
            } else if (this == _parent._blueDwarf) {
                newKey = KEY_WIN2;
                newImgM = _winFace2;
            }
            Material nM = (Material)ResourceManager.S.GetNewResources(newKey, newImgM);
            if (nM != null) {
                ResourceManager.S.DeleteResources<UnityEngine.Material>(_curFaceKey, _faceM.sharedMaterial, false);
                if (_faceM != null) {
                    _faceM.sharedMaterial = nM;
                    _curFaceKey = newKey;
                }
            }
        }
        base.InitWin();
    }
    protected override void InitDead() {
        if (_isChild) {
            string newKey = KEY_HURT;
            string newImgM = _hurtFace;
            if (this == _parent._purpleDwarf) {
                newKey = KEY_HURT1;
                newImgM = _hurtFace1;
            } else if (this == _parent._blueDwarf) {
                newKey = KEY_HURT2;
                newImgM = _hurtFace2;
            }
            Material nM = (Material)ResourceManager.S.GetNewResources(newKey, newImgM);
            if (nM != null) {
                ResourceManager.S.DeleteResources<UnityEngine.Material>(_curFaceKey, _faceM.sharedMaterial, false);
                if (_faceM != null) {
                    _faceM.sharedMaterial = nM;
                    _curFaceKey = newKey;
                }
            }
        }
        // Toggled off then on so the death effect is enabled afresh even if it was already active.
        if (_dieEffPart != null) {
            _dieEffPart.SetActive(false);
            _dieEffPart.SetActive(true);
        }
        // Cancels a StateToAttack that AILogic may have scheduled.
        if (isAi) {
            CancelInvoke("StateToAttack");
        }
        DestroyAllColliderWeapons();
    }
    /// <summary>
    /// A child applies any state until it is dead; after that, calls on it change nothing. The
    /// leader accepts only the listed group states, so hurt, dead and coming-out never reach the
    /// leader through this method.
    /// </summary>
    public override void SetState(EnumSet.ObjState state) {
        EnumSet.ObjState oS = objS;
        if (_isChild) {
            if (oS != EnumSet.ObjState.STATE_DEAD) {
                base.SetState(state);
            }
            // A child leaving hurt for stand pulls the leader into stand. Example: red goes from
            // hurt to stand while the leader is in attack over; the leader takes stand, moves
            // purple and blue from attack over to stand, and skips red, which is already in stand.
            if (state == EnumSet.ObjState.STATE_STAND && oS == EnumSet.ObjState.STATE_HURT && _parent.objS != state) {
                _parent.SetState(state);
            }
        } else {
            if (state == EnumSet.ObjState.STATE_ATTACK_STANDBY || state == EnumSet.ObjState.STATE_ATTACK || state == EnumSet.ObjState.STATE_ATTACK_OVER || state == EnumSet.ObjState.STATE_WIN || state == EnumSet.ObjState.STATE_STAND || state == EnumSet.ObjState.STATE_AI_STANDBY) {
                base.SetState(state);
                // Children that are already dead or already in the target state are skipped. The
                // skip for the same state also stops the child's stand-to-leader call above
                // from running back into this method.
                if (_redDwarf != null && _redDwarf.objS != EnumSet.ObjState.STATE_DEAD && _redDwarf.objS != state) {
                    _redDwarf.SetState(state);
                }
                if (_purpleDwarf != null && _purpleDwarf.objS != EnumSet.ObjState.STATE_DEAD && _purpleDwarf.objS != state) {
                    _purpleDwarf.SetState(state);
                }
                if (_blueDwarf != null && _blueDwarf.objS != EnumSet.ObjState.STATE_DEAD && _blueDwarf.objS != state) {
                    _blueDwarf.SetState(state);
                }
            }
        }
    }

    /// <summary>
    /// Entry point for a click-down on a human leader, or for the timer AILogic schedules.
    /// </summary>
    protected override void StateToAttack() {
        // For a human player, changeColor carries "true" when attacks are switched off and "false"
        // when they are on.
        if (!isAi) {
            if (_selfProp.atkSwitch == false) {
                EventManager.S.dispatchEvent("changeColor", "true");
            } else {
                EventManager.S.dispatchEvent("changeColor", "false");
            }
        }
        // Refused while attacks are off, or while the member is coming out, attacking, already in
        // attack standby, dead or winning; the state is logged through Debuger._w.
        if (_selfProp.atkSwitch == false || objS == EnumSet.ObjState.STATE_COMINGOUT
            || objS == EnumSet.ObjState.STATE_ATTACK || objS == EnumSet.ObjState.STATE_ATTACK_STANDBY || objS == EnumSet.ObjState.STATE_DEAD || objS == EnumSet.ObjState.STATE_WIN) {
            Debugger.Debuger._w("ATtack逻辑不走:" + objS.ToString());
            return;
        }
        // The leader moves each child to attack standby before itself. A dead child ignores this
        // through its own SetState guard, and the leader's following SetState skips children
        // already in that state.
        if (!_isChild) {
            if (_redDwarf != null) {
                _redDwarf.SetState(EnumSet.ObjState.STATE_ATTACK_STANDBY);
            }
            if (_blueDwarf != null) {
                _blueDwarf.SetState(EnumSet.ObjState.STATE_ATTACK_STANDBY);
            }
            if (_purpleDwarf != null) {
                _purpleDwarf.SetState(EnumSet.ObjState.STATE_ATTACK_STANDBY);
            }
        }
        SetState(EnumSet.ObjState.STATE_ATTACK_STANDBY);
    }

    protected override void ExitAttackOver() {
        // Each member takes back its own wait face, picked as in InitStand. The leader's bare key
        // loads nothing.
        string newKey = KEY_WAIT;
        string newImgM = _waitFace;
        if (_isChild && this == _parent._purpleDwarf) {
            newKey = KEY_WAIT1;
            newImgM = _waitFace1;
        } else if (_isChild && this == _parent._blueDwarf) {
            newKey = KEY_WAIT2;
            newImgM = _waitFace2;
        }
        Material nM = (Material)ResourceManager.S.GetNewResources(newKey, newImgM);
        if (nM != null) {
            ResourceManager.S.DeleteResources<UnityEngine.Material>(_curFaceKey, _faceM.sharedMaterial, false);
            _faceM.sharedMaterial = nM;
            _curFaceKey = newKey;
        }
        base.ExitAttackOver();
    }

    /// <summary>
    /// Once a hurt ends, a child at or below zero HP is moved to dead; this is the only place in
    /// this class that sets the dead state.
    /// </summary>
    protected override void ExitHurt() {
        base.ExitHurt();
        if (_isChild && _selfProp.curHp <= 0) {
            SetState(EnumSet.ObjState.STATE_DEAD);
        }
    }

    /// <summary>
    /// _isState keeps later calls from restarting the leader's growth. The leader clears it, scales
    /// from 0.01 back to full size over 0.9 seconds, and sends role_Enter with "False" when the
    /// tween completes.
    /// </summary>
    protected override void ExitComing() {
        if (!_isState) {
            return;
        }
        if (!_isChild) {
            _isState = false;
            transform.DOScale(Vector3.one, 0.9f).OnComplete(() => {
                EventManager.S.dispatchEvent("role_Enter", false.ToString(), this);
            });
        }
    }

    /// <summary>
    /// A dying child fires the leader's WeaponHurtControl callback in place of the base handling.
    /// It then shakes its model for 0.15 seconds (strength 1, vibrato 10, randomness 90) before
    /// ScaleBoom hides it.
    /// </summary>
    public override void ExitDead() {
        if (_isChild) {
            if (_parent.WeaponHurtControl != null) {
                _parent.WeaponHurtControl();
            }
        } else {
            base.ExitDead();
        }
        if (_isChild && _parent != null) {
            _showObj.transform.DOShakeScale(0.15f, 1, 10, 90).OnComplete(() => {
                ScaleBoom();
            });
        }
    }
    /// <summary>
    /// Hides the model and blood effect, then records which slots still hold a living child. If red
    /// and purple are alive and blue is dying, _key becomes red's hash, an underscore, purple's
    /// hash and an underscore.
    /// </summary>
    private void ScaleBoom() {
        _showObj.SetActive(false);
        _bloodEffPart.SetActive(false);
        _key = string.Empty;
        if (_parent._redDwarf != null && _parent._redDwarf.objS != EnumSet.ObjState.STATE_DEAD) {
            _key += _parent._redDwarf.GetHashCode() + "_";
        }
        if (_parent._purpleDwarf != null && _parent._purpleDwarf.objS != EnumSet.ObjState.STATE_DEAD) {
            _key += _parent._purpleDwarf.GetHashCode() + "_";
        }
        if (_parent._blueDwarf != null && _parent._blueDwarf.objS != EnumSet.ObjState.STATE_DEAD) {
            _key += _parent._blueDwarf.GetHashCode() + "_";
        }
        DelayDead();
    }
    /// <summary>
    /// With no living sibling, the group ends in DelayDead1. Otherwise the dying child's own hash
    /// is cut from _key, in case it was still counted, and the remainder chooses between DelayDead1
    /// and DelayDead2. Each Invoke follows a CancelInvoke of the same name, so a repeated call
    /// reschedules rather than stacking.
    /// </summary>
    private void DelayDead() {
        if (string.IsNullOrEmpty(_key)) {
            CancelInvoke("DelayDead1");
            Invoke("DelayDead1", 0.8f);
        } else {
            // If the dying child is the one red stands on (blue when isBlue, purple otherwise),
            // red is moved down to that child's position.
            if (_parent._redDwarf != null && this != _parent._redDwarf) {
                if (_parent._redDwarf.isBlue && _parent._blueDwarf != null && this == _parent._blueDwarf || (!_parent._redDwarf.isBlue) && _parent._purpleDwarf != null && this == _parent._purpleDwarf) {
                    if (_parent._redDwarf.isBlue) {
                        _parent._redDwarf.transform.position = _parent._blueDwarf.transform.position;
                    } else {
                        _parent._redDwarf.transform.position = _parent._purpleDwarf.transform.position;
                    }
                }
            }

            _key = _key.Replace(this.GetHashCode() + "_", string.Empty);
            if (string.IsNullOrEmpty(_key)) {
                CancelInvoke("DelayDead1");
                Invoke("DelayDead1", 0.8f);
            } else {
                CancelInvoke("DelayDead2");
                Invoke("DelayDead2", 0.8f);
            }
        }
    }
    /// <summary>
    /// Last member gone: destroys this child and the leader, then announces the leader's death with
    /// aiDead.
    /// </summary>
    private void DelayDead1() {
        DestroyPlayer(!_isChild);
        _parent.DestroyPlayer(true);
        EventManager.S.dispatchEvent("aiDead", string.Empty, _parent);
    }
    /// <summary>
    /// Siblings remain: destroys only this child and returns the leader, and through it the living
    /// children, to stand.
    /// </summary>
    private void DelayDead2() {
        DestroyPlayer(!_isChild);
        _parent.SetState(EnumSet.ObjState.STATE_STAND);
    }

    /// <summary>
    /// A child's miss is counted on the leader's alwaysUnHit; value is not used in that branch.
    /// </summary>
    public override void UnHitLogic(int value) {
        if (_isChild) {
            _parent.alwaysUnHit++;
        } else {
            base.UnHitLogic(value);
        }
    }
    /// <summary>
    /// A child copies whatever change base makes to hitExtra and injuryExtra onto the leader, so
    /// the leader holds the group total; a child going from 3 to 5 hitExtra adds 2 to the leader's.
    /// </summary>
    public override void AiDecreaceHpLogic(int decrease) {
        int oldHit = _selfProp.hitExtra;
        int oldInjury = _selfProp.injuryExtra;
        base.AiDecreaceHpLogic(decrease);
        if (_isChild) {
            _parent._selfProp.hitExtra += _selfProp.hitExtra - oldHit;
            _parent._selfProp.injuryExtra += _selfProp.injuryExtra - oldInjury;
        }
    }
    /// <summary>
    /// Children play ground and attack sounds through the leader's base versions.
    /// </summary>
    public override void PlayGroundAudio() {
        if (_isChild) {
            _parent.PlayGroundAudio();
        } else {
            base.PlayGroundAudio();
        }
    }
    public override void PlayAttackAudio() {
        if (_isChild) {
            _parent.PlayAttackAudio();
        } else {
            base.PlayAttackAudio();
        }
    }

    /// <summary>
    /// The leader gets no HP here and returns 0; a child gets none while at zero HP or while
    /// winning.
    /// </summary>
    public override int AddHP(int dmg) {
        if (!_isChild)
            return 0;
        if (_selfProp.curHp <= 0 || objS == EnumSet.ObjState.STATE_WIN || objS == EnumSet.ObjState.STATE_WINCIRCLE) {
            return 0;
        } else {
            return base.AddHP(dmg);
        }
    }

    /// <summary>
    /// Spawns the UI preview children. Each id's property gives a prefab, loaded under the key
    /// gameObject_ plus the id, which is instantiated and set up with the leader's action property
    /// at level 1, not AI. Red hangs under the leader, purple under _left and blue under _right.
    /// Any exception is logged and returns null, and an empty list returns null with nothing
    /// spawned.
    /// </summary>
    private List<PlayerDwarf> CreateChildPlayerUI(List<int> groupIds, PlayerDwarf parent = null) {
        try {
            int len = groupIds.Count;
            if (len <= 0) return null;
            bool isAi = false;
            List<PlayerDwarf> players = new List<PlayerDwarf>();
            for (int i = 0; i < len; i++) {
                int id = groupIds[i];
                PlayerProperty prop = DataManager._playerPropertyList[id];
                UnityEngine.Object pre = (UnityEngine.Object)ResourceManager.S.GetNewResources("gameObject_" + id, prop.prefabPath);
                PlayerDwarf player = (UnityEngine.GameObject.Instantiate(pre) as GameObject).GetComponent<PlayerDwarf>();
                Transform child = player.transform;
                player.InitProperty(prop, parent._actionProp);
                player._selfProp.curLv = 1;
                player.isAi = false;
                if (player._animTor != null) {
                    player._animTor.SetBool("isAI", isAi);
                }
                player._parent = parent;
                player._isChild = true;
                players.Add(player);
                child.gameObject.SetActive(true);
                // The slot fields are set on this object, which both call sites in OnTheStart also
                // pass as parent.
                if (player._prop.id == REDONE) {
                    _redDwarf = player;
                    child.SetParent(parent.transform);
                } else if (player._prop.id == PURPLEONE) {
                    _purpleDwarf = player;
                    child.SetParent(parent._left);
                } else if (player._prop.id == BLUEONE) {
                    child.SetParent(parent._right);
                    _blueDwarf = player;
                }
                child.rotation = parent._left.rotation;
                child.localPosition = Vector3.zero;
                child.localScale = Vector3.one;
            }
            return players;
        } catch (Exception e) {
            Debugger.Debuger._e("复制角色报错_:" + e.ToString());
        }
        return null;
    }

    /// <summary>
    /// Game version of the spawn: on top of the UI steps, children copy the leader's level,
    /// recompute through lvChangeUpdate, take its AI flag and CreatAction, and move onto its layer.
    /// </summary>
    private List<PlayerDwarf> CreateChildPlayer(List<int> groupIds, PlayerDwarf parent = null) {
        try {
            int len = groupIds.Count;
            if (len <= 0) return null;
            bool isAi = parent.isAi;
            List<PlayerDwarf> players = new List<PlayerDwarf>();
            for (int i = 0; i < len; i++) {
                int id = groupIds[i];
                PlayerProperty prop = DataManager._playerPropertyList[id];
                UnityEngine.Object pre = (UnityEngine.Object)ResourceManager.S.GetNewResources("gameObject_" + id, prop.prefabPath);
                PlayerDwarf player = (UnityEngine.GameObject.Instantiate(pre) as GameObject).GetComponent<PlayerDwarf>();
                Transform child = player.transform;
                player.InitProperty(prop, parent._actionProp);
                player._selfProp.curLv = parent._selfProp.curLv;
                player.lvChangeUpdate();
                player.isAi = isAi;
                if (player._animTor != null) {
                    player._animTor.SetBool("isAI", isAi);
                }
                int pLayer = parent.gameObject.layer;
                player.CreatAction = parent.CreatAction;
                // Every transform in the child, inactive ones included, takes the leader's layer,
                // except those on the simulate layer, which keep their own.
                Transform[] childs = player.GetComponentsInChildren<Transform>(true);
                foreach (var c in childs) {
                    if (c.gameObject.layer != ConstantSet.LAYER_SIMULATE) {
                        c.gameObject.layer = pLayer;
                    }
                }
                player._parent = parent;
                player._isChild = true;
                players.Add(player);
                child.gameObject.SetActive(true);
                // Appends the transform's hash code so instance names differ; the empty string
                // adds nothing.
                child.name = child.name + string.Empty + child.GetHashCode();
                if (player._prop.id == REDONE) {
                    _redDwarf = player;
                    child.SetParent(parent.transform);
                } else if (player._prop.id == PURPLEONE) {
                    _purpleDwarf = player;
                    child.SetParent(parent._left);
                } else if (player._prop.id == BLUEONE) {
                    child.SetParent(parent._right);
                    _blueDwarf = player;
                }
                child.rotation = parent._left.rotation;
                child.localPosition = Vector3.zero;
                child.localScale = Vector3.one;
                if (player._headPoint != null) {
                    Debugger.Debuger._i("后player name :" + player.name + " pos:" + player._headPoint.position);
                }
            }
            // Sends the three children's hash codes, joined by underscores, to reset the HP
            // display, then one hpUpdate_sp per child. Indexing players 0 to 2 needs at least
            // three ids; with fewer, the exception lands in the catch and null is returned while
            // the spawned children stay.
            string ids = string.Format("{0}_{1}_{2}", players[0].GetHashCode(), players[1].GetHashCode(), players[2].GetHashCode());
            EventManager.S.dispatchEvent("hp_id_reset", ids, this);
            for (int i = 0; i < players.Count; i++) {
                EventManager.S.dispatchEvent("hpUpdate_sp", "1", players[i]);
            }
            return players;
        } catch (Exception e) {
            Debugger.Debuger._e("复制角色报错_:" + e.ToString());
        }
        return null;
    }
    /// <summary>
    /// The leader borrows the first collider of the first child still present, checking red, then
    /// purple, then blue, and falls back to its own transform, overwriting slot 0 on each call. A
    /// child returns its own array.
    /// </summary>
    public override Transform[] GetSelfColliders() {
        if (!_isChild) {
            if (_redDwarf != null) {
                _colliders[0] = _redDwarf._colliders[0];
            } else if (_purpleDwarf != null) {
                _colliders[0] = _purpleDwarf._colliders[0];
            } else if (_blueDwarf != null) {
                _colliders[0] = _blueDwarf._colliders[0];
            }
            if (_colliders[0] == null) {
                _colliders[0] = transform;
            }
        }
        return _colliders;
    }
    /// <summary>
    /// Children report the leader's level.
    /// </summary>
    public override string GetRoleLV() {
        if (_isChild) {
            return _parent.GetRoleLV();
        }
        return base.GetRoleLV();
    }
    /// <summary>
    /// A child also removes the action from the leader, since a dying child fires the leader's
    /// WeaponHurtControl in ExitDead.
    /// </summary>
    public override void RemoveWeaponControl(Action action) {
        base.RemoveWeaponControl(action);
        if (_isChild && _parent != null) {
            _parent.RemoveWeaponControl(action);
        }
    }
}
