/*
 * Drives a panel showing progress toward win-count reward boxes, reading wins, gifts and gold from
 * RecordDatas.S. Each enable lays out one marker per required win, fills a slider and shows the
 * next gift's box, then either plays entry animations or, just after a reward, snaps into place
 * and plays a coin effect. Claiming may show an ad, then requests the reward from the server and
 * opens box and reward panels that store the result in serverReward. OnDisable destroys spawned
 * objects and snapshots gold and wins for the next enable.
 */
using DG.Tweening;
using KnifeClientProto;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;

public class SawCtrl : MonoBehaviour {
    [SerializeField]
    private RectTransform upPanelTrans;
    [SerializeField]
    private RectTransform downPanelTrans;
    [SerializeField]
    private RectTransform backBtnTrans;
    [SerializeField]
    private RectTransform goldTrans;
    [SerializeField]
    private RectTransform goBtnTrans;

    [SerializeField]
    private RectTransform sliderTrans;
    [SerializeField]
    private RectTransform progressTrans;
    [SerializeField]
    private RectTransform coinIconTrans;
    [SerializeField]
    private RectTransform rewardBoxTrans;
    [SerializeField]
    private RectTransform arrowTrans;

    [SerializeField]
    private Text coinTxt;
    [SerializeField]
    private Text winProgressTxt;
    [SerializeField]
    private Text nextCdTimeTxt;
    [SerializeField]
    private Text rewardBoxTitleTxt;
    [SerializeField]
    private Image rewardBgImg;
    [SerializeField]
    private Image sliderImage;

    [SerializeField]
    private Sprite currentRewardBgSprite;

    [SerializeField]
    private Sprite normalRewardBgSprite;

    [SerializeField]
    private Sprite[] rewardBoxSprites;

    [SerializeField]
    private GameObject finishObj;

    /// <summary>
    /// Captured in Awake and restored in OnDisable, so every entry animation starts from the same
    /// spots.
    /// </summary>
    private Vector3 upPanelPos;
    private Vector3 downPanelPos;
    private Vector3 backBtnPos;
    private Vector3 goldPos;
    private Vector3 goBtnPos;

    /// <summary>
    /// Gold shown before the latest reward; the counter scrolls up from it. Starts at 0 and is
    /// refreshed in OnDisable.
    /// </summary>
    private int lastCoin;

    /// <summary>
    /// Set by the reward panel callback in OnGetRewardSuccess and cleared by
    /// ShowServerRewardEffect, so each reward's coin effect plays once.
    /// </summary>
    private ServerReward serverReward;

    private RewardBox rewardBox;

    /// <summary>
    /// Next gift to claim, or null once every saw reward has been taken.
    /// </summary>
    private SpecailModeGift currentGift;

    private List<SawProgressItem> sawProgressItemList = new List<SawProgressItem>();

    /// <summary>
    /// Win count saved at the last OnDisable; -1 means the panel has not closed yet, so the fill
    /// cannot animate.
    /// </summary>
    private int lastWinTime = -1;

    // Use this for initialization
    void Awake() {
        // Must run before any tween moves these transforms, or ResetAnimationPosition would
        // restore animated positions.
        RecordAnimationPosition();
        EventTriggerListener.Get(backBtnTrans.gameObject).onClick = Back;
        EventTriggerListener.Get(goBtnTrans.gameObject).onClick = StartGame;
    }

    private void OnEnable()
    {
        InitUI();
    }

    private void InitUI()
    {
        UpdateGiftInfo();
        // With no pending reward, the first opening sets the slider at once; later openings wait
        // until the buttons finish sliding in, so the fill animates from last time's value.
        if(serverReward==null)
        {
            if (lastWinTime == -1)
            {
                SetProgressSlider();
            }
            PlayPanelAnimation();
            PlayButtonAnimation(() =>
            {
                if (lastWinTime != -1)
                {
                    SetProgressSlider();
                }
            });
        }
        else
        {
            // After a reward, panels and buttons snap to the same end values the entry animations
            // use.
            upPanelTrans.anchoredPosition = new Vector2(upPanelTrans.anchoredPosition.x,21);
            downPanelTrans.anchoredPosition = new Vector2(downPanelTrans.anchoredPosition.x,21);

            backBtnTrans.anchoredPosition = new Vector2(42,backBtnTrans.anchoredPosition.y);
            goBtnTrans.anchoredPosition = new Vector2(-117, goBtnTrans.anchoredPosition.y);
            goldTrans.anchoredPosition = new Vector2(-266,goldTrans.anchoredPosition.y);

            SetProgressSlider();
        }

        ShowServerRewardEffect();
    }



    private void PlayPanelAnimation()
    {
        // Both panels drop to y 21 in 0.3s, overshoot (up to 50, down to -10) in 0.2s, then settle
        // at 21 in 0.25s: 0.75s in all.
        DG.Tweening.Sequence panelSeq = DOTween.Sequence();
        panelSeq.Append(upPanelTrans.DOLocalMoveY(21, 0.3f).SetEase( Ease.InCirc));
        panelSeq.Join(downPanelTrans.DOLocalMoveY(21, 0.3f).SetEase(Ease.InCirc));

        panelSeq.Append(upPanelTrans.DOLocalMoveY(50, 0.2f).SetEase( Ease.InOutBack));
        panelSeq.Join(downPanelTrans.DOLocalMoveY(-10, 0.2f).SetEase(Ease.InOutBack));

        panelSeq.Append(upPanelTrans.DOLocalMoveY(21, 0.25f).SetEase(Ease.OutBack));
        panelSeq.Join(downPanelTrans.DOLocalMoveY(21, 0.25f).SetEase(Ease.OutBack));
    }

    private void PlayButtonAnimation(Action onFinish)
    {
        DG.Tweening.Sequence buttonSeq = DOTween.Sequence();
        // Buttons start after 0.3s and land together at 0.6s, when onFinish runs; onFinish must
        // not be null.
        buttonSeq.AppendInterval(0.3f);
        buttonSeq.Append(backBtnTrans.DOAnchorPosX(42, 0.3f, false));
        buttonSeq.Join(goBtnTrans.DOAnchorPosX(-117, 0.3f, false));
        buttonSeq.Join(goldTrans.DOAnchorPosX(-266, 0.3f, false));
        buttonSeq.AppendCallback(() => {
            onFinish();
        });
    }

    private void ShowServerRewardEffect()
    {

        UpdateCoin();

        serverReward = null;
    }

    private void UpdateCoin()
    {
        int coin = RecordDatas.S.GetGoldNum();

        // Checked before ShowServerRewardEffect clears serverReward, so only the first
        // initialisation after a reward shows flying coins.
        if (serverReward!=null&&serverReward.GetCoinNum() > 0)
        {
            // Coins fly to the coin icon over 1.5s; one callback scrolls the counter from lastCoin
            // to the saved gold in 1s with a coin sound per step, the other punches the icon scale
            // twice and resets it.
            DecorateManager.SpawnDecorate(DecorateState.DecorateCoin, serverReward.GetCoinNum(), transform, transform.position, coinIconTrans.position, 1.5f, () => {
                GameTools.S.StartNumberScroll_Time("UpdateCoin", lastCoin, coin, 1f, 0.05f, value => {
                    coinTxt.text = value.ToString();
                    AudioManager.S.PlayAudio("audio_UI_coinAdd", 0f);
                }, value => {
                    lastCoin = coin;
                });
            }, () => {
                coinIconTrans.DOPunchScale(Vector3.one * 0.2f, 0.3f, 10, 1)
                .SetLoops(2)
                .OnComplete(() =>
                {
                    coinIconTrans.localScale = Vector3.one;
                });
            }, 0);
        }
        else
        {
            coinTxt.text = coin.ToString();
        }
    }

    private void UpdateGiftInfo()
    {
        if(!RecordDatas.S.GetTotalSawReward())
        {
            currentGift = RecordDatas.S.GetCurrentGift();
            finishObj.SetActive(false);
            rewardBoxTitleTxt.gameObject.SetActive(true);
            rewardBoxTitleTxt.text = string.Format("{0} win Box",currentGift.winTimes);
            rewardBgImg.sprite = (RecordDatas.S.CanGetSawReward(currentGift))?currentRewardBgSprite:normalRewardBgSprite;
            rewardBox = ((GameObject)Instantiate(Resources.Load("Prefabs/RewardBoxes/box_" + currentGift.boxId), rewardBoxTrans)).GetComponent<RewardBox>();
            if (RecordDatas.S.CanGetSawReward(currentGift))
            {
                rewardBox.PlayIdle();
            }
            else
            {
                rewardBox.PlayPause();
            }
        }
        else
        {
            finishObj.SetActive(true);
            rewardBoxTitleTxt.gameObject.SetActive(false);
            currentGift = null;
            rewardBgImg.sprite = normalRewardBgSprite;
        }

        int index = 0;

        Vector3 startPos = new Vector3(sliderTrans.localPosition.x - sliderTrans.sizeDelta.x * 0.5f, sliderTrans.localPosition.y);
        Vector3 endPos = new Vector3(sliderTrans.localPosition.x+ sliderTrans.sizeDelta.x * 0.5f, sliderTrans.localPosition.y);

        // Built only while the list is empty; OnDisable destroys and clears the markers, so each
        // enable rebuilds them.
        if(sawProgressItemList.Count==0)
        {
            int lastGiftTime = 0;
            for (int i = 0; i < RecordDatas.S.GetSawGift().gifts.Count; i++)
            {
                SpecailModeGift gift = RecordDatas.S.GetSawGift().gifts[i];
                // One marker per win between the previous gift's winTimes and this one's; a gift
                // not above the previous adds none. Gifts at 3 and 5 give markers 1-3 and 4-5.
                for (int j = 0; j < (gift.winTimes - lastGiftTime); j++)
                {
                    // Marker k sits k/total across the slider: width 600 centred at 0 with 10
                    // total puts marker 3 at -300 + 60*3 = -120.
                    Vector3 progressPos = startPos + (endPos - startPos) / RecordDatas.S.GetSawTotalTime() * (++index);
                    SawProgressItem progressItem = ((GameObject)Instantiate(Resources.Load("Prefabs/UIItem/SawProgressItem"), progressTrans)).GetComponent<SawProgressItem>();
                    // Only the last marker of each run shows the gift's box sprite, indexed by
                    // boxId - 101; markers up to the win count are marked reached.
                    if (j == (gift.winTimes - lastGiftTime-1))
                    {
                        progressItem.Init((int)gift.id,RecordDatas.S.HasGetSawReward(gift), rewardBoxSprites[(int)gift.boxId - 101],progressPos, RecordDatas.S.GetSawWinTime()>=index);
                    }
                    else
                    {
                        progressItem.Init((int)gift.id, RecordDatas.S.HasGetSawReward(gift),null,progressPos, RecordDatas.S.GetSawWinTime() >= index);
                    }
                    sawProgressItemList.Add(progressItem);
                }
                lastGiftTime = (int)gift.winTimes;
            }            
        }

        // Wins are clamped to the total, so 12 of 10 reads WIN 10/10.
        winProgressTxt.text = string.Format("WIN {0}/{1}", Mathf.Clamp(RecordDatas.S.GetSawWinTime(),0, RecordDatas.S.GetSawTotalTime()), RecordDatas.S.GetSawTotalTime());
        winProgressTxt.transform.SetAsLastSibling();

        // The box is clickable only while claimable; ClickBox removes the handler after one use.
        if(currentGift!=null&& RecordDatas.S.CanGetSawReward(currentGift))
        {
            EventTriggerListener.Get(rewardBgImg.gameObject).onClick = ClickBox;
        }
    }

    private void SetProgressSlider()
    {
        float lastFill = sliderImage.fillAmount;
        float currentFill = (float)RecordDatas.S.GetSawWinTime()/ RecordDatas.S.GetSawTotalTime();

        // Animates only when a previous count exists, has grown, and the fill stays within 1: 2 to
        // 3 of 10 scrolls 0.2 to 0.3; otherwise the fill is set directly.
        if (lastWinTime != -1 && lastWinTime < RecordDatas.S.GetSawWinTime() && currentFill <= 1)
        {
            GameTools.S.StartNumberScroll_Speed("SawProgress", lastFill, currentFill, 0.02f, 0.05f, value => {
                sliderImage.fillAmount = value;
            },null);
        }
        else
        {
            sliderImage.fillAmount = currentFill;
        }
    }

    private void ClickBox(GameObject obj)
    {
        if (!RecordDatas.S.CanGetSawReward(currentGift))
            return;
        PPManager.SendGA("ga_click_box_dianju");
        rewardBox.PlayClick(OpenBox);
        EventTriggerListener.Get(rewardBgImg.gameObject).onClick = null;
    }

    private void OpenBox()
    {
        // No ads: request at once. At the ad-view limit: a two-button box asks first. Otherwise
        // odd gift ids show an interstitial, even ids a rewarded ad.
        if(!GameManager.S.needShowAds)
        {
            RequireGetReward();
        }
        else if (RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM)
        {
            MessageBox messageBox = new MessageBox();
            messageBox.CreateTwoButtonBox(1005, 300, delegate {
                RequireGetReward();
            },null);
        }
        else if ((int)currentGift.id % 2 != 0)
        {
            GoogleAdsManager.Instance.ShowInterstitial(() => {
                FinishAds();
                RequireGetReward();
            });
        }
        else
        {
            UnityAdsManager.Instance.ShowRewardedAd(ADType.jiesuan, () => {
                FinishAds();
                RequireGetReward();
            }, () => {
                    SkipAds();
                    RequireGetReward();
                }, FailAds
            );
        }
    }

    private void FinishAds()
    {
        // Increments the saved ad-view counter that OpenBox compares with ConstantSet.MAXADSNUM.
        RecordDatas.S.SetKeyValue(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM, RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) + 1);
        ProtoManager.Instance.Send3016(1);
    }

    private void SkipAds()
    {
        FinishAds();
    }

    private void FailAds()
    {
    }

    private void RequireGetReward()
    {
        // Only outside single-game mode; when disconnected it reconnects, applies the login result
        // and calls itself again.
        if(!ProtoManager.Instance.IsSingleGame())
        {
            if (ProtoManager.Instance.IsConnected())
            {
                ProtoManager.Instance.Send3023(2, (int)currentGift.id, 1, (KnifeClientProto.SCGetSpecailModeReward_0x3023 sc) => {
                    OnGetRewardSuccess(sc);
                });
            }
            else
            {
                ProtoManager.Instance.Reconnect((KnifeClientProto.SCLoginTown_0x3000 sc) => {
                    RecordDatas.S.OnLoginSuccess(sc);
                    RequireGetReward();
                });
            }
        }
    }

    private void OnGetRewardSuccess(SCGetSpecailModeReward_0x3023 sc)
    {
        Debugger.Debuger._i("success");
        // The box panel opens first; its callback opens the reward panel, whose callback stores
        // the reward and pops both panels.
        ServerBox serverBox = new ServerBox((int)currentGift.boxId, delegate
        {
            UIManager.S.PushPanel(UIPanelType.RewardPanel, true, false);
            EventManager.S.dispatchEvent("reward", "reward", new ServerReward(RewardState.SPECIALMODE, (int)currentGift.boxId, sc.roles, sc.items, -1, -1, -1, delegate (ServerReward sr)
            {
                this.serverReward = sr;
                UIManager.S.PopPanel();
                UIManager.S.PopPanel();
            }));
        });
        UIManager.S.PushPanel(UIPanelType.BoxPanel, true, false);
        EventManager.S.dispatchEvent("box", "box", serverBox);
    }

    private void StartGame(GameObject obj)
    {
        AudioManager.S.PlayAudio("audio_UI_click", 0f);
        // While a reward is waiting, the start button only plays the box's click animation.
        if(currentGift!=null&& RecordDatas.S.CanGetSawReward(currentGift))
        {
            rewardBox.PlayClick(null);
        }
        else
        {
            GameManager.S.gamemode = GameMode.DianJu;
            PanelLoadingView panel = UIManager.S.PushPanel(UIPanelType.LoadingPanel, true, false) as PanelLoadingView;
            int roleId = (int)RecordDatas.S.GetRandomRoleId();
            panel._ctrl.ResetPlayerID(false, new System.Collections.Generic.List<int>() { roleId });
            panel._ctrl.GenerateAI();
        }
        
    }

    private void Back(GameObject obj)
    {
        AudioManager.S.PlayAudio("audio_UI_click", 0f);
        UIManager.S.PopPanel();
    }

    private void RecordAnimationPosition()
    {
        upPanelPos = upPanelTrans.anchoredPosition;
        downPanelPos = downPanelTrans.anchoredPosition;
        backBtnPos = backBtnTrans.anchoredPosition;
        goldPos = goldTrans.anchoredPosition;
        goBtnPos = goBtnTrans.anchoredPosition;
    }

    private void ResetAnimationPosition()
    {
        upPanelTrans.anchoredPosition = upPanelPos;
        downPanelTrans.anchoredPosition = downPanelPos;
        backBtnTrans.anchoredPosition = backBtnPos;
        goldTrans.anchoredPosition = goldPos;
        goBtnTrans.anchoredPosition = goBtnPos;
    }

	// Update is called once per frame
	void Update () {
        // Counts down to the next midnight of GetCurrentTime once all saw rewards are taken; under
        // a minute it shows whole seconds, so 45.7s reads 45Sec.
        if (RecordDatas.S.GetTotalSawReward())
        {
            System.DateTime now = RecordDatas.S.GetCurrentTime();
            System.DateTime nextDay = now.Date.AddDays(1);
            TimeSpan cTime =  nextDay - now;
            if(cTime.TotalSeconds<60)
            {
                nextCdTimeTxt.text = "Next Cd: "+string.Format(" {0}Sec",Mathf.Clamp(cTime.Seconds,0,60));
            }
            else
            {
                // Minutes are rounded up, carrying into the hours; e.g. 1h 0m 30s shows "1H 1Min"
                // and 59m 30s shows "1H 0Min".
                int minutes = (int)Math.Ceiling(cTime.TotalMinutes);
                nextCdTimeTxt.text = "Next Cd: "+string.Format("{0}H {1}Min",minutes/60,minutes%60);
            }
        }
    }

    void OnDisable()
    {
        // Jumps every running DOTween tween to its end, not only this panel's.
        DOTween.CompleteAll();
        if(rewardBox!=null)
        {
            Destroy(rewardBox.gameObject);
            rewardBox = null;
        }
        for (int i = 0; i < sawProgressItemList.Count; i++)
        {
            Destroy(sawProgressItemList[i].gameObject);
        }
        // Stopped before the fill is set, so the scroll cannot overwrite the snapshot afterwards.
        GameTools.S.EndNumberScroll("SawProgress");
        sliderImage.fillAmount = (float)RecordDatas.S.GetSawWinTime() / RecordDatas.S.GetSawTotalTime();
        sawProgressItemList.Clear();


        lastCoin = RecordDatas.S.GetGoldNum();

        ResetAnimationPosition();

        lastWinTime = RecordDatas.S.GetSawWinTime();
        DecorateManager.RecycleAll();
    }
}
