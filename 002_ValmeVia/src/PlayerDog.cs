/*
 * Runs a player character whose face is the second material slot of a multi-material renderer; it
 * swaps that slot on stand, attack stand-by, hurt, win and dead. StartAddMaterial registers the
 * starting face with ResourceManager under the prefixed "normal" key, so the first swap can
 * release it like any other face. Each Init handler loads the new face, releases the current one,
 * rewrites slot 1 and records the key before calling the base. Death shakes the model, hides it,
 * and 2 s later dispatches aiDead.
 */
using ValmeVia.Framework.Res;
using UnityEngine;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;

public class PlayerDog : BasePlayer
{
    private string KEY_WIN = "win";
    private string KEY_ATTACK = "attack";
    private string KEY_HURT = "hurt";
    private string KEY_WAIT = "normal";

    private string _winFace = "Materials/Players/gou_win_face";

    private string _hurtFace = "Materials/Players/gou_gethit_face";

    private string _attackFace = "Materials/Players/gou_attack_face";

    private string _waitFace = "Materials/Players/gou_wait_face";

    protected override void OnTheStart()
    {
        // The base start runs first, so the keys are still bare suffixes while it executes.
        base.OnTheStart();
        if (_prop != null)
        {
            string key = _prop.id + "_material_face_";
            KEY_WIN = key + KEY_WIN;
            KEY_ATTACK = key + KEY_ATTACK;
            KEY_HURT = key + KEY_HURT;
            KEY_WAIT = key + KEY_WAIT;
        }
    }

    public override void StartAddMaterial()
    {
        // This key equals KEY_WAIT after prefixing, so the first InitStand releases and
        // re-requests under the same key. _prop must be set before this call, since it is read
        // without a check.
        _curFaceKey = _prop.id + "_material_face_normal";
        if (_faceM != null)
        {
            // The renderer needs at least two materials; index 1 is the face.
            ResourceManager.S.AddNewReources(_curFaceKey, _faceM.sharedMaterials[1]);
        }
    }

    #region 图像逻辑处理
    protected override void InitStand()
    {
        // If the lookup returns null, slot 1 and _curFaceKey are kept unchanged and only the base
        // handler runs.
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_WAIT, _waitFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterials[1]);
            // sharedMaterials returns a copy of the array, so the copy is edited and assigned
            // back. Editing the returned array alone would leave the renderer unchanged.
            Material[] mats = _faceM.sharedMaterials;
            mats[1] = m;
            _faceM.sharedMaterials = mats;
            _curFaceKey = KEY_WAIT;
        }
        base.InitStand();
    }

    protected override void InitAttackStandBy()
    {
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_ATTACK, _attackFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterials[1]);
            Material[] mats = _faceM.sharedMaterials;
            mats[1] = m;
            _faceM.sharedMaterials = mats;
            _curFaceKey = KEY_ATTACK;
        }
        base.InitAttackStandBy();
    }

    protected override void InitHurt()
    {
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_HURT, _hurtFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterials[1]);
            Material[] mats = _faceM.sharedMaterials;
            mats[1] = m;
            _faceM.sharedMaterials = mats;
            _curFaceKey = KEY_HURT;
        }
        base.InitHurt();
    }

    protected override void InitWin()
    {
        Material m = (Material)ResourceManager.S.GetNewResources(KEY_WIN, _winFace);
        if (m != null)
        {
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterials[1]);
            Material[] mats = _faceM.sharedMaterials;
            mats[1] = m;
            _faceM.sharedMaterials = mats;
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
            ResourceManager.S.DeleteResources<Material>(_curFaceKey, _faceM.sharedMaterials[1]);
            Material[] mats = _faceM.sharedMaterials;
            mats[1] = m;
            _faceM.sharedMaterials = mats;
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
        // Shakes scale for 0.15 s with strength 1 and vibrato 10; ScaleBoom runs on completion.
        _showObj.transform.DOShakeScale(0.15f, 1f, 10).OnComplete(() =>
        {
            ScaleBoom();
        });
    }

    private void ScaleBoom()
    {
        GameManager.S._isStartAttack = false;
        _showObj.SetActive(false);
        _bloodEffPart.SetActive(false);
        // Cancelling first leaves only one DelayDead pending; the event fires 2 s after the model
        // is hidden.
        CancelInvoke("DelayDead");
        Invoke("DelayDead", 2f);
    }

    private void DelayDead()
    {
        // Sends aiDead with an empty string payload and this player as the sender.
        EventManager.S.dispatchEvent("aiDead", string.Empty, this);
    }
    #endregion
}
