/*
 * Drives the in-match HUD: hit-point bars, player icons, combo counter, round countdown, hit and
 * entry effects, and a drag-to-aim dotted line. Handlers are registered with EventManager by event
 * name in Awake and removed in OnDestroy, so nearly all work starts from events dispatched
 * elsewhere. A round begins when EnterOver loads the icons and calls ShowRound. On the first round
 * the card animation ends in ReadyGo, and its completion sets GameManager's _isStartAttack, which
 * unlocks aiming in Update. SetGameOver resets the HUD and then sets _isOver, which stops Update
 * until Reset runs again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using Spine;
using Debugger;
using ValmeVia.Framework.Res;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;
public class GameRunCtrl : MonoBehaviour
{
    /// <summary>
    /// Each side has two bar sets: the normal bar driven by "hpUpdate" and the special per-player
    /// bars driven by "hpUpdate_sp". Updating one set activates it and hides the other set for that
    /// side.
    /// </summary>
    [Header("Blood Relate")]
    [SerializeField] GameObject _normalHp;
    [SerializeField] GameObject _normalAiHp;
    [SerializeField] DynamicHp _playerHp;
    [SerializeField] DynamicHp _playerAIHp;
    [SerializeField] GameObject _specialHp;
    [SerializeField] GameObject _specialAiHp;
    /// <summary>
    /// The serialized lists are paired with keys by SetPlayerHpHashId, which walks each list from
    /// its first element while taking keys from the end of the key string.
    /// </summary>
    [SerializeField]
    List<ValmeVia.Framework.PropertySet.DynamicHp> _playerHpLt_Sp;
    [SerializeField]
    List<ValmeVia.Framework.PropertySet.DynamicHp> _playerAiHpLt_Sp;
    /// <summary>
    /// Created lazily in SetPlayerHpHashId. SpecialPlayerHpUpateCall indexes them with the player's
    /// GetHashCode string, so the keys sent with "hp_id_reset" must be those same strings or the
    /// lookup throws.
    /// </summary>
    Dictionary<string, DynamicHp> _playerHp_Sp;
    Dictionary<string, DynamicHp> _playerAiHp_Sp;
    [Header("Widget")]
    [SerializeField] GameObject _angleRoot;
    [SerializeField] Transform _topRoot;
    [SerializeField] Text _angleTextShow;
    /// <summary>
    /// _pointAngle and _cdAngle are parallel arrays. Fixed loops touch indices 0 to 6, and
    /// ChangeColor and AllPointReset index _cdAngle by _pointAngle.Length, so _cdAngle needs at
    /// least as many entries as _pointAngle, and both need at least seven.
    /// </summary>
    [SerializeField] Image[] _pointAngle;
    [SerializeField] Image[] _cdAngle;
    /// <summary>
    /// Holds a copy of the aim dots taken on release, so the last aim line stays visible after the
    /// live dots are hidden.
    /// </summary>
    [SerializeField] Transform[] _pathPoint;
    [SerializeField] Image _critImg;
    [SerializeField] Transform _comboObj;
    [SerializeField] GameObject[] _comboGold;
    [SerializeField] GameObject[] _cbKnifes;
    [SerializeField] Text _comboTxt;
    [SerializeField] Text _countDown;
    [SerializeField] Image _countDownT;
    [SerializeField] Text _countDownTxt;
    [SerializeField] Text _tipShow;
    [SerializeField] Text _tipEff;
    [SerializeField] Transform _roundTrans;
    [SerializeField] AnimCardItem _iconsAnim;
    [SerializeField] AnimCardItem _iconsAIAnim;
    [SerializeField] Text _bloodNum;
    [SerializeField] BloodEffect _bloodEff;
    [SerializeField] LastTimeTip timetip;
    [Header("Spine_对象")]
    [SerializeField] SkeletonAnimation _readyGo;
    [SerializeField] SkeletonAnimation _comboAni;
    [Header("_特效对象")]
    [SerializeField] Transform _effectRoot;
    /// <summary>
    /// Start overwrites this with the width of the first dot. DrawPowerAngleLine divides the drag
    /// length by it to scale the dots.
    /// </summary>
    private float _pointSize = 32f;
    private GameObject _playerEnterEff;
    private GameObject _playerAIEnterEff;
    private GameObject _flipEff;
    /// <summary>
    /// Both positions are in the HUD's local space: the mouse position times ScreenScale, shifted
    /// down by _deltaPosY. When they are equal, nothing is being drawn.
    /// </summary>
    private Vector3 _startPos;
    private Vector3 _endPos;
    private bool _isStartPointBegin;
    private float _delayEnter = 1.8f;
    /// <summary>
    /// Reset clears this flag, so SetGameOver must set it after calling Reset.
    /// </summary>
    private bool _isOver;
    /// <summary>
    /// Mirrors the last "changeColor" value. While true, releasing the drag does not copy the aim
    /// dots into the path points.
    /// </summary>
    private bool _isRed;
    /// <summary>
    /// Incremented by each ShowRound call that runs and cleared by Reset. A value of 1 means the
    /// opening round.
    /// </summary>
    private int roundCount;
    /// <summary>
    /// The handlers take (string, object) and are matched by delegate in OnDestroy, so every event
    /// added here must be removed there under the same name.
    /// </summary>
    private void Awake()
    {
        EventManager.S.addEventListener("flip", ShowFlipEff);
        EventManager.S.addEventListener("crit", ShowCrit);
        EventManager.S.addEventListener("combo", ShowCombo1);
        EventManager.S.addEventListener("changeColor", ChangeColor);
        EventManager.S.addEventListener("round", ShowRound);
        EventManager.S.addEventListener("rampageTime", ShowRampageTime);
        EventManager.S.addEventListener("countDown", ShowCountDown);
        
        EventManager.S.addEventListener("role_Enter", RoleEnterEff);
        EventManager.S.addEventListener("enterOver", EnterOver);
        EventManager.S.addEventListener("hpUpdate", PlayerHpUpateCall);
        EventManager.S.addEventListener("hp_id_reset", SetPlayerHpHashId);
        EventManager.S.addEventListener("hpUpdate_sp", SpecialPlayerHpUpateCall);
        EventManager.S.addEventListener("gameOver", SetGameOver);
        EventManager.S.addEventListener("KEY_BALLOON_SCORE_UPDATE", UpdateBalloonScore);
    }
    private void Start()
    {
        // Dot size is taken from the first dot's RectTransform width. The crit sprite is
        // registered under a fixed key so other code can fetch it from ResourceManager.
        _pointSize = _pointAngle[0].GetComponent<RectTransform>().sizeDelta.x;
        _angleRoot.SetActive(false);
        ResourceManager.S.AddNewReources<Sprite>("sprite_iconcrit2", _critImg.sprite);
    }
    private void OnEnable()
    {
        // Banner calls are wrapped so an ads failure is only logged and does not stop the panel
        // from enabling.
        try
        {
            GoogleAdsManager.Instance.RequestBanner(0);
        }
        catch (System.Exception e)
        {
            Debuger._i(e.ToString());
        }
        // _flipEff is the last object LoadEffectParticle creates, so a null here means loading has
        // not finished. The null checks inside the coroutine prevent duplicate instances.
        if (_flipEff == null)
        {
            StartCoroutine(LoadEffectParticle());
        }
    }
    private void OnDisable()
    {
        // Disabling always returns the HUD to its pre-match state, so the next enable starts
        // clean.
        Reset();
        try
        {
            GoogleAdsManager.Instance.RemoveBanner();
        }
        catch (System.Exception e)
        {
            Debuger._i(e.ToString());
        }
    }
    private void OnDestroy()
    {
        try
        {
            EventManager.S.removeEventListener("flip", ShowFlipEff);
            EventManager.S.removeEventListener("crit", ShowCrit);
            EventManager.S.removeEventListener("combo", ShowCombo1);
            EventManager.S.removeEventListener("changeColor", ChangeColor);
            EventManager.S.removeEventListener("round", ShowRound);
            EventManager.S.removeEventListener("rampageTime", ShowRampageTime);
            EventManager.S.removeEventListener("countDown", ShowCountDown);
            
            EventManager.S.removeEventListener("role_Enter", RoleEnterEff);
            EventManager.S.removeEventListener("enterOver", EnterOver);
            EventManager.S.removeEventListener("hpUpdate", PlayerHpUpateCall);
            EventManager.S.removeEventListener("hp_id_reset", SetPlayerHpHashId);
            EventManager.S.removeEventListener("hpUpdate_sp", SpecialPlayerHpUpateCall);
            EventManager.S.removeEventListener("gameOver", SetGameOver);
             EventManager.S.removeEventListener("KEY_BALLOON_SCORE_UPDATE", UpdateBalloonScore);
            // Each collection is cleared and nulled only if it exists. Any exception is logged, so
            // destruction continues.
            if(_playerAiHp_Sp!=null)
            {
                _playerAiHp_Sp.Clear();
                _playerAiHp_Sp = null;
            }
            if(_playerHp_Sp!=null)
            {
                _playerHp_Sp.Clear();
                _playerHp_Sp = null;
            }
            if (_playerHpLt_Sp != null)
            {
                _playerHpLt_Sp.Clear();
                _playerHpLt_Sp = null;
            }
            if (_playerAiHpLt_Sp != null)
            {
                _playerAiHpLt_Sp.Clear();
                _playerAiHpLt_Sp = null;
            }
        }
        catch (System.Exception e)
        {
            Debuger._i("catch Destroy info:" + e.ToString());
        }
    }
     
    /// <summary>
    /// Aiming uses mouse button 0 in three phases: the press records the start, holding updates the
    /// end, and the release clears both and leaves a trail. It runs only when the game is not over,
    /// not paused and attacking is allowed.
    /// </summary>
    void Update() {
        if (_isOver)
            return;
        if (GameManager.S._isGamePause)
            return;
        if (!GameManager.S._isStartAttack)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            _isStartPointBegin = true;
            // The same scale-and-shift conversion is used in RoleEnterEff, ShowFlipEff and
            // DrawPowerAngleLine, so dots and effects share one coordinate space.
            _startPos = Input.mousePosition*GameManager.S.ScreenScale;
            _startPos -= Vector3.up * UIManager.S._deltaPosY;
            _endPos = _startPos;
            _pointAngle[0].transform.localPosition = _startPos;
        }
        else if (_isStartPointBegin && Input.GetMouseButton(0))
        {
            _endPos = Input.mousePosition* GameManager.S.ScreenScale;
            _endPos -= Vector3.up * UIManager.S._deltaPosY;
        }
        else if (_isStartPointBegin && Input.GetMouseButtonUp(0))
        {
            _isStartPointBegin = false;
            _startPos = Vector3.zero;
            _endPos = _startPos;
            if(!_isRed)
            {
                for (int i = 0; i < 7; ++i)
                {
                    _pathPoint[i].localPosition = _pointAngle[i].transform.localPosition;
                }
            }
            _pointAngle[0].transform.parent.gameObject.SetActive(true);
            AllPointReset();
            GameManager.S._camera.AdjustCameraSize(true);
            return;
        }
        // A click without movement leaves _endPos equal to _startPos, so no line is drawn.
        if (_endPos != _startPos)
        {
            // AdjustEndPos returns false, so this branch currently always calls
            // AdjustCameraSize(true).
            if (AdjustEndPos())
                GameManager.S._camera.AdjustCameraSize(false);
            else
                GameManager.S._camera.AdjustCameraSize(true);
            DrawPowerAngleLine();
        }
    }
    /// <summary>
    /// Each yield waits a frame, so prefab loading and instantiation are spread over several
    /// frames. Both entry effects are clones of one prefab, rotated -90 degrees on X. The flip
    /// effect keeps the prefab's rotation because it uses ResetTransform.
    /// </summary>
    IEnumerator LoadEffectParticle()
    {
        yield return 1;
        GameObject eff = Resources.Load<GameObject>("Prefabs/particles/enterEff");
        yield return 1;
        if (_playerEnterEff == null)
        {
            _playerEnterEff = GameObject.Instantiate<GameObject>(eff);
            _playerEnterEff.transform.SetParent(_effectRoot);
            GameTools.S.ResetTransformWithoutAngle(_playerEnterEff);
            _playerEnterEff.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            _playerEnterEff.SetActive(false);
        }
        yield return 2;
        if (_playerAIEnterEff == null)
        {
            _playerAIEnterEff = GameObject.Instantiate<GameObject>(eff);
            _playerAIEnterEff.transform.SetParent(_effectRoot);
            GameTools.S.ResetTransformWithoutAngle(_playerAIEnterEff);
            _playerAIEnterEff.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            _playerAIEnterEff.SetActive(false);
        }
        yield return 2;
        GameObject flipEff = Resources.Load<GameObject>("Prefabs/particles/flikEff");
        yield return 1;
        if (_flipEff == null)
        {
            _flipEff = GameObject.Instantiate<GameObject>(flipEff);
            _flipEff.transform.SetParent(_effectRoot);
            GameTools.S.ResetTransform(_flipEff);
            _flipEff.SetActive(false);
        }
        yield return null;
    }
    /// <summary>
    /// Everything is parked at -100 off screen and returned to the pre-match state. The effects are
    /// hidden once LoadEffectParticle has created them.
    /// </summary>
    public void Reset()
    {
        _isOver = false;
        _isStartPointBegin = false;
        Vector3 temp = Vector3.one * (-100);
        for (int i = 0; i < 7; ++i)
        {
            _pathPoint[i].localPosition = temp;
            _pointAngle[i].transform.localPosition = temp;
        }
        _angleRoot.SetActive(false);
        _angleTextShow.text = string.Empty;
        // A Y of 90 is the top bar's hidden position. ShowCountDown slides it to 0 to show it.
        _topRoot.localPosition = Vector3.up * 90.0f;
        _iconsAnim.Reset();
        _iconsAIAnim.Reset();
        _comboAni.gameObject.SetActive(false);
        _comboObj.gameObject.SetActive(false);
        // This matches the state ShowCombo1 sets for a combo below 1: the plain icon shown, the
        // full-combo icon hidden and no knives.
        _comboGold[0].SetActive(true);
        _comboGold[1].SetActive(false);
        for (int i = 0; i < _cbKnifes.Length; ++i)
            _cbKnifes[i].SetActive(false);
        _readyGo.gameObject.SetActive(false);
        if (_playerEnterEff != null)
            _playerEnterEff.gameObject.SetActive(false);
        if (_playerAIEnterEff != null)
            _playerAIEnterEff.gameObject.SetActive(false);
        if (_flipEff != null)
            _flipEff.gameObject.SetActive(false);
        timetip.Reset();
        _tipEff.gameObject.SetActive(false);
        ResetHp();
        roundCount = 0;
    }
    /// <summary>
    /// Bars return to normal mode. The trailing overlay images are disabled here and are re-enabled
    /// by SetHp on the first update. Level text is cleared until a full-HP update writes it again.
    /// </summary>
    void ResetHp()
    {
        _normalHp.SetActive(true);
        _normalAiHp.SetActive(true);
        _playerHp.dynamicHp.enabled = false;
        _playerAIHp.dynamicHp.enabled = false;
        _specialHp.SetActive(false);
        _specialAiHp.SetActive(false);
        if (_playerHp_Sp != null && _playerHp_Sp.Count > 0)
        {
            foreach (string k in _playerHp_Sp.Keys)
            {
                if (_playerHp_Sp[k].dynamicHp != null)
                    _playerHp_Sp[k].dynamicHp.enabled = false;
            }
        }
        if (_playerAiHp_Sp != null && _playerAiHp_Sp.Count > 0)
        {
            foreach (string k in _playerAiHp_Sp.Keys)
            {
                if (_playerAiHp_Sp[k].dynamicHp != null)
                    _playerAiHp_Sp[k].dynamicHp.enabled = false;
            }
        }
        _playerAIHp.lv.text = string.Empty;
        _playerHp.lv.text = string.Empty;
    }
    /// <summary>
    /// Chooses which team members get icons. With more than two IDs it uses indices 1 and 2,
    /// otherwise 0 and 1. For example, a count of 3 shows IDs[1] and IDs[2], and a count of 1 shows
    /// IDs[0] with the second icon's parent hidden. A count of 0 hides the whole card.
    /// </summary>
    public IEnumerator UpdatePlayerIcons()
    {
        yield return 1;
        string path = string.Empty;
        string iconkey = string.Empty;
        Sprite sp = null;
        int cnt = GameManager.S._playerID.Count;
        if (cnt > 0)
        {
            path = DataManager._playerPropertyList[GameManager.S._playerID[cnt > 2 ? 1 : 0]].headImgPath;
            iconkey = "sprite_icon" + path;
            // The old sprite is released under its stored key only when the new one loads. If
            // loading returns null, the previous icon and key stay in place.
            sp = ResourceManager.S.GetNewResources(iconkey, path) as Sprite;
            if (sp != null)
            {
                ResourceManager.S.DeleteResources<Sprite>(_iconsAnim._icon1Key, _iconsAnim._icon1.sprite);
                _iconsAnim._icon1.sprite = sp;
                _iconsAnim._icon1Key = iconkey;
            }
            yield return 1;
            if (cnt > 1)
            {
                path = DataManager._playerPropertyList[GameManager.S._playerID[cnt > 2 ? 2 : 1]].headImgPath;
                iconkey = "sprite_icon" + path;
                sp = ResourceManager.S.GetNewResources(iconkey, path) as Sprite;
                if (sp != null)
                {
                    ResourceManager.S.DeleteResources<Sprite>(_iconsAnim._icon2Key, _iconsAnim._icon2.sprite);
                    _iconsAnim._icon2.sprite = sp;
                    _iconsAnim._icon2Key = iconkey;
                }
                yield return 1;
            }
            else
                _iconsAnim._icon2.transform.parent.gameObject.SetActive(false);
        }
        else
            _iconsAnim.gameObject.SetActive(false);
        cnt = GameManager.S._playerAIID.Count;
        if (cnt > 0)
        {
            path = DataManager._playerPropertyList[GameManager.S._playerAIID[cnt > 2 ? 1 : 0]].headImgPath;
            iconkey = "sprite_icon" + path;
            sp = ResourceManager.S.GetNewResources(iconkey, path) as Sprite;
            if (sp != null)
            {
                ResourceManager.S.DeleteResources<Sprite>(_iconsAIAnim._icon1Key, _iconsAIAnim._icon1.sprite);
                _iconsAIAnim._icon1.sprite = sp;
                _iconsAIAnim._icon1Key = iconkey;
            }
            yield return 1;
            if (cnt > 1)
            {
                path = DataManager._playerPropertyList[GameManager.S._playerAIID[cnt > 2 ? 2 : 1]].headImgPath;
                iconkey = "sprite_icon" + path;
                sp = ResourceManager.S.GetNewResources(iconkey, path) as Sprite;
                if (sp != null)
                {
                    ResourceManager.S.DeleteResources<Sprite>(_iconsAIAnim._icon2Key, _iconsAIAnim._icon2.sprite);
                    _iconsAIAnim._icon2.sprite = sp;
                    _iconsAIAnim._icon2Key = iconkey;
                }
                yield return 1;
            }
            else
                _iconsAIAnim._icon2.transform.parent.gameObject.SetActive(false);
        }
        else
            _iconsAIAnim.gameObject.SetActive(false);
    }
    bool AdjustEndPos()
    {
        return false;
    }
    /// <summary>
    /// cusObj must be a BasePlayer and isIn must parse as a bool. The effect is placed at the
    /// player's screen position and switched off, then switched on only when isIn is true, which
    /// restarts the particles.
    /// </summary>
    private void RoleEnterEff(string isIn, object cusObj = null)
    {
        if (base.gameObject != null && !base.gameObject.activeSelf)
            return;
        BasePlayer bp = cusObj as BasePlayer;
        GameObject obj = _playerEnterEff;
        if (bp.isAi)
            obj = _playerAIEnterEff;
        if (obj != null)
        {
            obj.transform.localPosition = Camera.main.WorldToScreenPoint(bp.transform.position);
            obj.transform.localPosition *= GameManager.S.ScreenScale;
            obj.transform.localPosition -= Vector3.up * UIManager.S._deltaPosY;
            obj.SetActive(false);
            if (bool.Parse(isIn))
                obj.SetActive(true);
        }
    }
    /// <summary>
    /// Icons load in a coroutine while ShowRound runs at once with an empty string, which selects
    /// the both-sides path.
    /// </summary>
    private void EnterOver(string round, object cusObj = null)
    {
        if (!base.gameObject.activeSelf)
            return;
        StartCoroutine(UpdatePlayerIcons());
        ShowRound(string.Empty, null);
    }
    /// <summary>
    /// fillAcount is the remaining fraction of the round, and -1 ends the countdown by sliding the
    /// top bar up. While the bar is away from Y 0, it is snapped to 90 and slides in after 0.5 s,
    /// then toggles the logic round off and on. With num 0.5 and TIME_PERROUND 20, the text reads
    /// "10" because the cast truncates.
    /// </summary>
    private void ShowCountDown(string fillAcount, object obj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        float num = float.Parse(fillAcount);

        if (num == -1)
        {
            GameManager.S.UpdateLogicRound(false);
            _topRoot.DOKill();
            _topRoot.DOLocalMoveY(90, 0.15f);
            return;
        }
        if (_topRoot.localPosition.y != 0)
        {
            _topRoot.localPosition = Vector3.up * 90.0f;
            _topRoot.DOKill();
            _topRoot.DOLocalMoveY(0.0f, 0.15f).SetDelay(0.5f).OnComplete(() =>
            {
                GameManager.S.UpdateLogicRound(false);
                GameManager.S.UpdateLogicRound(true);
            });
        }
        if (obj != null)
        {
            int i = (int)obj;
            // Only integer values 0 to 3 reach the last-seconds tip. Other values are ignored, and
            // obj must be a boxed int.
            if(i<=3 && i>=0)
            {
                timetip.showNum(i);
            }
        }
        _countDownT.fillAmount = num;
        _countDownTxt.text = string.Empty + (int)(num * GameManager.S.TIME_PERROUND);
    }

    /// <summary>
    /// The tip becomes visible on the first call and then only its text changes. Only Reset hides
    /// it again.
    /// </summary>
    private void ShowRampageTime(string tip, object cusObj)
    {
        if(!_tipEff.gameObject.activeSelf)
        {
            _tipEff.gameObject.SetActive(true);
        }
        _tipEff.text = tip;
    }

    /// <summary>
    /// Behavior depends on roundCount after the increment and on whether isAI is empty. The first
    /// call with an empty string plays both card intros, and the player's intro ends in ReadyGo. A
    /// later call with an empty string resets both aims, moves both cards and hooks
    /// CreateDoublePlayer. A later call with "True" or "False" handles only that side and hooks
    /// CreateOnePlayer. A non-empty first call only resets the tip and counts.
    /// </summary>
    private void ShowRound(string isAI, object cusObj = null)
    {
        if (!base.gameObject.activeSelf)
            return;
        timetip.Reset();
        roundCount++;
        bool isNullVal = string.IsNullOrEmpty(isAI);
        if (roundCount > 1 && !isNullVal)
        {
            bool isA = bool.Parse(isAI);
            if (isA)
            {
                _iconsAIAnim.SecondMovePos();
                _iconsAIAnim.CreatePlayerLogic += CreateOnePlayer;
                AllPointReset();
            }
            else
            {
                AllPointReset();
                PointPathReset();
                _iconsAnim.SecondMovePos();
                _iconsAnim.CreatePlayerLogic += CreateOnePlayer;
            }
            return;
        }
        else
        {
            if (isNullVal)
            {
                Debuger._i("_回合:" + roundCount);
                if (roundCount > 1)
                {
                    AllPointReset();
                    PointPathReset();
                    _iconsAIAnim.SecondMovePos();
                    _iconsAnim.SecondMovePos();
                    _iconsAnim.CreatePlayerLogic += CreateDoublePlayer;
                }
                else
                {
                    _iconsAIAnim.GameStartCardShow(_delayEnter);
                    _iconsAnim.GameStartCardShow(_delayEnter, ReadyGo);
                }
            }
         
        }
       
        
    }
    /// <summary>
    /// bool.ToString gives "True" or "False", which the receivers can read back with bool.Parse.
    /// </summary>
    void CreateOnePlayer(bool isAi)
    {
        EventManager.S.dispatchEvent("PlayerDeadAfterCreate", isAi.ToString(), null);
    }
    void CreateDoublePlayer(bool isAi)
    {
        EventManager.S.dispatchEvent("AllDeadAfterCreate", isAi.ToString(),null);
    }
    /// <summary>
    /// Plays the intro once on track 0 and attaches the completion handler to that specific track
    /// entry.
    /// </summary>
    private void ReadyGo()
    {
        _readyGo.gameObject.SetActive(true);
        _readyGo.state.SetAnimation(0, "123", false);
        _readyGo.state.GetCurrent(0).Complete += ReadyGoDis;
    }
    /// <summary>
    /// The handler detaches itself so it runs once. Setting _isStartAttack here is what lets Update
    /// start handling aim input, and then the fight-start event is sent.
    /// </summary>
    void ReadyGoDis(TrackEntry trackEntry)
    {
        _readyGo.gameObject.SetActive(false);
        trackEntry.Complete -= ReadyGoDis;
        GameManager.S._isStartAttack = true;
        EventManager.S.dispatchEvent("KEY_START_FIGHT", null);
    }
    /// <summary>
    /// collisionPos must be a boxed Vector3 in world space, and _flipEff must already exist from
    /// LoadEffectParticle. Toggling it off and on restarts the effect at the new spot.
    /// </summary>
    private void ShowFlipEff(string str, object collisionPos = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        Vector3 targetPos = (Vector3)collisionPos;
        _flipEff.transform.localPosition = Camera.main.WorldToScreenPoint(targetPos) * GameManager.S.ScreenScale;
        _flipEff.transform.localPosition -= Vector3.up * UIManager.S._deltaPosY;
        _flipEff.SetActive(false);
        _flipEff.SetActive(true);
    }
    /// <summary>
    /// Each crit creates a new clone of the template next to it. bs.v3 is used as a HUD position
    /// that needs only the _deltaPosY shift, and Init receives the whole struct.
    /// </summary>
    private void ShowCrit(string multiple, object cusObj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        BloodStruct bs = (BloodStruct)cusObj;
        BloodEffect be = GameObject.Instantiate<BloodEffect>(_bloodEff);
        be.gameObject.SetActive(true);
        be.transform.SetParent(_bloodEff.transform.parent);
        be.transform.localPosition = bs.v3 - Vector3.up * UIManager.S._deltaPosY;
        be.Init(bs);
    }
    private void ShowCombo(string comboNum, object cusObj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        int num = int.Parse(comboNum);
        if (num == 1)
        {
            if (_comboAni.gameObject.activeSelf)
                _comboAni.gameObject.SetActive(false);
            return;
        }
        if (!_comboAni.gameObject.activeSelf)
            _comboAni.gameObject.SetActive(true);
        if (num == 0)
        {
            _comboAni.state.SetAnimation(0, "miss", false);
            return;
        }
        _comboAni.state.SetAnimation(0, "combo", false);
    }
    /// <summary>
    /// A value below 1 clears the combo display. A value of 1 shows it with a pulse. Larger values
    /// light the first min(num, knife count) knives, and only newly lit knives pop from scale 2 to
    /// 1. With 5 knives, num 3 lights knives 0 to 2, and num 5 lights all of them and swaps to the
    /// full-combo icon with another pulse.
    /// </summary>
    private void ShowCombo1(string comboNum, object cusObj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        int num = int.Parse(comboNum);
        if (num < 1)
        {
            for (int i = 0; i < _cbKnifes.Length; ++i)
                _cbKnifes[i].SetActive(false);
            _comboGold[1].SetActive(false);
            _comboGold[0].SetActive(true);
            _comboObj.gameObject.SetActive(false);
            return;
        }
        if (num == 1)
        {
            _comboObj.gameObject.SetActive(true);
            _comboGold[0].transform.parent.DOScale(Vector3.one * 1.5f, 0.1f).OnComplete(() =>
            {
                _comboGold[0].transform.parent.DOScale(Vector3.one, 0.2f);
            });
        }
        int max = _cbKnifes.Length;
        int min = Math.Min(max, num);
        for (int i = 0; i < min; ++i)
        {
            if (!_cbKnifes[i].activeSelf)
            {
                _cbKnifes[i].SetActive(true);
                _cbKnifes[i].transform.localScale = Vector3.one * 2.0f;
                _cbKnifes[i].transform.DOScale(1.0f, 0.1f);
            }
        }
        if (num >= max)
        {
            _comboGold[1].SetActive(true);
            _comboGold[0].SetActive(false);
            _comboGold[0].transform.parent.DOScale(Vector3.one * 1.5f, 0.1f).OnComplete(() =>
            {
                _comboGold[0].transform.parent.DOScale(Vector3.one, 0.2f);
            });
        }
    }
    void ComboDissappear(TrackEntry trackEntry)
    {
        _comboAni.state.GetCurrent(0).Complete -= ComboDissappear;
    }
    /// <summary>
    /// Per index exactly one of the two images is enabled: red images when isRed is true, normal
    /// dots otherwise. The stored flag also controls whether release leaves a path trail.
    /// </summary>
    private void ChangeColor(string isRed, object cusObj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        bool isRedMe = bool.Parse(isRed);
        _isRed = isRedMe;
        int count = _pointAngle.Length;
        bool isRedCurrent = isRedMe;
        for (int i = 0; i < count; ++i)
        {
            _cdAngle[i].enabled = isRedCurrent;
            _pointAngle[i].enabled = !isRedCurrent;
        }
    }
    /// <summary>
    /// cusObj must be a BasePlayer. Its side selects the normal bar, which is forced visible while
    /// the special set is hidden. At full HP (percent &gt;= 1) the level label is refreshed before
    /// the fill is applied.
    /// </summary>
    private void PlayerHpUpateCall(string percent, object cusObj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        BasePlayer p = cusObj as BasePlayer;
        DynamicHp hp = _playerHp;
        if (p.isAi)
        {
            hp = _playerAIHp;
            if (!_normalAiHp.activeSelf)
                _normalAiHp.SetActive(true);
            if (_specialAiHp.activeSelf)
                _specialAiHp.SetActive(false);
        }
        else
        {
            if (!_normalHp.activeSelf)
                _normalHp.SetActive(true);
            if (_specialHp.activeSelf)
                _specialHp.SetActive(false);
        }
        float f = float.Parse(percent);
        if (f >= 1.0f)
        {
            if (p.isAi)
                _playerAIHp.lv.text = "lv" + p.GetRoleLV();
            else
                _playerHp.lv.text = "lv" + p.GetRoleLV();
        }
        SetHp(hp, f, p.isAi);
    }
    /// <summary>
    /// Pairs list bars with underscore-separated keys in reverse. For "a_b_c" with three bars, bar
    /// 0 gets "c", bar 1 gets "b" and bar 2 gets "a". The list must not have more bars than keys,
    /// or the index goes negative. An existing key keeps its first bar, but every bar is refilled
    /// to 1.
    /// </summary>
    void SetPlayerHpHashId(string keyValues, object cusObj = null)
    {
        BasePlayer bp = cusObj as BasePlayer;
        Dictionary<string, DynamicHp> hpT = _playerHp_Sp;
        List<DynamicHp> hpL = _playerHpLt_Sp;
        if (bp.isAi)
        {
            hpT = _playerAiHp_Sp;
            hpL = _playerAiHpLt_Sp;
        }
        string[] tempKeys = keyValues.Split('_');
        int i = tempKeys.Length - 1;
        if (hpT == null)
            hpT = new Dictionary<string, DynamicHp>();
        foreach(DynamicHp elem in hpL)
        {
            elem.hp.fillAmount = 1;
            if(!hpT.ContainsKey(tempKeys[i]))
            {
                hpT.Add(tempKeys[i], elem);
            }
            i--;
        }
        // A newly created dictionary is stored only if the field was null. Otherwise the existing
        // one was already updated in place.
        if(bp.isAi)
        {
            if (_playerAiHp_Sp == null)
                _playerAiHp_Sp = hpT;
        }
        else
        {
            if (_playerHp_Sp == null)
                _playerHp_Sp = hpT;
        }
    }
    /// <summary>
    /// Looks up the player's bar by the string of GetHashCode, so a key missing from the
    /// "hp_id_reset" setup throws. Showing the special set hides the normal bar for that side.
    /// </summary>
    private void SpecialPlayerHpUpateCall(string percent, object cusObj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        BasePlayer p = cusObj as BasePlayer;
        Dictionary<string, DynamicHp> hpT = _playerHp_Sp;
        float f = float.Parse(percent);
        string keyTT = p.GetHashCode().ToString();
        if(p.isAi)
        {
            hpT = _playerAiHp_Sp;
            if (!_specialAiHp.activeSelf)
                _specialAiHp.SetActive(true);
            if (_normalAiHp.activeSelf)
                _normalAiHp.SetActive(false);
        }
        else
        {
            if (!_specialHp.activeSelf)
                _specialHp.SetActive(true);
            if (_normalHp.activeSelf)
                _normalHp.SetActive(false);
        }
        if (f >= 1.0f)
        {
            hpT[keyTT].lv.text = "lv" + p.GetRoleLV();
        }
        SetHp(hpT[keyTT], f, p.isAi);
    }
    /// <summary>
    /// A negative value is logged and clamped to 0. The front fill jumps straight to the new value,
    /// while the overlay tweens to it over 0.5 s after a 0.08 s delay. For a drop from 0.8 to 0.5,
    /// the front shows 0.5 at once and the overlay trails down. DOKill restarts the trail from its
    /// current fill on rapid hits.
    /// </summary>
    private void SetHp(DynamicHp hp, float addV, bool isAi)
    {
        if(addV<0)
        {
            Debuger._i("血值_:" + addV);
            addV = 0;
        }
        if (!hp.dynamicHp.enabled)
        {
            hp.dynamicHp.enabled = true;
        }
        hp.dynamicHp.DOKill();
        hp.dynamicHp.DOFillAmount(addV, 0.5f).SetDelay(0.08f);
        hp.hp.fillAmount = addV;
    }
    /// <summary>
    /// Reset runs first because it clears _isOver. The game-over panel opens before the result
    /// event is sent with this controller as its object.
    /// </summary>
    private void SetGameOver(string isWin, object cusObj = null)
    {
        if (base.gameObject == null || !base.gameObject.activeSelf)
            return;
        Reset();
        _isOver = true;
        GameManager.S.SetAliveRoleNum(GameManager.S._player != null ? 1 + GameManager.S._playerID.Count : 0);//防止对没被消除的状态栏进行更新检测，只有当前对象生成才刷新活着的角色数量
        UIManager.S.PushPanel(UIPanelType.GameOverPanel);
        EventManager.S.dispatchEvent("gameWinOrNot", GameManager.S.gameOverState, this);
    }
    /// <summary>
    /// Scales the dots by drag length. For example, with a point size of 32, a length of 96 gives 3
    /// and a scale of 3/7.5 = 0.4, while a length of 300 caps at 6 and gives 0.8. Drags of 10 units
    /// or less draw nothing.
    /// </summary>
    private void DrawPowerAngleLine()
    {
        try
        {
            if (_endPos == _startPos)
                return;
            Vector3 temp = _endPos - _startPos;
            if (temp.magnitude > 10.0f)
            {
                float num = temp.magnitude / _pointSize;
                Vector3 pointScale = (num > 6.0f ? 6.0f : num) / 7.5f * Vector3.one;
                Vector3 startPointT = Camera.main.WorldToScreenPoint(GameManager.S._weaponsPlayRoot.position) * GameManager.S.ScreenScale;
                startPointT -= Vector3.up * UIManager.S._deltaPosY;
                float angleUp = 0.0f;
                // Computes the angle in degrees from the arctangent of y/x, adding 180 when the
                // drag goes left. For example, (-10, 10) gives -45 + 180 = 135. A purely vertical
                // drag is always 90.
                if (temp.x == 0.0f)
                    angleUp = 90.0f;
                else
                {
                    angleUp = temp.y / temp.x;
                    angleUp = Mathf.Atan(angleUp) * 180.0f / Mathf.PI;
                }
                if (_endPos.x < _startPos.x)
                    angleUp += 180.0f;
                // The dots start at the weapon root's screen position and step along the drag
                // vector in sixths, so dot 6 lands at start + drag. The last dot is enlarged 1.3x.
                for (int i = 0; i < 7; ++i)
                {
                    _pointAngle[i].transform.localPosition = startPointT + temp * i / 6.0f;
                    _pointAngle[i].transform.localScale = pointScale;
                }
                _pointAngle[6].transform.localScale = pointScale * 1.3f;
                ShowAnglePower((int)angleUp, (int)temp.magnitude);
            }
        }
        catch (System.Exception e)
        {
            Debuger._i(e.ToString());
        }
    }
    /// <summary>
    /// Both arguments are ignored, and the angle panel is only hidden.
    /// </summary>
    private void ShowAnglePower(int angle, int power)
    {
        _angleRoot.SetActive(false);
    }
    /// <summary>
    /// Parks every dot at -100 and disables its red image. The path points are left alone, so the
    /// trail from the last release stays visible until PointPathReset runs.
    /// </summary>
    private void AllPointReset()
    {
        int count = _pointAngle.Length;
        Vector3 temp = -100 * Vector3.one;
        for (int i = 0; i < count; ++i)
        {
            _pointAngle[i].transform.localPosition = temp;
            if (_cdAngle[i] != null)
                _cdAngle[i].enabled = false;
        }
        ShowAnglePower(0, 0);
        _angleRoot.SetActive(false);
        _angleTextShow.text = string.Empty;
    }
    void PointPathReset()
    {
        int count = _pathPoint.Length;
        Vector3 temp = -100 * Vector3.one;
        for (int i = 0; i < count; ++i)
            _pathPoint[i].localPosition = temp;
    }

    /// <summary>
    /// isAi must parse as a bool and cusObj must be non-null, since its string replaces that side's
    /// level label on the normal bar.
    /// </summary>
    void UpdateBalloonScore(string isAi, object cusObj = null)
    {
        if(bool.Parse(isAi))
        {
            _playerAIHp.lv.text = cusObj.ToString();
        }
        else
        {

            _playerHp.lv.text = cusObj.ToString();
        }
    }
}
