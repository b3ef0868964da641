/*
 * Runs one battle between a player side and an AI side. It builds characters and their weapons
 * from two queues of role IDs, counts each round down, turns mouse swipes into input and decides
 * win, draw or fail. Start registers the event handlers that drive play: EnterStart takes the two
 * queues, resets state and lets ComingEffect place the first pair and start the clock. Each death
 * either brings on the next queued ID or ends the game through GameOver. Update runs _UpdateLogic
 * and reads input only while the game is neither over nor paused and _isStartAttack is set, and
 * the static S lets other code reach the live instance.
 */
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using DG.Tweening;
using Debugger;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValmeVia.Framework.Res;

public class GameManager : MonoBehaviour
{
    #region 变量
    /// <summary>
    /// Assigned to this in Awake, unconditionally, so a later instance's Awake would replace it.
    /// </summary>
    public static GameManager S;
    public CameraShake _camera;
    [HideInInspector]
    // 我方玩家ID 剩余的玩家ID
    public List<int> _playerID;
    [HideInInspector]
    //敌方玩家ID 剩余的玩家ID
    public List<int> _playerAIID;

    //加快武器回收
    public static int _listCount = 1;
    /// <summary>
    /// Same limit as _listCount, applied to _cutterAiList.
    /// </summary>
    public static int _listCountAi = 1;

    //ai的成长等级
    private List<int> _lvAIID;
    /// <summary>
    /// Taken from the AiMatch in CalclateAiLevel and passed to GetMatchAction for every AI built
    /// afterwards. ResetData returns it to 0.
    /// </summary>
    private int _actionDelta;

    [HeaderAttribute("DifferentRoot")]
    public GameObject _bulletPrefab;

    //while the player dead, show
    private GameObject _playerTomb;

    [SerializeField ]//[打架的特效]
    private Transform _fightFire;
    [SerializeField ]//[玩家位置]
    public Transform _playerRoot;
    [SerializeField ]//[AI位置]
    public Transform _aiRoot;
    [SerializeField]
    private Transform _weaponsRoot;
    [SerializeField]
    public Transform _weaponsPlayRoot;
    [SerializeField]
    public Transform _weaponsAIRoot;
    [SerializeField]
    private Transform _coinRoot;
    [SerializeField]
    private GameObject _coinPrefab;
    [HideInInspector]
    public BasePlayer _player;
    [HideInInspector]
    public BasePlayer _playerAI;

    /// <summary>
    /// Weapon templates cached by weapon id, created lazily by GetWeapon. CreatePlayerWeapon copies
    /// from these templates.
    /// </summary>
    public Dictionary<int, WeaponKnife3D> _weaponList;
    // 回收武器
    private List<WeaponKnife3D> _cutterList;
    private List<WeaponKnife3D> _cutterAiList;

    private Vector3 _startPos; //手指点下的位置
    private Vector3 _endPos;  //手指移动后的位置

    /// <summary>
    /// Only STATE_STAND lets Update read input. ResetEffect sets STATE_COMINGOUT and ComingEffect
    /// sets STATE_STAND.
    /// </summary>
    private ObjState _state;//自身状态

    [HideInInspector]
    public bool _isGameOver;
    [HideInInspector]
    public bool _isGamePause;

    //回合逻辑
    public Action _UpdateLogic;
    /// <summary>
    /// Called by UpdateRound on every PVP frame inside rampage time once the fire effect is active,
    /// with the damage value for that phase.
    /// </summary>
    public Action<int, bool> _RampageLogic;

    //手指按下,手指移动,手指抬起,的委托
    public Action _ClickDownAction;
    /// <summary>
    /// Receives the press and release positions in screen pixels, only when the swipe is longer
    /// than 60 pixels.
    /// </summary>
    public Action<Vector3, Vector3> _ClickUpAction;

    //表示是否开始等待刀的旋转
    [HideInInspector]
    public bool _isStartAttack = false;

    /// <summary>
    /// Seconds left in the round. It starts at TIME_PERROUND and drops by Time.deltaTime in
    /// UpdateRound, or by the wall-clock time of a background pause.
    /// </summary>
    public float _leftTime;
    /// <summary>
    /// Selects between PVP and DianJu in root placement, timers, rampage behaviour, AI levels and
    /// music.
    /// </summary>
    public GameMode gamemode;
    public bool isCameraFollow;
    /// <summary>
    /// Statistics for the current match. ResetData clears it, the Add and Set methods fill it, and
    /// GetBattleData hands it out.
    /// </summary>
    private BattleData battleData = new BattleData();

    /// <summary>
    /// 1334 divided by the screen width in pixels: a 667-pixel-wide screen gives 2, and a
    /// 1334-pixel-wide screen gives 1.
    /// </summary>
    public float ScreenScale; //比例
    /// <summary>
    /// The timer and damage fields below are defaults only. ComingEffect overwrites them from
    /// ConfigManager when each match starts.
    /// </summary>
    public int TIME_PERROUND = 150;
    public int TIME_RAMPAGE = 60;
    /// <summary>
    /// Once _leftTime is at or below this, rampage damage switches from RAMPAGE_DMG to
    /// RAMPAGE_LAST_DMG.
    /// </summary>
    public int TIME_RAMPAGE_LAST = 10;

    public int RAMPAGE_DMG = 10;
    public int RAMPAGE_LAST_DMG = 10;

    /// <summary>
    /// Set back to true whenever the clock stands exactly at TIME_PERROUND. BeforeTimeUpdateLogic
    /// acts only while it is true.
    /// </summary>
    private bool _isDraw = true;//平局

    [HideInInspector]
    public bool notShowGuide = true;
    [HideInInspector]
    public bool needGuide = false;
    [HideInInspector]
    public bool needSecondGuide = false;

    [HideInInspector]
    public bool needShowAds = true;
    #endregion
    /// <summary>
    /// Unity runs every Awake before any Start, so S is already set when other components' Start
    /// methods run.
    /// </summary>
    private void Awake() {

        S = this;
        ScreenScale = 1334f / Screen.width;
    }

    // Use this for initialization
    void Start()
    {
        // Runs before the listeners are added, so flags, cutter lists and the clock are valid
        // before the first event arrives.
        ResetData();
        // Each handler takes (string, object), and OnDestroy removes every one of these
        // registrations.
        EventManager.S.addEventListener("aiDead", AIDeadCall);
        EventManager.S.addEventListener("enterStart", EnterStart);
        EventManager.S.addEventListener("PlayerDeadAfterCreate", AfterEffCreatePlayer);
        EventManager.S.addEventListener("AllDeadAfterCreate", AfterEffCreateDoublePlayer);
        EventManager.S.addEventListener("KEY_BALLOON_POS_CHANGE", MoveWeaponPos);
        EventManager.S.addEventListener("rampageTime1", ShowFireFight);

		EventManager.S.addEventListener ("open_say", OpenSay);
		EventManager.S.addEventListener ("close_say", CloseSay);
        //push 首页
        UIManager.S.PushPanel(UIPanelType.MenuPanel, false, false);

        // CreatePlayers reads map info from MapManager, so the component must exist before the
        // first "enterStart".
        gameObject.AddComponent<MapManager>();
        ProtoManager.Instance.Init();
        // The coroutine creates the tomb, bullet and fire effects on separate frames instead of
        // all during Start.
        StartCoroutine(LoadEffParticle());

		UnityEngine.Object ads = Instantiate (Resources.Load<GameObject> ("Prefabs/ads"));
        //debug
        Debug.logger.logEnabled = false;
        gameObject.AddComponent<ShowLog>();
		PPManager.SendGAOnce ("ga_enter_game") ;
		PPManager.SendGAOnceToday ("ga_enter_game_today") ;

    }

    private void Update()
    {
        // Game-over and pause checks come first, so neither the round clock nor input advances
        // while either flag is set.
        if (_isGameOver || _isGamePause)
        {
            //如果游戏已经结束【刷新logic不动了】
            return;
        }
        if (!_isStartAttack)
        {
            return;
        }
        if (_UpdateLogic != null)
        {
            // Runs before the _state check, so the clock keeps moving even when input is blocked.
            _UpdateLogic();
        }

        if (_state != ObjState.STATE_STAND)
        {
            return;
        }

        // On the press frame the GetMouseButton branch is skipped, so _endPos first updates on the
        // following frame.
        if (Input.GetMouseButtonDown(0))  // 手指按下
        {            
            _startPos = Input.mousePosition;

            if (_ClickDownAction != null)
            {
                _ClickDownAction();
            }
        }
        else if (Input.GetMouseButton(0))
        {
            _endPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0)) // 手指抬起
        {
            _endPos = Input.mousePosition;
            // For a press at (100,200) and release at (150,240), the distance is about 64, which
            // counts as a swipe. A release at (130,220) is about 36 away and is ignored.
            if (Vector3.Distance(_startPos, _endPos) > 60)
            {
                if (_ClickUpAction != null)
                {
                    _ClickUpAction(_startPos, _endPos);
                }
            }
        }
    }

    //销毁单例的时候 清理掉所有的武器和List
    void OnDestroy()
    {
        // Both lists are recycled with destroy set, which removes every tracked weapon before the
        // lists are dropped.
        RecycleCutter(_cutterList, true);
        RecycleCutter(_cutterAiList, true);
        _cutterList = null;
        _cutterAiList = null;

        _playerID = null;
        _playerAIID = null;
        _lvAIID = null;

        // Each removal must name the same event and handler that Start registered, otherwise the
        // handler stays attached.
        _UpdateLogic -= UpdateRound;
        EventManager.S.removeEventListener("aiDead", AIDeadCall);
        EventManager.S.removeEventListener("enterStart", EnterStart);
        EventManager.S.removeEventListener("rampageTime1", ShowFireFight);
        EventManager.S.removeEventListener("PlayerDeadAfterCreate", AfterEffCreatePlayer);
        EventManager.S.removeEventListener("AllDeadAfterCreate", AfterEffCreateDoublePlayer);
        EventManager.S.removeEventListener("KEY_BALLOON_POS_CHANGE", MoveWeaponPos);
        EventManager.S.removeEventListener("open_say", OpenSay);
        EventManager.S.removeEventListener("close_say", CloseSay);

        _ClickUpAction = null;

        _UpdateLogic = null;
        _ClickDownAction = null;
        if (_playerTomb != null)
        {
            Destroy(_playerTomb);
            _playerTomb = null;
        }

        PathologicalGames.PoolManager.Pools.DestroyAll();

        //清理掉缓存在资源管理器中的东西
        ValmeVia.Framework.Res.ResourceManager.S.DeleteAllResources(true);

    }

    private float _pauseTime; 
    /// <summary>
    /// Saves real time when the app goes to the background. On return it takes that span off the
    /// clock and replays the AI's attacks on the player.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // Skipped during an OpenSay pause, so that time costs nothing and no stored _pauseTime is
        // used.
        if (_isGamePause)
            return;
        if (pause)
        {
            _pauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            // The catch-up runs only once the clock has moved below its full value. If the
            // subtraction takes _leftTime under 0, the next UpdateRound ends the match by timeout.
            if (_leftTime < TIME_PERROUND)
            {
                float detalTime = Time.realtimeSinceStartup - _pauseTime;
                _leftTime = _leftTime - detalTime;
                //攻击对方 扣除对方血量
                if (_playerAI != null && _playerAI.objS != ObjState.STATE_DEAD
                    && _player != null && _player.objS != ObjState.STATE_DEAD)
                {
                    // A resume replays the AI's attacks for the paused span. With a 5 s pause and
                    // an atkCD of 0.5 there are 10 attacks, and the loop below runs 10 times.
                    int attackNum = (int)(detalTime / _playerAI._prop.atkCD);
                    int attactHurt = 0;
                    // Chance in percent that one replayed attack hits. Random.Range(0, 100)
                    // returns 0 to 99, so a value of 30 hits about 30 times in 100.
                    int precent = _playerAI._actionProp.injuryBase + _playerAI._selfProp.injuryExtra;
                    while (attackNum > 0)
                    {
                        attactHurt += UnityEngine.Random.Range(0, 100) < precent ? 1 : 0;
                        attackNum--;
                    }
                    // Damage is hits times curDmg. For example, 3 hits with curDmg 20 call
                    // AddHP(-60).
                    _player.AddHP(-attactHurt * _playerAI._selfProp.curDmg);
                }
            }
        }
    }

	/// <summary>
	/// Only sets _isGamePause, which stops Update, UpdateRound and the background catch-up until
	/// CloseSay.
	/// </summary>
	private void OpenSay(string isAi, object cusObj = null){
		_isGamePause = true;
	}

	private void CloseSay(string isAi, object cusObj = null){
		_isGamePause = false;
	}
    #region 演示特效相关

    /// <summary>
    /// 移动武器位置
    /// </summary>
    /// <param name="isAi"></param>
    /// <param name="cusObj"></param>
    private void MoveWeaponPos(string isAi, object cusObj = null)
    {
        float bornX = (float)cusObj;

        if (bool.Parse(isAi))
        {
            // DOKill stops a move that is still running, so rapid position changes restart the
            // tween rather than stacking it.
            _weaponsAIRoot.DOKill();
            // The AI weapon root goes to bornX + weaponOffsetX and the player's to bornX -
            // weaponOffsetX, each over 0.2 s. With bornX 3 and an offset of 1, that is 4 and 2.
            _weaponsAIRoot.DOLocalMoveX(bornX + ConstantSet.weaponOffsetX, 0.2f).OnComplete(() =>
            {
                _weaponsAIRoot.DOKill();
            });
        }
        else
        {
            _weaponsPlayRoot.DOKill();
            _weaponsPlayRoot.DOLocalMoveX(bornX - ConstantSet.weaponOffsetX, 0.2f).OnComplete(() =>
            {
                _weaponsPlayRoot.DOKill();
            });
        }

    }

    private void ShowFireFight(string cusType, object cusObj)
    {
        // cusObj must be a boxed bool. True shows the fire effect and plays the fire sound on
        // every call, and false hides it.
        bool isShow = (bool)cusObj;
        if (isShow)
        {
            if (!_fightFire.gameObject.activeSelf)
            {
                _fightFire.gameObject.SetActive(true);
            }
            AudioManager.S.PlayAudio("audio_fire");
        }
        else
        {
            _fightFire.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 加载打架的墓碑
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadEffParticle()
    {

        // Unity treats a yielded number like any other plain value, so each of these yields waits
        // one frame rather than that many frames or seconds.
        yield return 3;
        //tombStonePre Prefabs/
        if (_playerTomb == null)
        {
            // Skipped when the tomb already exists, so running this again does not duplicate it.
            _playerTomb = Instantiate(Resources.Load<GameObject>("Prefabs/particles/tombStone"));
            _playerTomb.transform.SetParent(transform);
            _playerTomb.transform.position = Vector3.zero;
            _playerTomb.SetActive(false);
        }
        yield return 1;
        if (_bulletPrefab == null)
        {
            _bulletPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/Weapons/WeaponBullet"));
            _bulletPrefab.transform.SetParent(transform);
            _bulletPrefab.transform.position = Vector3.zero;
            _bulletPrefab.SetActive(false);
        }
        yield return 1;
        // Fire effects are built only when _fightFire has no children. One goes to each root's
        // current world position, and the holder is then hidden until ShowFireFight.
        if (_fightFire.childCount < 1)
        {
            //creat eff
            Transform effL = Instantiate(Resources.Load<GameObject>("Prefabs/particles/fireEff")).transform;
            effL.SetParent(_fightFire);
            effL.position = _playerRoot.position;
            effL.localScale = Vector3.one;
            Transform effR = Instantiate(Resources.Load<GameObject>("Prefabs/particles/fireEff")).transform;
            effR.SetParent(_fightFire);
            effR.position = _aiRoot.position;
            effR.localScale = Vector3.one;
            _fightFire.gameObject.SetActive(false);
        }
    }

    #endregion
    //回到菜单
    public void BackToMenu()
    {
        EventManager.S.dispatchEvent("KEY_LEAVE_MAP");
        ClearAllWeapons();
        DestroyAllPlayers();
        _isGamePause = true;
        _playerTomb.SetActive(false);

        ResetEffect();
    }


    //回合时间走动
    private void UpdateRound()
    {

        // A clock still at its full value marks the round as not yet decided, which re-arms
        // _isDraw.
        if (_leftTime == TIME_PERROUND)
        {
            _isDraw = true;
        }

        if (_isGameOver || _isGamePause)
        {
            //如果游戏已经结束【刷新logic不动了】
            return;
        }
        // Holds the clock from before this frame's subtraction. DianJu uses it to fire "BBQ Time"
        // only on the frame the clock crosses TIME_RAMPAGE: from 30.01 to 29.99 with TIME_RAMPAGE
        // 30 it fires, and on the next frame 29.99 is not greater than 30.
        float tempTime = _leftTime;
        _leftTime -= Time.deltaTime;
        if (_leftTime >= 0)
        {
            // At 75.6 s left, intLeft is 75, giving 1 min and 15 s, and the value sent is 1*60+15
            // = 75 again. The first payload is the remaining fraction, 75.6/150 = 0.504.
            int intLeft = (int)_leftTime;
            int inMin = intLeft / 60;
            int inSecond = intLeft % 60;
			EventManager.S.dispatchEvent("countDown", (_leftTime / TIME_PERROUND).ToString(), inMin * 60 + inSecond);

            if (_leftTime <= TIME_RAMPAGE)
            { //小于60时 进入痛苦模式---启动痛苦模式的逻辑
                // In PVP without the guide, "rampageTime" is dispatched every frame until
                // _fightFire becomes active. From then on _RampageLogic runs every frame.
                if (gamemode == GameMode.PVP && !needGuide)
                {
                    if (!_fightFire.gameObject.activeSelf)
                        EventManager.S.dispatchEvent("rampageTime", "Rampage Time");
                    else if (_RampageLogic != null)
                    {
                        // With TIME_RAMPAGE 60 and TIME_RAMPAGE_LAST 10, 35 s left uses
                        // RAMPAGE_DMG, while exactly 10 s or less uses RAMPAGE_LAST_DMG.
                        if (_leftTime > TIME_RAMPAGE_LAST)
                            _RampageLogic(RAMPAGE_DMG, true);
                        else
                            _RampageLogic(RAMPAGE_LAST_DMG, true);
                    }
                }
                else if (gamemode == GameMode.DianJu && tempTime > TIME_RAMPAGE)
                    EventManager.S.dispatchEvent("rampageTime", "BBQ Time");
            }
        }
        else
        {
            // Runs once, because GameOver sets _isGameOver and UpdateRound returns early from then
            // on.
            AllTimeOutLogic();
        }

    }

    //回合时间到达时候执行的逻辑
    private void AllTimeOutLogic()
    {
        // A side's total is its queued IDs plus 1 if its on-field character is alive. Two queued
        // players with a dead one on the field (2) against one queued AI with a live one (2) is a
        // draw.
        int playerNum = _playerID.Count;
        int myNum = (_player != null) && _player.objS != ObjState.STATE_DEAD ? 1 : 0;
        int totalPlay = playerNum + myNum;

        int aiNum = _playerAIID.Count;
        int totalAi = aiNum + ((_playerAI != null) && (_playerAI.objS != ObjState.STATE_DEAD) ? 1 : 0);

        string gameOverState = "win";
        if (totalPlay > totalAi)
        {
            // The player wins on count: the AI character is destroyed and the player plays its win
            // state.
            _playerAI.DestroyPlayer(true);
            _playerAI = null;
            _player.SetState(ObjState.STATE_WIN);
        }
        else if (totalPlay == totalAi)
        {
            gameOverState = "draw";
            _player.SetState(ObjState.STATE_STAND);
        }
        else
        {
            _player.DestroyPlayer(true);
            _playerTomb.SetActive(true);
            _player = null;
            gameOverState = "fail";
        }
        this.gameOverState = gameOverState;

        EventManager.S.dispatchEvent("countDown", "-1");
        // The payload is "True" only for a win, so draw and fail both send "False". gameOverState
        // carries the three-way result.
        EventManager.S.dispatchEvent("gameOver", (totalPlay > totalAi).ToString());
        if (gameOverState == "fail")
        {
            // A draw plays the win sound, and only "fail" plays the fail sound.
            AudioManager.S.PlayAudio("audio_UI_fail");
        }
        else
        {
            AudioManager.S.PlayAudio("audio_UI_win");
        }
        GameOver();
    }

    //时间结束之前对玩家胜利状态的判定
    private void BeforeTimeUpdateLogic()
    {
        if (_player != null && _playerAI != null && _isDraw)
        {
            // Both sides having a queued character starts a fresh round with both characters
            // destroyed and a full clock. Otherwise the game ends: a win if only the player side
            // has one, a fail if only the AI side does, and a draw if neither.
            bool isPlayerNext = GetNextPlayerID(false) > 0;
            bool isAiNext = GetNextPlayerID(true) > 0;

            if (!isPlayerNext && !isAiNext)
            {
                _playerAI.DestroyPlayer(true);
                _playerAI = null;
                _player.SetState(ObjState.STATE_STAND);
            }
            if (isPlayerNext && isAiNext)
            {
                _playerAI.DestroyPlayer(true);
                _playerAI = null;
                _player.DestroyPlayer(true);
                _player = null;
                EventManager.S.dispatchEvent("round", "");
                ResetCountDownTime();
                InitCameraPos();
            }
            else
            {
                string gameOverState = "win";
                if (_playerAI != null)
                {
                    _playerAI.DestroyPlayer(true);
                    _playerAI = null;
                }
                if (!isAiNext && !isPlayerNext)
                {
                    gameOverState = "draw";
                }
                else if (isAiNext)
                {
                    _player.DestroyPlayer(true);
                    _player = null;
                    gameOverState = "fail";
                }
                this.gameOverState = gameOverState;

                EventManager.S.dispatchEvent("countDown", "-1");
                EventManager.S.dispatchEvent("gameOver", isPlayerNext.ToString());
                if (gameOverState == "fail")
                {
                    AudioManager.S.PlayAudio("audio_UI_fail");
                }
                else
                {
                    AudioManager.S.PlayAudio("audio_UI_win");
                }
                GameOver();
            }
        }

    }
    //重置倒计时
    private void ResetCountDownTime()
    {
        // Refilling the clock also makes the next UpdateRound set _isDraw again.
        _leftTime = TIME_PERROUND;
		EventManager.S.dispatchEvent("countDown", "1");
    }

    /// <summary>
    /// Holds "win", "draw" or "fail" and is set before "gameOver" is dispatched, so listeners can
    /// read it through GameManager.S.
    /// </summary>
    public string gameOverState;
    
    //设置战斗界面的逻辑
    public void UpdateLogicRound(bool isStart)
    {
        if (isStart)
        {
            // Every true call adds another copy of UpdateRound, so calls must alternate. Two true
            // calls in a row would move the clock twice per frame.
            _UpdateLogic += UpdateRound;
        }
        else
        {
            _UpdateLogic -= UpdateRound;
        }
    }

    private ValmeVia.Framework.PropertySet.AiMatch GetPlayerWinStateAI()
    {

        // Streak data decides whether the match is drawn from one stall above or below the stall
        // the cup count gives.
        int winNum = RecordDatas.S.GetConWins();
        int winNumDiff = 3;
        int failNum = RecordDatas.S.GetConFails();
        int failNumDiff = 3;

        StallProperty stall = DataManager.S.GetMatchStall(RecordDatas.S.GetCupNum());
        int stallId = stall.id;
        int maxLvOffsetMerge = 0;
        int stallLvMerge = 0;

        // Wins are checked first. With 5 wins the offset is 5-3-1 = 1 and the stall goes one up,
        // while 4 wins give offset 0 but still move the stall up. With 6 fails the offset is 3+1-6
        // = -2 and the stall goes one down.
        if (winNum > winNumDiff)
        {
            maxLvOffsetMerge = winNum - winNumDiff - 1;
            stallLvMerge = 1;
        }
        else if (failNum > failNumDiff)
        {
            maxLvOffsetMerge = failNumDiff + 1 - failNum;
            stallLvMerge = -1;
        }

        StallProperty stallNew = DataManager.S.GetStall(stallId + stallLvMerge);

        List<int> lvs = stallNew.lvAll;
        if (_lvAIID == null)
        {
            _lvAIID = new List<int>();
        }
        else
        {
            // Emptied here, before CalclateAiLevel refills it from the returned match.
            _lvAIID.Clear();
        }
        // A single entry is used as it is. With two or more, the value is drawn from lvs[1] to
        // lvs[0] inclusive, because the int Range excludes its maximum: [12, 8] gives 8 to 12.
        // lvAll must not be empty.
        int lvAll = lvs[0];
        if (lvs.Count > 1)
        {
            lvAll = UnityEngine.Random.Range(lvs[1], lvs[0] + 1);
        }
        AiMatch aimatch = new AiMatch(lvAll, maxLvOffsetMerge);
        Debuger._i("正常:" + stall.id + ", 匹配的ai " + stallNew.id + " 所有等级" + aimatch.lvsAll + " 行为差" + maxLvOffsetMerge);
        return aimatch;
    }

    private void EnterStart(string str, object obj = null)
    {
        // obj must be a TwoList. Its queues are installed before ResetData, and ComingEffect then
        // spawns the first pair and starts the clock.
        TwoList temp = (TwoList)obj;
        _playerID = temp.my;
        _playerAIID = temp.ai;
        ResetData();
        ComingEffect();
        if (gamemode == GameMode.DianJu)
        {
            AudioManager.S.PlayBgMusic("bg_fight", true);
        }
        else
        {
            AudioManager.S.PlayBgMusic("bg_gameLobby", true);
        }
    }

    //AI角色死亡之后的调用
    void AIDeadCall(string cusType, object cusObj = null)
    {
        // cusObj must be a BasePlayer. A kill is counted only when that character is an AI.
        BasePlayer objPlayer = cusObj as BasePlayer;
        bool isAi = objPlayer.isAi;
        if (isAi)
        {
            AddKillRoleNum(1);
        }
        // Attacks stop until AfterEffCreatePlayer builds the replacement and sets the flag again.
        _isStartAttack = false;
        bool isStillHasPlayer = GetNextPlayerID(isAi) > 0;
        if (isStillHasPlayer)
        {
            // The dead character is only hidden here. When CreateAIPlayer later replaces it, it
            // destroys the previous character on that side.
            objPlayer.gameObject.SetActive(false);
            EventManager.S.dispatchEvent("round", isAi.ToString());
            InitCameraPos();
        }
        else
        {
            objPlayer.DestroyPlayer(true);
            string gameOverState = "win";
            if (isAi)
                _player.SetState(ObjState.STATE_WIN);
            else
            {
                //tombStonePre Prefabs/
                gameOverState = "fail";
                _playerTomb.SetActive(true);
                _player = null;
            }
            this.gameOverState = gameOverState;
            EventManager.S.dispatchEvent("countDown", "-1");
            EventManager.S.dispatchEvent("gameOver", isAi.ToString());
            if (gameOverState == "fail")
            {
                AudioManager.S.PlayAudio("audio_UI_fail");
            }
            else
            {
                AudioManager.S.PlayAudio("audio_UI_win");
            }
            GameOver();
        }
    }

    //创建玩家角色 PlayerDeadAfterCreate
    void AfterEffCreatePlayer(string isAi, object cusObj = null)
    {
        // isAi is the side's bool text, parsed with bool.Parse, which throws on any other text.
        CreateAIPlayer(bool.Parse(isAi));
        _isStartAttack = true;
    }

    //创建双方玩家 AllDeadAfterCreate
    void AfterEffCreateDoublePlayer(string isAi, object cusObj = null)
    {
        // Builds the AI first, then the player, and only afterwards re-enables attacks.
        CreateAIPlayer(true);
        CreateAIPlayer(false);
        _isStartAttack = true;
    }

    #region 武器生成与管理 WeaponKnife3D
    /// <summary>
    /// 创建具体的武器
    /// </summary>
    /// <param name="play"></param>
    /// <returns></returns>
    public WeaponKnife3D CreatePlayerWeapon(BasePlayer play)
    {
        // GetWeapon returns null for an unknown weapon id, and the lines below would then throw.
        WeaponKnife3D weaponPrefab = GetWeapon(play._prop.weaponId);

        Transform[] trans = weaponPrefab.transform.GetComponentsInChildren<Transform>(true);
        //修改图层
        int _layer = play.gameObject.layer + 2;
        foreach (Transform tran in trans)
        {
            if (tran.gameObject.layer != ConstantSet.LAYER_SIMULATE)
            {
                tran.gameObject.layer = _layer;
            }
        }

        if (!play.isAi && play.ComboNum > play._prop.goldKnife)
        {
            Debuger._i("连击数大于goldKnife-----_变金刀吧!");
        }

        //生成武器
        WeaponKnife3D weaponSelf = weaponPrefab.CreateKnife();
        //放到武器父物体中，用于武器的购买
        if (play.isAi)
        {
            weaponSelf.transform.localScale = new Vector3(1, 1, 1);
            weaponSelf.transform.SetParent(_weaponsAIRoot);
        }
        else
        {
            weaponSelf.transform.localScale = new Vector3(-1, 1, 1);
            weaponSelf.transform.SetParent(_weaponsPlayRoot);
        }
        weaponSelf.transform.localPosition = new Vector3(0, weaponSelf.bornOffsetY, 0);
        return weaponSelf;
    }

    /// <summary>
    /// 获取武器的prefab模版
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public WeaponKnife3D GetWeapon(int id)
    {

        // The cache is created on first use. A miss falls through to CreateWeapon, which adds the
        // template.
        if (_weaponList == null)
        {
            _weaponList = new Dictionary<int, WeaponKnife3D>();
        }
        if (_weaponList.ContainsKey(id))
        {
            return _weaponList[id];
        }
        return CreateWeapon(id);
    }

    //创建武器模版
    private WeaponKnife3D CreateWeapon(int id)
    {
        // An unknown id logs and returns null without caching anything, so later calls try again.
        if (!DataManager._weaponPropertyList.ContainsKey(id))
        {
            Debuger._i("_不存在id= " + id + "的武器_");
            return null;
        }
        WeaponProperty prop = DataManager._weaponPropertyList[id];
        // The template is instantiated under _weaponsRoot with its transform reset, stored under
        // prop.id and then deactivated so it stays out of view.
        Transform swordrole = ((GameObject)Instantiate(Resources.Load(prop.prefabPath))).transform;
        swordrole.SetParent(_weaponsRoot);
        swordrole.localScale = Vector3.one;
        swordrole.localRotation = Quaternion.Euler(0, 0, 0);
        swordrole.localPosition = new Vector3(0, 0, 0);
        WeaponKnife3D newKnife = swordrole.GetComponent<WeaponKnife3D>();
        newKnife.InitProperty(prop);
        _weaponList.Add(prop.id, newKnife);
        swordrole.gameObject.SetActive(false);
        return newKnife;
    }
    #endregion
    #region 玩家管理

    //初始化 ai 和player的成长等级,不开金刀
    public void CalclateAiLevel(AiMatch aim)
    {

        int lvAll = aim.lvsAll;//所有
        int numAis = _playerAIID.Count;//ai数量
        if (gamemode == GameMode.PVP) //是否通关模式
        {
            int tempLvs = 0;
            float shuffleValue = 3.0f;
            // With lvAll 20 and 3 AIs, minLvs = ceil((20-6)/3) = 5 and maxLvs = (int)(5+3)+1 = 9,
            // so the draws range from 5 to 8.
            int minLvs = Mathf.CeilToInt((lvAll - shuffleValue * (numAis - 1)) / shuffleValue);
            int maxLvs = (int)(minLvs + shuffleValue) + 1;
            if (maxLvs > 11) maxLvs = 11;
            if (minLvs < 1) minLvs = 1;
            // Small totals override that range: lvAll 4 or less always yields 1, and lvAll 5 or 6
            // yields 1 or 2.
            if (lvAll <= 4)
            {
                maxLvs = 2;
                minLvs = 1;
            }
            else if (lvAll <= 6)
            {
                maxLvs = 3;
                minLvs = 1;
            }

            int lvTemp = 0;
            for (int i = 0; i < numAis - 1; i++)
            {
                // After a draw equal to minLvs, the next AI gets maxLvs-1, the highest value Range
                // can return. With the range 5 to 9, a 5 is followed by an 8.
                if (lvTemp == minLvs) lvTemp = maxLvs - 1;
                else
                {
                    lvTemp = UnityEngine.Random.Range(minLvs, maxLvs);
                }
                if (lvTemp > 10) lvTemp = 10;
                if (lvTemp < 1) lvTemp = 1;
                tempLvs += lvTemp;

                if (needGuide) lvTemp = 1;
                _lvAIID.Add(lvTemp);
            }
            // The last AI takes the remainder, clamped to 1 to 10. In the example, draws of 7 and
            // 5 leave 20-12 = 8, giving levels [7,5,8].
            lvTemp = lvAll - tempLvs;
            if (lvTemp > 10) lvTemp = 10;
            if (lvTemp < 1) lvTemp = 1;
            if (needGuide) lvTemp = 1;
            _lvAIID.Add(lvTemp);
        }
        else
        {
            for (int i = 0; i < numAis; i++)
            {
                // With 2 player IDs and 3 AIs, the levels are those of player 0, player 1 and
                // player 0 again. _playerID must not be empty.
                if (_playerID.Count > i)
                {
                    _lvAIID.Add(RecordDatas.S.GetRoleLevel(_playerID[i]));
                }
                else
                {
                    _lvAIID.Add(RecordDatas.S.GetRoleLevel(_playerID[0]));
                }
            }
        }

        _actionDelta = aim.matchDelta;
    }
    //精灵地位和武器base出过的地方
    /// <summary>
    /// 生成us
    /// </summary>
    void CreatePlayers()
    {
        //设置base的位置
        if (gamemode == GameMode.PVP)
        {
            // In PVP the roots mirror each other. With bornX 4 and an offset of 1, the characters
            // sit at -4 and 4 and the weapons at -5 and 5.
            _playerRoot.localPosition = new Vector3(-MapManager.S.mapInfo.bornX, 0, 0);
            _aiRoot.localPosition = new Vector3(MapManager.S.mapInfo.bornX, 0, 0);
            _weaponsPlayRoot.localPosition = new Vector3(-MapManager.S.mapInfo.bornX - ConstantSet.weaponOffsetX, 0, 0);
            _weaponsAIRoot.localPosition = new Vector3(MapManager.S.mapInfo.bornX + ConstantSet.weaponOffsetX, 0, 0);
        }
        else if (gamemode == GameMode.DianJu)
        {
            float bornX = MapManager.S.mapInfo.bornX;
            float offsetX = ConstantSet.weaponOffsetX;
            _playerRoot.localPosition = new Vector3(-bornX, 0, 0);
            // In DianJu the AI root sits at three times bornX. With bornX 4 and an offset of 1,
            // that is 12 for the AI and 13 for its weapons, with the player still at -4.
            _aiRoot.localPosition = new Vector3(bornX + bornX * 2, 0, 0);
            _weaponsPlayRoot.localPosition = new Vector3(-bornX - offsetX, 0, 0);
            _weaponsAIRoot.localPosition = new Vector3(bornX + bornX * 2 + offsetX, 0, 0);

        }


        //匹配Ailv
        CalclateAiLevel(GetPlayerWinStateAI());
        //创建角色
        BasePlayer[] tempPlay = ResourceManager.S.GetCachePlayer();
        // GetCachePlayer must return at least two characters: index 1 becomes the player and index
        // 0 the AI.
        _player = tempPlay[1];
        _playerAI =  tempPlay[0];
        
        _player._selfProp.curLv = RecordDatas.S.GetRoleLevel(_player._prop.id);
        _player.lvChangeUpdate();
        
        _playerAI._selfProp.curLv = _lvAIID[0];
        _playerAI.lvChangeUpdate();
        //创建武器刀
        _playerAI.CreatAction(_playerAI._weapon);
        _player.CreatAction(_player._weapon);
        
        _player.gameObject.SetActive(true);
        _playerAI.gameObject.SetActive(true);

        // The IDs of the characters just placed are dropped, so both queues hold only waiting IDs.
        // Both queues must be non-empty.
        _playerID.RemoveAt(0);
        EventManager.S.dispatchEvent("hpUpdate", "1", _player);
        EventManager.S.dispatchEvent("role_Enter", true.ToString(), _player);
        

        _playerAIID.RemoveAt(0);
        EventManager.S.dispatchEvent("hpUpdate", "1", _playerAI);
        EventManager.S.dispatchEvent("role_Enter", true.ToString(), _playerAI);
    }

    public List<BasePlayer> CachePlayers(int[] playerid)
    {
        List<BasePlayer> temp = null;
        // Walks the IDs from last to first. Index 0 is the player and every other index is an AI,
        // so [a,b,c] returns [c, b, a] with the player last. The array must not be empty.
        for (int i = playerid.Length - 1; i >= 0; i--)
        {
            int PlayerRoleID = playerid[i];
            bool isAI = i > 0;
            //获取prop
            PlayerProperty prop = DataManager._playerPropertyList[PlayerRoleID];

            UnityEngine.Object resourceTemp = (UnityEngine.Object)ResourceManager.S.GetNewResources("gameObject_" + PlayerRoleID, prop.prefabPath);
            Transform playerRole = ((GameObject)GameObject.Instantiate(resourceTemp)).transform;
            // Characters stay inactive here, unlike in CreateAIPlayer.
            playerRole.gameObject.SetActive(false);
            playerRole.SetParent(isAI ? _aiRoot : _playerRoot);
            playerRole.localScale = Vector3.one;
            playerRole.localRotation = Quaternion.Euler(0, 0, 0);
            playerRole.localPosition = new Vector3(0, 0, 0);
            BasePlayer playerTemp = playerRole.GetComponent<BasePlayer>();
            ActionProperty actionProp = null;
            if (isAI)
            {
                StallProperty stall = DataManager.S.GetMatchStall(RecordDatas.S.GetCupNum());
                actionProp = DataManager.S.GetMatchAction(PlayerRoleID, stall.stallId, _actionDelta);
            }
            PlayerProperty propClone = null;
            // PlayerGhosts characters get their own PlayerProperty filled by DataClone in place of
            // the entry shared through _playerPropertyList.
            if (playerTemp as PlayerGhosts)
            {
                propClone = new PlayerProperty();
                PlayerProperty.DataClone(prop, ref propClone);
                playerTemp.InitProperty(propClone, actionProp); //初始化属性
            }
            else
            {
                playerTemp.InitProperty(prop, actionProp); //初始化属性
            }

            playerTemp.isAi = isAI;
            if (playerTemp._animTor != null)
            {
                playerTemp._animTor.SetBool("isAI", isAI);
            }

            // Every descendant except those on LAYER_SIMULATE moves to LAYER_PLAYA for the player
            // or LAYER_PLAYB for an AI.
            int expectlayer = ConstantSet.LAYER_PLAYB;
            if (!isAI)
            {
                _player = playerTemp;

                expectlayer = ConstantSet.LAYER_PLAYA;
            }
            else
            {
                // Each AI in the loop overwrites _playerAI, so it ends as the character for
                // playerid[1].
                _playerAI = playerTemp;
            }

            playerTemp.CreatAction += AddListCout;
            Transform[] trans = playerTemp.GetComponentsInChildren<Transform>(true);
            foreach (Transform tran in trans)
            {
                if (tran.gameObject.layer != ConstantSet.LAYER_SIMULATE)
                {
                    tran.gameObject.layer = expectlayer;
                }
            }

            // PlayerBird characters get no weapon. For the others, GetWeapon makes sure the
            // template is cached before CreateWeapons runs.
            if (!(playerTemp as PlayerBird))
            {
                //创建武器
                WeaponKnife3D _originWeapon = GetWeapon(prop.weaponId);
                playerTemp.CreateWeapons(false);
                //绑定ci
                if (!isAI)
                {
                    CameraShake.S.setTarget(_player._weapon.transform, 15);
                }
                //通知创建武器

                if (playerTemp.CreatAction != null)
                    playerTemp.CreatAction(playerTemp._weapon);
                if (playerTemp._weapon != null)
                {
                    WeaponFire weaponFire = playerTemp._weapon as WeaponFire;
                    if (weaponFire != null && weaponFire._fireOnEff != null)
                    {
                        weaponFire.SetFireOn(true);
                    }
                }
            }
            if (temp == null)
            {
                temp = new List<BasePlayer>();
            }
            temp.Add(playerTemp);
        }

        return temp;
    }

    //创建一个player或者ai(创建的时候查询到底哪个ai是对的）
    bool CreateAIPlayer(bool isAI = true, bool isActive = true)
    {
        try
        {
            List<int> temp = isAI ? _playerAIID : _playerID;
            if (temp != null && temp.Count > 0)
            {
                int PlayerRoleID = temp[0];
                //获取prop
                PlayerProperty prop = DataManager._playerPropertyList[PlayerRoleID];

                UnityEngine.Object resourceTemp = (UnityEngine.Object)ResourceManager.S.GetNewResources("gameObject_" + PlayerRoleID, prop.prefabPath);
                Transform playerRole = ((GameObject)GameObject.Instantiate(resourceTemp)).transform;
                playerRole.gameObject.SetActive(isActive);
                playerRole.SetParent(isAI ? _aiRoot : _playerRoot);
                playerRole.localScale = Vector3.one;
                playerRole.localRotation = Quaternion.Euler(0, 0, 0);
                playerRole.localPosition = new Vector3(0, 0, 0);
                BasePlayer playerTemp = playerRole.GetComponent<BasePlayer>();

                //计算玩家的动作 AI类型
                ActionProperty actionProp = null;
                if (isAI)
                {
                    StallProperty stallProp = DataManager.S.GetMatchStall(RecordDatas.S.GetCupNum());
                    actionProp = DataManager.S.GetMatchAction(PlayerRoleID, stallProp.stallId, _actionDelta);
                }

                //动作 初始化
                PlayerProperty propClone = null;
                if (playerTemp as PlayerGhosts)
                {
                    propClone = new PlayerProperty();
                    PlayerProperty.DataClone(prop, ref propClone);
                    playerTemp.InitProperty(propClone, actionProp); //初始化属性
                }
                else
                {
                    playerTemp.InitProperty(prop, actionProp); //初始化属性
                }

                string allStr = "roleId str :" + playerTemp._prop.id;

                //设置玩家等级
                if (isAI)
                {
                    // The queue still holds this ID here, so with AI levels [a,b,c] the second AI
                    // reads index 2 (c) and the third reads index 1 (b).
                    playerTemp._selfProp.curLv = _lvAIID[temp.Count];
                    if (S.needGuide && playerTemp._prop.id == 1001)
                    {
                        PPManager.SendGAOnce("ga_guide_gay_enter");
                    }
                }
                else
                {
                    int lvplayer = RecordDatas.S.GetRoleLevel(PlayerRoleID);
                    playerTemp._selfProp.curLv = lvplayer;
                }
                playerTemp.lvChangeUpdate();
                playerTemp.isAi = isAI;
                if (playerTemp._animTor != null)
                {
                    playerTemp._animTor.SetBool("isAI", isAI);
                }

                int expectlayer = ConstantSet.LAYER_PLAYB;
                if (!isAI)
                {
                    // The previous character on this side, possibly one AIDeadCall only hid, is
                    // destroyed before the new one takes its place.
                    if (_player != null)
                    {
                        _player.DestroyPlayer(true);
                    }
                    _player = playerTemp;

                    expectlayer = ConstantSet.LAYER_PLAYA;
                }
                else
                {
                    if (_playerAI != null)
                    {
                        _playerAI.DestroyPlayer(true);
                    }
                    _playerAI = playerTemp;
                }

                playerTemp.CreatAction += AddListCout;
                Transform[] trans = playerTemp.GetComponentsInChildren<Transform>(true);
                foreach (Transform tran in trans)
                {
                    if (tran.gameObject.layer != ConstantSet.LAYER_SIMULATE)
                    {
                        tran.gameObject.layer = expectlayer;
                    }
                }

                if (!(playerTemp as PlayerBird))
                {
                    //创建武器
                    GetWeapon(prop.weaponId);
                    playerTemp.CreateWeapons(false);
                    //绑定ci
                    if (!isAI)
                    {
                        // The camera follows the player's weapon, so CreateWeapons must have set
                        // _weapon by this point.
                        CameraShake.S.setTarget(_player._weapon.transform, 15);
                    }
                    //通知创建武器

                    if (playerTemp.CreatAction != null)
                        playerTemp.CreatAction(playerTemp._weapon);
                    if (playerTemp._weapon != null)
                    {
                        WeaponFire weaponFire = playerTemp._weapon as WeaponFire;
                        if (weaponFire != null && weaponFire._fireOnEff != null)
                        {
                            weaponFire.SetFireOn(true);
                        }
                    }
                }
                // The ID is removed only after everything above succeeded, so a failed build
                // leaves the queue unchanged.
                temp.RemoveAt(0);
                EventManager.S.dispatchEvent("hpUpdate", "1", playerTemp);
                EventManager.S.dispatchEvent("role_Enter", true.ToString(), playerTemp);


                return true;
            }
            Debuger._i("_ai= " + isAI + "   没有匹配的玩家_over ");
            return false;
        }
        catch (System.Exception e)
        {
            Debuger._e("创建角色报错:" + e.ToString());
        }
        return false;

    }
    #endregion
    /// <summary>
    /// Resets flags, clock, weapon limits, tomb, fire, match delta, camera and statistics at the
    /// start of every match. _fightFire must be assigned.
    /// </summary>
    private void ResetData()
    {

        _isDraw = true;
        _isGameOver = false;
        _isGamePause = false;
        // S is this instance, so this clears the same _isStartAttack field.
        S._isStartAttack = false;
        _leftTime = TIME_PERROUND;
        _listCount = 1;
        _listCountAi = 1;
        if (_playerTomb != null)
        {
            _playerTomb.SetActive(false);
        }
        _fightFire.gameObject.SetActive(false);

        _actionDelta = 0;
        ResetEffect();
        // InitCutter only empties the tracking lists, so weapons still in them stay in the scene.
        InitCutter();
        battleData.Reset();
    }

    private void ResetEffect()
    {
        // STATE_COMINGOUT blocks swipe input until ComingEffect switches to STATE_STAND.
        _state = ObjState.STATE_COMINGOUT;
        _camera.ResetData();
    }

    private void ComingEffect()
    {
        _state = ObjState.STATE_STAND;
        EventManager.S.dispatchEvent("enterOver","");
        // Characters are created before the timers are read from config. ResetCountDownTime then
        // refills the clock with the new TIME_PERROUND, replacing the value ResetData used.
        CreatePlayers();
        //刷新逻辑
        if(S.gamemode == GameMode.DianJu){
            // DianJu sets only the round length and a 30 s TIME_RAMPAGE. TIME_RAMPAGE_LAST and
            // both damage values keep whatever they held before.
            TIME_PERROUND = ConfigManager.getValueByID(GameConfigName.dianJuTime);
            TIME_RAMPAGE = 30;
        }
        else{
            TIME_PERROUND = ConfigManager.getValueByID(GameConfigName.roundTime);
            TIME_RAMPAGE = ConfigManager.getValueByID(GameConfigName.pinMingTime);
            TIME_RAMPAGE_LAST = ConfigManager.getValueByID(GameConfigName.zhongJiTime);

            RAMPAGE_DMG = ConfigManager.getValueByID(GameConfigName.pinMingPercentDmg);
            RAMPAGE_LAST_DMG = ConfigManager.getValueByID(GameConfigName.zhongJiPercentDmg);
        }


        ResetCountDownTime();
    }

    #region 切割相关属性

    //创建缓存列表 聚会对象池
    private void InitCutter()
    {
        // Existing lists are reused and emptied. Missing ones are created, which both weapon paths
        // need before the first AddListCout.
        if (_cutterList != null)
        {
            _cutterList.Clear();
        }
        else
        {
            _cutterList = new List<WeaponKnife3D>();
        }
        if (_cutterAiList != null)
        {
            _cutterAiList.Clear();
        }
        else
        {
            _cutterAiList = new List<WeaponKnife3D>();
        }
    }

    //清除刀光列表
    public void ClearWeaponList(BasePlayer obj)
    {
        // Picks the caller's side and recycles its whole list, destroying every weapon in it by
        // default.
        List<WeaponKnife3D> tempList = _cutterList;
        int num = _listCount;
        if (obj.isAi)
        {
            tempList = _cutterAiList;
            num = _listCountAi;
        }
        RecycleCutter(tempList);
    }

    //动作生成之后，的回掉
    public void AddListCout(WeaponKnife3D obj)
    {
        // A null weapon is ignored. A real one must have _player set, because that decides its
        // side.
        if (obj == null) return;
        //添加obj
        List<WeaponKnife3D> tempList = _cutterList;
        int num = _listCount;
        if (obj._player.isAi)
        {
            tempList = _cutterAiList;
            num = _listCountAi;
        }
        // With the limit at 1, a list holding [w1] that receives w2 first destroys w1 and empties,
        // and then holds only [w2].
        if (tempList.Count >= num)
        {
            RecycleCutter(tempList);
        }
        tempList.Add(obj);
    }
    /// <summary>
    /// With isDestroy every weapon is destroyed; without it each is only deactivated. The list ends
    /// empty either way.
    /// </summary>
    private void RecycleCutter(List<WeaponKnife3D> list, bool isDestroy = true)
    {
        if (list == null) return;
        int i = list.Count - 1;
        for (; i >= 0; i--)
        {
            WeaponKnife3D tempObj = list[i];
            if (tempObj == null)
            {
                list.Remove(tempObj);
            }
            else
            {

                if (isDestroy)
                {
                    tempObj.DestroySelf();
                    tempObj = null;
                    list.Remove(tempObj);
                }
                else
                {
                    tempObj.gameObject.SetActive(false);
                }
            }
        }
        list.Clear();
    }

    //干掉所有的武器
    void ClearAllWeapons()
    {
        // GetComponentsInChildren includes the root itself, so the root is skipped and only its
        // descendants are destroyed.
        Transform[] playerWeaponTrans = _weaponsPlayRoot.GetComponentsInChildren<Transform>(true);
        for (int i = playerWeaponTrans.Length - 1; i >= 0; i--)
        {
            if (_weaponsPlayRoot != playerWeaponTrans[i])
            {
                Destroy(playerWeaponTrans[i].gameObject);
            }
        }
        RecycleCutter(_cutterList, true);

        Transform[] aiWeaponTrans = _weaponsAIRoot.GetComponentsInChildren<Transform>(true);
        for (int i = aiWeaponTrans.Length - 1; i >= 0; i--)
        {
            if (_weaponsAIRoot != aiWeaponTrans[i])
            {
                Destroy(aiWeaponTrans[i].gameObject);
            }
        }
        RecycleCutter(_cutterAiList, true);
    }
    #endregion

    #region 对局存储
    public BattleData GetBattleData()
    {
        return battleData;
    }

    //击飞敌人的数量
    public void AddKillRoleNum(int num)
    {
        battleData.killRoleNum += num;
    }

    //爆头数量
    public void AddHeadShot(int num)
    {
        battleData.headShot += num;
    }

    //累加连击数
    public void AddComboNum(int num)
    {
        // Positive values extend the current streak. Any other value, zero included, closes it:
        // +1, +1, +1 and then 0 stores 3 and resets the counter, and a second 0 stores nothing.
        if (num > 0)
        {
            battleData.currentComboNum += num;
        }
        else
        {//当连击数小于0时，表示连击中断，将当次连击数插入连击数列表
            if (battleData.currentComboNum > 0)
            {
                battleData.comboNumList.Add(battleData.currentComboNum);
                battleData.currentComboNum = 0;
            }
        }
    }

    //累加连击获得金币数
    public void AddComboGolds(int num)
    {
        battleData.comboGolds += num;
    }

    public void SetAliveRoleNum(int num)
    {
        battleData.aliveRoleNum = num;
    }
    #endregion

    //实时更改相机位置
    public void InitCameraPos()
    {
        // Passes 0 with true, the same call each new round makes through AIDeadCall.
        _camera.UpdatePosition(0, true);
    }
    public void UpdatePos(bool isAI, float posX)
    {
        // Uses the x of the opposite side's character, which must exist. With the player at x 5
        // and posX 1, the camera gets 6 * 0.2 / 0.5 = 2.4.
        float tempX = isAI ? _player.transform.position.x + posX : _playerAI.transform.position.x + posX;
        _camera.UpdatePosition(tempX * 0.2f / 0.5f);
    }

    public void GameOver()
    {
        // Alive count is the queued player IDs plus the on-field player. Two queued gives 3, while
        // a cleared _player after a loss gives 0.
        SetAliveRoleNum((_player != null) ? 1 + _playerID.Count : 0);
        _camera.UpdatePosition(-2, false, true);
        _fightFire.gameObject.SetActive(false);
        // Setting this last stops Update, so UpdateRound and input stay halted until ResetData.
        _isGameOver = true;
    }
    public float GetScalePercent()
    {
        // Returns 0 when no camera is assigned.
        if (_camera == null) return 0;
        return _camera.GetScalePercent();
    }

    //干掉双方角色
    public void DestroyAllPlayers()
    {
        if (_player != null)
        {
            // Destroy is deferred to the end of the frame, so deactivating first hides the
            // character at once.
            _player.gameObject.SetActive(false);
            GameObject.Destroy(_player.gameObject);
        }
        if (_playerAI != null)
        {
            _playerAI.gameObject.SetActive(false);
            GameObject.Destroy(_playerAI.gameObject);
        }

        // Also removes leftovers under both roots, such as characters AIDeadCall only hid. The
        // root's own transform is skipped.
        Transform[] playerTrans = _playerRoot.GetComponentsInChildren<Transform>(true);
        for (int i = playerTrans.Length - 1; i >= 0; i--)
        {
            if (_playerRoot != playerTrans[i])
            {
                Destroy(playerTrans[i].gameObject);
            }
        }
        Transform[] aiTrans = _aiRoot.GetComponentsInChildren<Transform>(true);
        for (int i = aiTrans.Length - 1; i >= 0; i--)
        {
            if (_aiRoot != aiTrans[i])
            {
                Destroy(aiTrans[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Counts only waiting IDs, not the character already on the field.
    /// </summary>
    public int GetPlayerCount(bool isAi)
    {
        if (isAi)
            return _playerAIID.Count;
        return _playerID.Count;
    }
    //获取到下一个角色roleid,没有返回-1
    public int GetNextPlayerID(bool isAi)
    {
        // Returns -1 for an empty or null queue, and callers test for a value above 0.
        List<int> temp = isAi ? _playerAIID : _playerID;
        if (temp != null && temp.Count > 0)
        {
            return temp[0];
        }
        return -1;
    }

    public BasePlayer GetOtherPlayer(BasePlayer player)
    {
        // Any argument other than _player, null included, returns _player.
        if (_player == player)
        {
            return _playerAI;
        }
        return _player;
    }

}
