/*
 * Drives the end-of-match results screen. When the "gameWinOrNot" event arrives, it reports the
 * result to the server. In single-player it builds a local reward instead, and when offline it
 * reconnects and retries. It then chains DOTween animations: the flag slides in, then the panel
 * and title, then the cup change scrolls, then a reward box or gold bag drops. The reward and the
 * win flag are stored in fields that the later click handlers read to choose between opening the
 * box, showing an ad, or returning to the menu. OnEnable snapshots unfinished tasks and listens
 * for activity updates so finished progress can be replayed, and OnDisable resets every animated
 * transform so the panel can be shown again.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using KnifeKeyProto;
using System.Collections.Generic;
using KnifeCommonProto;
using System.Collections;
using ValmeVia.Framework;
using ValmeVia.Framework.Res;
using ValmeVia.Framework.EnumSet;
using KnifeClientProto;
using ValmeVia.Framework.PropertySet;
using UnityEngine.UI;
using Debugger;

public class GameOverCtrl : MonoBehaviour {

    #region Variable

    private GameOverView _view;

    /// <summary>
    /// Transforms moved by the tween chains; OnDisable puts each back to its start (right panel x
    /// 850, title y 70, gold bag y 575, cup y 0 with zero scale) so every showing animates from the
    /// same place.
    /// </summary>
    [Header("Animation Control")]
    [SerializeField]
    private RectTransform rightPanelTrans;
    [SerializeField]
    private RectTransform titleTrans;
    [SerializeField]
    private RectTransform cupTrans;
    [SerializeField]
    private RectTransform boxTrans;
    [SerializeField]
    private RectTransform goldBagTrans;

    [Header("Widget")]
    [SerializeField]
    private Image flagImg;
    [SerializeField]
    private Image _titleImg;
    [SerializeField]
    private Image _flowerImg;
    [SerializeField]
    private GameObject _flowerAnim;
    [SerializeField]
    private GameObject boxEffectObj;
    [SerializeField]
    private GameObject fallEffectObj;
    [SerializeField]
    private GameObject boxShadowObj;
    [SerializeField]
    private GameObject boxObj;
    [SerializeField]
    private GameObject nextBtnObj;
    [SerializeField]
    private Text changeCupNum;
    [SerializeField]
    private GameOverTask gameOverTask;
    [SerializeField]
    private GameOverUnlockProgress unlockProgress;
    [SerializeField]
    private GameOverComboGolds gameOverComboGolds;

    /// <summary>
    /// Set by ShowRewardDetails from the state string; it picks the box opening animation, the box
    /// glow, the shadow scale range, the ad type and what the next button does.
    /// </summary>
    private bool _isWin;
    /// <summary>
    /// Kept because the gold bag pulse loops forever (-1 loops), so OnDisable has to kill it.
    /// </summary>
    private Tween goldBagTween;
    /// <summary>
    /// Reward built from the server reply or locally; ShowPanel, ShowCup and all click handlers
    /// read it, so it is assigned before the flag and panel animations start.
    /// </summary>
    private ServerReward serverReward;
    /// <summary>
    /// Tasks that were unfinished when the panel was enabled, with their progress at that moment;
    /// OnUpdateActivity compares incoming values against these.
    /// </summary>
    private List<RandActivity> randActivityList;
    /// <summary>
    /// Task id to new progress value, filled by 3009 replies while the panel is open and replayed
    /// by ShowFinishActivity.
    /// </summary>
    private Dictionary<int, int> finishActivityDic;
    /// <summary>
    /// Box prefab instance made per result under boxTrans; OnDisable destroys it and sets this back
    /// to null, which Update also checks.
    /// </summary>
    private RewardBox rewardBox;

    /// <summary>
    /// Resource keys currently held for the title, box and flag sprites; each sprite swap releases
    /// the sprite under the old key before storing the new key.
    /// </summary>
    private string _titleKey;
    private string _boxKey;
    private string _flagKey;

    #endregion

    #region LifeCycle

    /// <summary>
    /// Click listeners are wired once here. The sprites assigned in the scene are registered under
    /// fixed keys, so the first swap in ShowRewardDetails or ShowFlag has a key to release.
    /// </summary>
    private void Awake() {
        _view = this.GetComponent<GameOverView>();

        EventTriggerListener.Get(boxObj).onClick = ClickBox;
        EventTriggerListener.Get(goldBagTrans.gameObject).onClick = ClickGoldBag;
        EventTriggerListener.Get(nextBtnObj).onClick = ClickNext;

        _titleKey = "sprite_iconwin";
        _boxKey = "sprite_iconwinBox" ;
        _flagKey = "sprite_iconwinFlag";

        // 将默认资源纳入到资源管理器里
        ResourceManager.S.AddNewReources<Sprite>(_titleKey, _titleImg.sprite);
        ResourceManager.S.AddNewReources<Sprite>(_boxKey, flagImg.sprite);
        ResourceManager.S.AddNewReources<Sprite>(_flagKey, flagImg.sprite);
    }

    void OnEnable() {
        // Both listeners and the 3009 subscription below are paired with removals in OnDisable, so
        // re-enabling the panel does not add them twice.
        EventManager.S.addEventListener("gameWinOrNot", UpdateOver);
        EventManager.S.addEventListener("KEY_GOOGLE_AD_FINISHED", GoogleAdFinished);

        randActivityList = new List<RandActivity>();
        for(int i = 0; i < RecordDatas.S.GetTotalTask().Count; i++) {
            RandActivity activity = new RandActivity();
            // Task positions are 1-based, hence i + 1. Only tasks with a nonzero id, a known
            // mission property and progress below targetCount are kept; for example value 3 with
            // targetCount 5 is kept, value 5 is dropped. The id and value are copied into a new
            // RandActivity at this moment.
            RandActivity totalTask = RecordDatas.S.GetTotalTaskByPosition(i + 1);
            MissionProperty missionProperty = null;
            DataManager._missionPropertyList.TryGetValue((int)totalTask.id, out missionProperty);
            if (totalTask.id != 0 && missionProperty != null && totalTask.value < missionProperty.targetCount) {
                activity.id = totalTask.id;
                activity.value = totalTask.value;
                randActivityList.Add(activity);
            }
        }

        finishActivityDic = new Dictionary<int, int>();
        // Activity progress pushed by the server during this showing lands in finishActivityDic
        // through this handler.
        ProtoManager.Instance.onResult3009 += OnUpdateActivity;
    }

    #endregion

    /// <summary>
    /// Handler for "gameWinOrNot"; the state string is compared elsewhere against "win", "fail" and
    /// "draw". Analytics are sent first, with guide players counted separately from PVP and
    /// saw-mode players.
    /// </summary>
    private void UpdateOver(string gameOverState, object cusObj) {

        if (GameManager.S.needGuide) {
            PPManager.SendGAOnce("ga_guide_result_" + gameOverState);
            if (GameManager.S.notShowGuide) {
                PPManager.SendGAOnce("ga_guide_super_man");
            }
        } else {
            // 3V3GA
            if (GameManager.S.gamemode == GameMode.PVP) {
                PPManager.SendGA("ga_gameover_3v3");
                PPManager.SendGA("ga_gameover_3v3_" + gameOverState);
            }
            // 电锯GA
            else if (GameManager.S.gamemode == GameMode.DianJu) {
                PPManager.SendGA("ga_gameover_dianju");
                PPManager.SendGA("ga_gameover_dianju_" + gameOverState);
            }
        }

        // 发送结算数据
        SendServer(gameOverState);

        // Adds a resend on connection time-out; the reply callbacks in SendServer set onTimeOut to
        // null, which drops this handler once an answer arrives.
        ProtoManager.Instance.onTimeOut += () => {
            SendServer(gameOverState);
        };
    }

    /// <summary>
    /// 向服务器发送结算结果（赢、输或平局）
    /// </summary>
    /// <param name="gameOverState"></param>
    private void SendServer(string gameOverState) {
        // The server flag is true only for the exact string "win", while the display code below
        // uses Contains("win").
        bool _winOrNot = (gameOverState == "win" ? true : false);

        // 单机状态
        if (ProtoManager.Instance.IsSingleGame()) {
            // 新手引导奖励
            List<Item> newbieItems = new List<Item>();
            // The single-player reward is fixed: 100 coins and two each of items 1002 and 1004,
            // passed with box type 101 and a cup change of 0.
            Item coinItem = new Item();
            coinItem.itemID = (uint)ItemID.Coin;
            coinItem.count = 100;
            Item firstItem = new Item();
            firstItem.itemID = 1002;
            firstItem.count = 2;
            Item secondItem = new Item();
            secondItem.itemID = 1004;
            secondItem.count = 2;

            newbieItems.Add(coinItem);
            newbieItems.Add(firstItem);
            newbieItems.Add(secondItem);

            // The callback runs when the reward flow ends: it returns to the menu, then broadcasts
            // KEY_SERVER_REWARD with the same reward.
            ServerReward _serverReward = new ServerReward(RewardState.GAMEOVER, 101, null, newbieItems, 0, -1, -1, (ServerReward sr) => {
                BackToMenu();
                EventManager.S.dispatchEvent("KEY_SERVER_REWARD", string.Empty, sr);
            });

            ShowRewardDetails(gameOverState, _serverReward);

        } else if (ProtoManager.Instance.IsConnected()) {

            // 新手引导状态
            if (GameManager.S.needGuide) {
                // The guide path only reports the new-player task. The guide reward uses the items
                // and roles from the reply, and these are added to the local record only when the
                // reward flow's callback fires.
                ProtoManager.Instance.Send3008(Key.KEY_NEW_PLAYER_TASK_DONE, (SCSetActivity_0x3008 sc) => {
                    // 取消连接超时
                    ProtoManager.Instance.onTimeOut = null;

                    // 记录新手任务已完成
                    RecordDatas.S.SetKeyValue(Key.KEY_NEW_PLAYER_TASK_DONE, 1);
                    // 取消引导
                    GameManager.S.needGuide = false;

                    // 新手引导奖励
                    ShowRewardDetails(gameOverState, new ServerReward(RewardState.NEWBIEGUIDE, ConstantSet.guideBoxId, sc.roles, sc.items, -1, -1, -1, (ServerReward sr) => {
                        RecordDatas.S.AddItemAndRoles(sc.items, sc.roles);
                        BackToMenu();
                        EventManager.S.dispatchEvent("KEY_SERVER_REWARD", string.Empty, sr);
                    }));
                });
            } else {
                // 统计电锯胜利次数
                if (_winOrNot && GameManager.S.gamemode == GameMode.DianJu) {
                    // The saw-mode win counter is raised locally before the result is sent, and
                    // only for an exact "win".
                    RecordDatas.S.SetKeyValue(Key.KEY_ELECTRIC_SAW_WIN_TIMES, RecordDatas.S.GetValueByKey(Key.KEY_ELECTRIC_SAW_WIN_TIMES) + 1);
                }

                // combo1 之前的清零！因为发送结算前，连杀超过两次计算了一次,总连杀数算多了加了加回来。
                GameManager.S.AddComboNum(0);
                // The ad argument becomes 0 once KEY_SEE_ADVER_NUM has reached MAXADSNUM,
                // otherwise 1. Kills, headshots, mode, combo totals, alive count, combo golds and
                // a draw flag are sent with it.
                ProtoManager.Instance.Send3002(1, _winOrNot, RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM ? 0 : 1, GameManager.S.GetBattleData().killRoleNum, 
                                               GameManager.S.GetBattleData().headShot, (int)GameManager.S.gamemode, GameManager.S.GetBattleData().GetTotalComboNum(), 
                                               GameManager.S.GetBattleData().aliveRoleNum, GameManager.S.GetBattleData().GetMaxComboNum(), GameManager.S.GetBattleData().comboGolds, gameOverState == "draw", (SCBattleEnd_0x3002 sc) => {
                    // 取消连接超时
                    ProtoManager.Instance.onTimeOut = null;

                    // PVP shows the full reward flow, with the cup change taken as the server's
                    // new total minus the stored count; for example server 120 and local 112 gives
                    // +8. Saw mode only plays the flag and returns to the saw panel, and any other
                    // mode shows nothing here.
                    if (GameManager.S.gamemode == GameMode.PVP) {
                        // 显示游戏结算奖励
                        ShowRewardDetails(gameOverState, 
                                          new ServerReward(RewardState.GAMEOVER, (int)sc.boxType, sc.roles, sc.items, (int)sc.cup - RecordDatas.S.GetCupNum(),
                                                           (int)sc.conWins, (int)sc.conFails, 
                                                           (ServerReward sr) => {
                                              BackToMenu();
                                              EventManager.S.dispatchEvent("KEY_SERVER_REWARD", string.Empty, sr);
                        }));

                    } else if (GameManager.S.gamemode == GameMode.DianJu) {
                        ShowFlag(gameOverState, () => {
                            BackToSaw();
                        }); 
                    }
                });
            }

        } else {
            // When not connected, it reconnects and refreshes local data from the login reply. It
            // then retries through the ResendServer coroutine, which is started by name, so that
            // string must match the method name.
            ProtoManager.Instance.Reconnect((SCLoginTown_0x3000 sc) => {
                RecordDatas.S.OnLoginSuccess(sc);
                StartCoroutine("ResendServer", gameOverState);
            });
        }

    }

    /// <summary>
    /// Waits one second and goes through SendServer again, so a retry while still offline
    /// reconnects again.
    /// </summary>
    private IEnumerator ResendServer(string gameOverState) {
        yield return new WaitForSeconds(1);
        SendServer(gameOverState);
    }

    //结束面板动画
    private void ShowRewardDetails(string gameOverState, ServerReward _serverReward) {

        // Contains lets any state containing "win" or "fail" match; every other string is treated
        // as a draw for sprite paths.
        bool isWin = gameOverState.Contains("win");
        bool isFail = gameOverState.Contains("fail");

        //标题图片
        string gameOverBgName = "sprite_icon" + gameOverState;
        //标题图片路径
        string gameOverBgFile = isWin ? "Images/DynamicPic/gamedraw" : isFail ? "Images/DynamicPic/gamefail" : "Images/DynamicPic/gamedraw";

        // Looks up a state-specific title sprite, for example "sprite_iconfail". On success, the
        // sprite under the previous key is released and the image is switched and resized only
        // when it actually changes.
        Sprite titleSpr = (Sprite)ResourceManager.S.GetNewResources(gameOverBgName, gameOverBgFile);
        if (titleSpr != null) {
            ResourceManager.S.DeleteResources<Sprite>(_titleKey, _titleImg.sprite);
            if (_titleImg.sprite != titleSpr) {
                _titleImg.sprite = titleSpr;
                _titleImg.SetNativeSize();
            }
            _titleKey = gameOverBgName;
        }

        //奖励宝箱类型
        int boxId = _serverReward.boxId;

        //创建宝箱
        rewardBox = (Instantiate(Resources.Load("Prefabs/RewardBoxes/box_" + boxId), boxTrans) 
            as GameObject).GetComponent<RewardBox>();
        // The box created just above comes from a Resources path built from the box id (id 3 gives
        // Prefabs/RewardBoxes/box_3). It is parented to boxTrans and turned to -160 degrees on Y.
        rewardBox.SetBoxId(boxId);
        rewardBox.transform.localEulerAngles = new Vector3(0, -160, 0);

        //判定赢输
        if (isWin) {
            //show胜利者图片
            _flowerImg.enabled = true;
            _flowerAnim.SetActive(true);

            //胜利 bool 改
            _isWin = true;

        } else {
            //隐藏胜利者图片
            _flowerImg.enabled = false;
            _flowerAnim.SetActive(false);

            //胜利 bool 改
            _isWin = false;
        }

        //隐藏按钮
        nextBtnObj.transform.localScale = Vector3.zero;

        // Stored before ShowFlag so the panel animation and later click handlers see this reward.
        serverReward = _serverReward;

        // The flag plays first; the panel only starts sliding in after the flag sequence
        // completes.
        ShowFlag(gameOverState, ShowPanel);

    }

    /// <summary>
    /// Shared by the reward flow and the saw-mode path. The flag sprite key is
    /// "sprite_icon&lt;state&gt;Flag", swapped and released like the title. The sequence moves in
    /// to x 0 in 0.3 s, holds 1 s, leaves to x -1000 in 0.5 s, then calls onFinish, about 1.8 s in
    /// total.
    /// </summary>
    private void ShowFlag(string gameOverState, Action onFinish) {
        bool isWin = gameOverState.Contains("win");
        bool isFail = gameOverState.Contains("fail");

        string sprKey = "sprite_icon" + gameOverState;
        string flagSprKey = sprKey + "Flag";
        //旗帜图片
        string flagFile = isWin ? "Images/DynamicPic/flagdraw" : isFail ? "Images/DynamicPic/flagfail" : "Images/DynamicPic/flagdraw";

        Sprite spr = (Sprite)ResourceManager.S.GetNewResources(flagSprKey, flagFile);
        if (spr != null) {
            ResourceManager.S.DeleteResources<Sprite>(_flagKey, flagImg.sprite);
            if (flagImg.sprite != spr) {
                flagImg.sprite = spr;
                flagImg.SetNativeSize();
            }
            _flagKey = flagSprKey;
        }

        Sequence seq = DOTween.Sequence();
        seq.Append(
            flagImg.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack)
        );
        seq.AppendInterval(1);
        seq.Append(
            flagImg.transform.DOLocalMoveX(-1000, 0.5f).SetEase(Ease.OutBack)
        );
        seq.AppendCallback(() => {
            if (onFinish != null) {
                onFinish();
            }
        });
    }

    /// <summary>
    /// The right panel slides to x 50 while the title drops to y -75 after a 0.3 s delay. The
    /// title's completion picks the next step: guide rewards go straight to the box, and all others
    /// run the cup and the task replay side by side.
    /// </summary>
    private void ShowPanel() {
        //右侧滑入
        rightPanelTrans.DOAnchorPosX(50, 0.5f).SetEase(Ease.OutBack);

        //顶部 ↓
        titleTrans.DOAnchorPosY(-75, 0.3f).SetDelay(0.3f).SetEase(Ease.OutBack)
                    .OnComplete(() => {
                        // 新手引导结算没有杯子界面
                        if (serverReward.rewardState == RewardState.NEWBIEGUIDE) {
                            ShowBox();

                        } else {
                            //杯子
                            ShowCup();

                            //杯子动画结束后，播放成就 从下往上一个个出
                            ShowFinishActivity(finishActivityDic.ToList());
                        }
                    });
    }

    private void ShowCup() {
        // Read before UpdatePlayerData below, so currentCup is the count before this match's
        // change.
        int currentCup = RecordDatas.S.GetCupNum();

        // The unlock bar is only set up below the highest unlock threshold. It spans from the
        // previous threshold (or 0) to the next one and shows that threshold's role.
        if (currentCup < RecordDatas.S.GetMaxCupUnlock()) {
            CupUnlockProperty startCup = RecordDatas.S.GetCupSliderStart(currentCup);
            CupUnlockProperty endCup = RecordDatas.S.GetCupSliderEnd(currentCup);
            unlockProgress.Init((startCup == null ? 0 : startCup.targetCup), endCup.targetCup, currentCup, endCup.unlockRole);
        }

        // After the cup grows to 1.5x, player data takes the reward. The number then scrolls from
        // 0 to the change in steps of 1 every 0.05 s, so +8 takes about 0.4 s, and each step moves
        // the bar to currentCup + value. Negative values carry their own minus sign.
        cupTrans.DOScale(Vector3.one * 1.5f, 0.3f).OnComplete(() => {
            int changeCup = serverReward.cupNum;
            RecordDatas.S.UpdatePlayerData(serverReward);

            GameTools.S.StartNumberScroll_Speed("GameOverCup", 0, changeCup, changeCup > 0 ? 1 : -1, 0.05f, (float value) => {
                changeCupNum.text = changeCup > 0 ? "+" + value : value.ToString();
                if (currentCup < RecordDatas.S.GetMaxCupUnlock()) {
                    unlockProgress.UpdateCup(currentCup + (int)value);
                }
            }, (float value) => {

                // On a win, or while ads remain below the cap, the cup and bar move down after 1
                // s. The gold bag appears if the ad cap is reached, otherwise the box. A loss with
                // the cap reached shows only the next button.
                if (_isWin || RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM) < ConstantSet.MAXADSNUM) {
                    Sequence seq = DOTween.Sequence();
                    //开宝箱
                    seq.AppendInterval(1f);

                    seq.Append(cupTrans.DOAnchorPosY(-500, 0.3f)).SetEase(Ease.OutBack);
                    seq.Join(unlockProgress.transform.DOLocalMoveY(-560, 0.3f)).SetEase(Ease.OutBack);

                    seq.AppendCallback(() => {
                        if (RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM) {
                            ShowGoldBag();
                        } else {
                            ShowBox();
                        }

                        //金属piu的一声响
                        AudioManager.S.PlayAudio("audio_UI_fightAfterAccount", 0f);
                    });

                } else {
                    //显示下一局按钮
                    nextBtnObj.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
                }
            });
        });
    }

    /// <summary>
    /// Replays finished tasks one at a time. The first entry is shown, removed when its animation
    /// calls back, and the method recurses on the rest. If the first id has no match in
    /// randActivityList, the chain stops there.
    /// </summary>
    private void ShowFinishActivity(List<KeyValuePair<int, int>> dicList) {
        Debuger._i("ShowFinishActivity " + dicList.Count);

        if (dicList.Count > 0) {
            RandActivity activity = randActivityList.Find((RandActivity obj) => {
                return (long)obj.id == dicList[0].Key;
            });
            if (activity != null) {
                gameOverTask.ShowChange(activity, dicList[0].Value, () => {
                    dicList.RemoveAt(0);
                    ShowFinishActivity(dicList);
                }); 
            }
        }
    }

    /// <summary>
    /// Activates the shadow, which Update scales with the box. The box's first callback starts the
    /// fall effect; the landing callback lights the glow only on a win, flies combo golds to a
    /// point offset from the box, and makes the box clickable.
    /// </summary>
    private void ShowBox() {
        boxShadowObj.SetActive(true);
        rewardBox.PlayFall(() => {
            fallEffectObj.SetActive(true);
        }, () => {
            boxEffectObj.SetActive(_isWin);

            // 展示连杀金币
            if (GameManager.S.GetBattleData().comboGolds > 0) {
                ShowComboGolds(GameManager.S.GetBattleData().comboGolds, boxTrans.position + new Vector3(-0.6f, 0.9f, 0.0f));
            }

            boxObj.SetActive(true);
        });
    }

    private void ShowGoldBag() {
        // The bag drops to y 10, then pulses to 0.9 scale and back every second without end, until
        // OnDisable kills goldBagTween.
        goldBagTrans.DOAnchorPosY(10, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {
            goldBagTween = goldBagTrans.DOScale(Vector3.one * 0.9f, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutBack);
            // 展示连杀金币
            if (GameManager.S.GetBattleData().comboGolds > 0) {
                ShowComboGolds(GameManager.S.GetBattleData().comboGolds, goldBagTrans.position);
            }
            boxObj.SetActive(true);
        });
    }

    /// <summary>
    /// Shows the combo gold count and flies it toward the given world position; callers pass the
    /// box or gold bag position.
    /// </summary>
    private void ShowComboGolds(int comboGolds, Vector3 targetPos) {
        gameOverComboGolds.ShowCount(comboGolds);
        gameOverComboGolds.StartFlyEffect(targetPos);
    }

    /// <summary>
    /// 打开箱子奖励
    /// </summary>
    /// <param name="btn"></param>
    private void ClickBox(GameObject btn) {

        // Hiding the click target first prevents a second click. A win plays the box opening
        // before continuing; a loss continues at once.
        boxObj.SetActive(false);

        // 点击音效
        AudioManager.S.PlayAudio("audio_UI_click", 0f);

        //开箱子 or 下一步
        if (_isWin) {
            rewardBox.PlayClick(FinishClickBox);
        } else {
            FinishClickBox();
        }
    }

    private void FinishClickBox() {
        // Guide rewards, and sessions where needShowAds is false, open the reward without any ad.
        if (serverReward.rewardState == RewardState.NEWBIEGUIDE ||
            !GameManager.S.needShowAds) {
            OpenRewardBox();
        } else {
            ShowWhichAd();
        }
    }
    
    /// <summary>
    /// 打开宝箱
    /// </summary>
    private void OpenRewardBox() {
        //开箱子
        if (_isWin) {
            // A win pushes the box panel with a ServerBox whose callback then pushes the reward
            // panel and dispatches the reward. A loss goes straight to the reward panel.
            ServerBox serverBox = new ServerBox(rewardBox.GetBoxId(), () => {
                UIManager.S.PushPanel(UIPanelType.RewardPanel, true, false);
                EventManager.S.dispatchEvent("reward", "reward", serverReward);
            });

            UIManager.S.PushPanel(UIPanelType.BoxPanel, true, false);
            EventManager.S.dispatchEvent("box", "box", serverBox);

        } else {
            UIManager.S.PushPanel(UIPanelType.RewardPanel, true, false);
            EventManager.S.dispatchEvent("reward", "reward", serverReward);
        }
    }

    /// <summary>
    /// win每两次里面有一次激励视频，lose插屏广告
    /// </summary>
    private void ShowWhichAd() {
        if (_isWin) {
            // The win counter is persisted through PPManager across matches. Wins 2, 4, 6 and so
            // on play a rewarded ad whose finish and skip both lead to FinishAds, with a third
            // callback that returns to the menu. Odd wins open the box directly.
            int currentWinTimes = PPManager.GetInt("win_ad_num");
            currentWinTimes++;
            PPManager.SetInt("win_ad_num", currentWinTimes);
            if (currentWinTimes % 2 == 0) {
                UnityAdsManager.Instance.ShowRewardedAd(ADType.jiesuan, FinishAds, SkipAds, () => {
                    BackToMenu();
                });
            } else {
                OpenRewardBox();
            }
        } else {
            // Losses show an interstitial; the reward then follows through the ad-finished event
            // handled by GoogleAdFinished.
            GoogleAdsManager.Instance.ShowInterstitial();
        }
    }

    private void GoogleAdFinished(string gameOverState, object cusObj) {
        // Defers FinishAds by 0.1 s through Invoke by name; the event arguments are ignored.
        Invoke("FinishAds", 0.1f);
    }

    /// <summary>
    /// Same condition as FinishClickBox: it opens the reward directly, or shows an interstitial
    /// whose finish event later opens it.
    /// </summary>
    private void ClickGoldBag(GameObject btn) {
        if (serverReward.rewardState == RewardState.NEWBIEGUIDE ||
            !GameManager.S.needShowAds) {
            UIManager.S.PushPanel(UIPanelType.RewardPanel, true, false);
            EventManager.S.dispatchEvent("reward", "reward", serverReward);
        } else {
            GoogleAdsManager.Instance.ShowInterstitial();
        }
    }

    /// <summary>
    /// Counts the ad view locally and reports it with Send3016 before opening the box. This is the
    /// counter that decides between bag and box and sets the ad flag on the next result.
    /// </summary>
    private void FinishAds() {
        // 保存看广告次数
        RecordDatas.S.SetKeyValue(Key.KEY_SEE_ADVER_NUM, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM) + 1);
        // 更新观看广告次数
        ProtoManager.Instance.Send3016(1);

        //开启奖励箱
        OpenRewardBox();
    }

    /// <summary>
    /// A skipped ad is handled exactly like a finished one.
    /// </summary>
    private void SkipAds() {
        //开启奖励箱
        FinishAds();
    }

    /// <summary>
    /// Records progress only for tasks in the baseline whose value rose. Later updates for the same
    /// id overwrite the entry; for example baseline 3, then update 4, gives 4.
    /// </summary>
    private void OnUpdateActivity(SCResetActivity_0x3009 sc) {
        for (int i = 0; i < randActivityList.Count; i++) {
            if (randActivityList[i].id == sc.activity.id && randActivityList[i].value < sc.activity.value) {
                finishActivityDic[(int)sc.activity.id] = (int)sc.activity.value;
                break;
            }
        }
    }

    private void ClickNext(GameObject obj) {

        // 点击音效
        AudioManager.S.PlayAudio("audio_UI_click", 0f);

        // Wins go to the reward panel and all other results return to the menu.
        if (_isWin) {   //开宝箱
            UIManager.S.PushPanel(UIPanelType.RewardPanel, true, false);
            EventManager.S.dispatchEvent("reward", "reward", serverReward);
        } else {
            BackToMenu();
        }
    }

    private void BackToMenu() {
        UIManager.S.PushPanel(UIPanelType.PvpSelectPanel, true, false);

        GameManager.S.BackToMenu();
    }

    /// <summary>
    /// Pushes the saw panel on top of the selection panel, where BackToMenu pushes only the
    /// selection panel.
    /// </summary>
    private void BackToSaw() {
        UIManager.S.PushPanel(UIPanelType.PvpSelectPanel, true, false);
        UIManager.S.PushPanel(UIPanelType.SawPanel, true, false);

        GameManager.S.BackToMenu();
    }

    /// <summary>
    /// Shadow scale follows the box's scale multiplier mapped onto 0..1 over 0..0.68 for wins or
    /// 0..1.3 otherwise; for example 0.34 on a win gives 0.5. InverseLerp clamps, so larger values
    /// stay at 1.
    /// </summary>
    void Update() {
        if (boxShadowObj.activeSelf &&
            rewardBox != null) {
            boxShadowObj.transform.localScale = Vector3.one * Mathf.Lerp(0, 1, Mathf.InverseLerp(0, _isWin ? 0.68f : 1.3f, rewardBox.GetScaleMulti()));
        }
    }

    #region LifeCycle 
    void OnDisable() {
        EventManager.S.removeEventListener("gameWinOrNot", UpdateOver);
        EventManager.S.removeEventListener("KEY_GOOGLE_AD_FINISHED", GoogleAdFinished);

        boxObj.SetActive(false);

        // Puts the flag back at x 1000 so ShowFlag slides it in from the right again.
        flagImg.transform.localPosition = new Vector3(1000f, 0, 0);
        rightPanelTrans.anchoredPosition3D = new Vector3(850, 0, 0);
        titleTrans.anchoredPosition3D = new Vector3(titleTrans.anchoredPosition3D.x, 70, titleTrans.anchoredPosition3D.z);
        goldBagTrans.anchoredPosition3D = new Vector3(goldBagTrans.anchoredPosition3D.x, 575, goldBagTrans.anchoredPosition3D.z);
        goldBagTrans.localScale = Vector3.one;
        nextBtnObj.transform.localScale = Vector3.zero;

        // 杯子
        cupTrans.anchoredPosition3D = new Vector3(cupTrans.anchoredPosition3D.x, 0, cupTrans.anchoredPosition3D.z);
        // The cup scale goes to (0, 0, 1) so ShowCup grows it from nothing.
        cupTrans.localScale = new Vector3(0, 0, 1);
        changeCupNum.text = "0";

        boxEffectObj.SetActive(false);
        boxShadowObj.SetActive(false);
        fallEffectObj.SetActive(false);
        if (goldBagTween != null) {
            goldBagTween.Kill();
        }

        // The box is destroyed here so the next result can create a fresh one.
        if (rewardBox != null) {
            Destroy(rewardBox.gameObject);
            rewardBox = null;
        }

        // Unsubscribes and empties both collections so the next OnEnable rebuilds them from
        // current data.
        ProtoManager.Instance.onResult3009 -= OnUpdateActivity;
        randActivityList.Clear();
        finishActivityDic.Clear();

    }

    private void OnDestroy() {
        // Also removes the two event listeners when the object is destroyed.
        EventManager.S.removeEventListener("gameWinOrNot", UpdateOver);
        EventManager.S.removeEventListener("KEY_GOOGLE_AD_FINISHED", GoogleAdFinished);
    }

    #endregion
}
