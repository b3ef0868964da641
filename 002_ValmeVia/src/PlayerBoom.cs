/*
 * Runs one player character that swaps its face material when it enters the stand, attack
 * stand-by, hurt, win and dead states, drifts along local Z after each AI hit, and plays a
 * shake-then-hide death sequence. Each Init handler asks ResourceManager for the state's material
 * under its key. It then releases the material recorded under _curFaceKey and calls the base
 * handler. AiDecreaceHpLogic sets the drift target and direction, and UpdateData moves toward that
 * target every frame. ExitDead shakes the model, hides it, and 0.8 s later dispatches an aiDead
 * event.
 */
using System;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.Res;
using DG.Tweening;
using UnityEngine;

public class PlayerBoom : BasePlayer
{
    [SerializeField]
    private Transform _allMove;

    /// <summary>
    /// Flips on every AI hit: true means drift forward to z = 5, false means drift back to z = 0.
    /// </summary>
    private bool _moveBackwardOrNot = false;

    private float targetPosZ;

    /// <summary>
    /// Each key holds only a suffix until OnTheStart prefixes it. An id of 3 turns this one into
    /// "3_material_face_win". If _prop is null, the keys stay bare suffixes.
    /// </summary>
    private string KEY_WIN = "win";
    private string KEY_ATTACK = "attack";
    private string KEY_HURT = "hurt";
    private string KEY_WAIT = "normal";

    private string _winFace = "Materials/Players/BoomMan/zhadanren_win";

    private string _hurtFace = "Materials/Players/BoomMan/zhadanren_gethit";

    private string _attackFace = "Materials/Players/BoomMan/zhadanren_attack";

    private string _waitFace = "Materials/Players/BoomMan/zhadanren_wait";

    protected override void OnTheStart()
    {
        if (_prop != null)
        {
            // The keys are prefixed before base.OnTheStart runs, so they already carry the id
            // while base start executes.
            string key = _prop.id + "_material_face_";
            KEY_WIN = key + KEY_WIN;
            KEY_ATTACK = key + KEY_ATTACK;
            KEY_HURT = key + KEY_HURT;
            KEY_WAIT = key + KEY_WAIT;
        }

        base.OnTheStart();

        // Gives each instance its own random offset of 0 to 1.5 units along its up axis, applied
        // to _allMove rather than to this transform.
        _allMove.localPosition += transform.up * UnityEngine.Random.Range(0f, 1.5f);
    }

    public override void InitProperty(PlayerProperty prop, ActionProperty actionProperty = null)
    {
        base.InitProperty(prop, actionProperty);
    }

    /// <summary>
    /// Sign of the Z drift, set by AiDecreaceHpLogic: +1 moves toward 5, -1 moves back toward 0.
    /// </summary>
    int _multi = 1;
    #region 图像逻辑处理
    protected override void InitStand()
    {
        // If the lookup returns null, the old face and _curFaceKey are kept unchanged and only the
        // base handler runs.
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
        if (m != null)
        {
            // The old material is released under its own key before _curFaceKey is overwritten,
            // because after that the previous key is lost.
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
            _faceM.sharedMaterial = m;
            _curFaceKey = KEY_WAIT;
        }
        base.InitStand();
    }

    protected override void InitAttackStandBy()
    {
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_ATTACK, _attackFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
            _faceM.sharedMaterial = m;
            _curFaceKey = KEY_ATTACK;
        }
        base.InitAttackStandBy();
    }

    /// <summary>
    /// Attack and attack-over keep whatever face attack stand-by set.
    /// </summary>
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
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
            _faceM.sharedMaterial = m;
            _curFaceKey = KEY_HURT;
        }
        base.InitHurt();
    }

    protected override void InitWin()
    {
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_WIN, _winFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
            _faceM.sharedMaterial = m;
            _curFaceKey = KEY_WIN;
        }
        base.InitWin();
    }

    protected override void InitDead()
    {
        // Death reuses the hurt face and its key.
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterial);
            _faceM.sharedMaterial = m;
            _curFaceKey = KEY_HURT;
        }
        base.InitDead();
    }
    #endregion
    public override void AiDecreaceHpLogic(int decrease)
    {
        base.AiDecreaceHpLogic(decrease);
        // Trace: the first hit sets the flag to true, with target 5 and _multi 1. The second hit
        // sets it to false, with target 0 and _multi -1, and so on alternately.
        _moveBackwardOrNot = !_moveBackwardOrNot;
        float targetPos = 0f;
        _multi = -1;
        if (_moveBackwardOrNot)
        {
            targetPos = 5f;
            _multi = 1;
        }
        targetPosZ = targetPos;
    }

    protected override bool CantChangeToHurt()
    {
        // Besides the base conditions, hurt is refused while walking.
        return base.CantChangeToHurt() || objS == ObjState.STATE_WALK;
    }

    protected override void UpdateData()
    {
        base.UpdateData();
        // Moves 6 units per second toward targetPosZ, for example 0.1 per frame at 60 fps. The
        // check runs before the step, so the last step can pass the target by less than one
        // frame's distance.
        if ((_moveBackwardOrNot && transform.localPosition.z < targetPosZ) || (!_moveBackwardOrNot && transform.localPosition.z > targetPosZ))
        {
            transform.localPosition += _multi * Vector3.forward * (Time.deltaTime * 6);
        }
    }

    protected override void ExitHurt()
    {
        base.ExitHurt();
        // Death is checked only when hurt ends, so a lethal hit plays the hurt state first.
        if (_selfProp.curHp <= 0)
        {
            SetState(ObjState.STATE_DEAD);
        }
    }
    #region 死亡时的逻辑
    public override void ExitDead()
    {
        base.ExitDead();
        // Shakes scale for 0.15 s with strength 1 and vibrato 10; ScaleBoom runs only when the
        // tween completes.
        _showObj.transform.DOShakeScale(0.15f, 1f, 10).OnComplete(() =>
        {
            ScaleBoom();
        });
    }

    private void ScaleBoom()
    {
        _showObj.SetActive(false);
        _bloodEffPart.SetActive(false);
        GameManager.S._isStartAttack = false;
        // Cancelling first leaves at most one DelayDead pending even if ScaleBoom runs again.
        CancelInvoke("DelayDead");
        Invoke("DelayDead", 0.8f);
    }

    private void DelayDead()
    {
        // Sends aiDead with an empty string payload and this player as the sender.
        EventManager.S.dispatchEvent("aiDead", string.Empty, this);
    }
    #endregion
}
