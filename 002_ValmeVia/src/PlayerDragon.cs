/*
 * Runs a player character that bobs its visible model up and down on a sine wave and swaps its
 * single face material when it enters the stand, attack stand-by, hurt, win and dead states.
 * OnTheStart resets the bob phase and prefixes the state keys with the property id after base
 * start. Each Init handler loads the new face, releases the one under _curFaceKey and records the
 * new key. Death shakes the model, hides it, and 0.8 s later dispatches aiDead.
 */
using ValmeVia.Framework.Res;
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;

public class PlayerDragon : BasePlayer
{
    /// <summary>
    /// Bob phase in radians, advancing one radian per second; it is reset to 0 on start.
    /// </summary>
    private float _flyingTime = 0;
    private string KEY_WIN = "win";
    private string KEY_ATTACK = "attack";
    private string KEY_HURT = "hurt";
    private string KEY_WAIT = "normal";

    private string _winFace = "Materials/Players/long_win_face";
    private string _hurtFace = "Materials/Players/long_gethit_face";
    private string _attackFace = "Materials/Players/long_attack_face";
    private string _waitFace = "Materials/Players/long_wait_face";

    /// <summary>
    /// Bob amplitude in local units; 0 or less turns bobbing off.
    /// </summary>
    private float _moveRadis = 5f;
    protected override void OnTheStart()
    {
        base.OnTheStart();
        _flyingTime = 0;
        if (_prop != null)
        {
            string key = _prop.id + "_material_face_";
            KEY_WIN = key + KEY_WIN;
            KEY_ATTACK = key + KEY_ATTACK;
            KEY_HURT = key + KEY_HURT;
            KEY_WAIT = key + KEY_WAIT;
        }
    }

    protected override void UpdateData()
    {
        base.UpdateData();
        // In hurt and dead the phase freezes and the model holds its last height.
        if (_moveRadis > 0f && objS != ObjState.STATE_HURT && objS != ObjState.STATE_DEAD)
        {
            _flyingTime += Time.deltaTime;
            // Wrapping keeps the phase in [0, 2π) without a visible jump, since the sine is
            // periodic. One full bob lasts about 6.28 s.
            if (_flyingTime > Mathf.PI * 2)
            {
                _flyingTime -= Mathf.PI * 2;
            }
            // Y ranges over -5 to 5. X and Z are forced to 0, so this overwrites any other local
            // offset on _showObj.
            Vector3 pos = new Vector3(0, _moveRadis * Mathf.Sin(_flyingTime), 0);
            _showObj.transform.localPosition = pos;
        }
    }
    #region 图像逻辑处理
    protected override void InitStand()
    {
        // If the lookup returns null, the old face and key are kept and only the base handler
        // runs.
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
        if (m != null)
        {
            // The old material is released under its own key before _curFaceKey is overwritten.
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
        // Shakes scale for 0.15 s with strength 1 and vibrato 10; ScaleBoom runs when the tween
        // completes.
        _showObj.transform.DOShakeScale(0.15f,1f, 10).OnComplete(() =>{
            ScaleBoom();
        });
    }

    private void ScaleBoom()
    {
        GameManager.S._isStartAttack = false;
        _showObj.SetActive(false);
        _bloodEffPart.SetActive(false);
        // Cancelling first leaves only one DelayDead pending, due 0.8 s after the model is hidden.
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
