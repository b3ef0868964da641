/*
 * Runs the task panel. On enable it fills each task slot from the sorted activity list, slides the
 * slots in and listens for refresh results. On disable it finishes tweens, puts the slots and back
 * button back, and stops listening. Refresh and reward clicks from slots may first pass an
 * interstitial ad, then go to the server, reconnecting when offline. Refresh replies redraw the
 * matching slot, and a claimed reward passes through the box and reward panels before Back hands
 * it on.
 */
using UnityEngine;
using System.Collections.Generic;
using KnifeCommonProto;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;
using DG.Tweening;
using KnifeClientProto;
using Debugger;
using UnityEngine.UI;
using KnifeKeyProto;

public class TotalTaskCtrl : MonoBehaviour {
    [SerializeField]
    private RectTransform backBtnTrans;
    [SerializeField]
    private TotalTaskItem[] taskItems;
    private Vector3 initBackBtnPos;
    /// <summary>
    /// Start positions are saved in Awake and restored in OnDisable; the array has three entries,
    /// so no more than three slots can be saved.
    /// </summary>
    private Vector3[] taskItemInitPos = new Vector3[3];

    /// <summary>
    /// Position of the slot this panel asked to refresh, or -1 when no refresh is pending; it lets
    /// the 3009 handler tell its own request from other updates.
    /// </summary>
    private int resetActivityPos = -1;

    /// <summary>
    /// Reward kept after the reward panel closes and dispatched once by Back.
    /// </summary>
    private ServerReward serverReward;

    private void Awake() {
        EventTriggerListener.Get(backBtnTrans.gameObject).onClick = Back;
        initBackBtnPos = backBtnTrans.anchoredPosition3D;
        for (int i = 0; i < taskItems.Length; i++) {
            taskItemInitPos[i] = taskItems[i].transform.localPosition;
        }
    }

    private void OnEnable() {
        InitTaskItems();
        PlayEnterAnimation();
        ProtoManager.Instance.onResult3009 += OnResetActivitySuccess;
    }

    /// <summary>
    /// 初始化任务列表
    /// </summary>
    private void InitTaskItems() {
        // Activity i is drawn into slot i; null entries leave that slot as it was.
        List<RandActivity> activityList = DataManager.S.GetSortedActivity(RecordDatas.S.GetTotalTask());
        for (int i = 0; i < activityList.Count; i++) {
            if (activityList[i] != null) {
                ShowTaskItem(activityList[i], taskItems[i]);
            }
        }
    }

    /// <summary>
    /// 显示任务
    /// </summary>
    private void ShowTaskItem(RandActivity randActivity, TotalTaskItem taskItem) {
        // The view is chosen in order: a positive downTime means countdown. Otherwise a value
        // below targetCount means in progress, so 3 of 5 shows a bar and 5 of 5 shows the reward
        // box. An activity with no mission data is drawn only when its id is 0, as a countdown.
        MissionProperty missionProperty;
        DataManager._missionPropertyList.TryGetValue((int)randActivity.id, out missionProperty);
        if (missionProperty != null) {
            if (randActivity.downTime > 0) {    // 已完成状态
                taskItem.SetFinishState((int)randActivity.id, (int)randActivity.pos, randActivity.downTime);
            } else {
                if (randActivity.value < missionProperty.targetCount) {    // 任务进行中状态
                    taskItem.SetTaskDoingState((int)randActivity.id, missionProperty.rewardBoxId, (int)randActivity.pos, (int)randActivity.value, RecordDatas.S.GetMissionShowCount(missionProperty), missionProperty.description, () => {
                        OnResetActivity((int)randActivity.pos);
                    });
                } else {    // 任务完成未领取奖励状态
                    taskItem.SetRewardState((int)randActivity.id, missionProperty.rewardBoxId, (int)randActivity.pos, OnGetReward);
                }
            }
        } else {    // 无任务已完成最后的任务
            if (randActivity.id == 0) // 第0个任务代表完成下一波倒计时
                taskItem.SetFinishState((int)randActivity.id, (int)randActivity.pos, randActivity.downTime);
        }
    }

    /// <summary>
    /// 播放进入动画
    /// </summary>
    private void PlayEnterAnimation() {
        for (int i = 0; i < taskItems.Length; i++) {
            // Slot i slides to x = 410 * (i - 1), so -410, 0 and 410, each starting 0.1 s after
            // the one before. The back button slides to x 42 once the third slot lands.
            Tween tween = taskItems[i].transform.DOLocalMoveX(410 * (i - 1), 0.3f).SetDelay(i * 0.1f).SetEase(Ease.OutBack);
            if (i == 2) {
                tween.OnComplete(() => backBtnTrans.DOAnchorPosX(42, 0.3f));
            }
        }
        AudioManager.S.PlayAudio("audio_UI_ListPopUp", 0f);
    }

    /// <summary>
    /// 刷新按钮点击
    /// </summary>
    private void OnResetActivity(int pos) {
        // When a refresh has already been used this only shows a notice.
        if (RecordDatas.S.GetValueByKey(Key.KEY_RESET_ACTIVITY_NUM) >= ConstantSet.MAXRESETACTIVITYNUM) {
            MessageBox msg = new MessageBox();
            msg.CreateOneButtonBox(1005, 1008);
            return;
        }
        // Without ads the refresh goes straight to the server. With ads it needs an interstitial
        // first, unless the ad count has reached its cap, in which case only a notice shows and
        // nothing is refreshed.
        if (!GameManager.S.needShowAds) {
            RequireResetActivity(pos);
        } else if (RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM) {
            MessageBox msg = new MessageBox();
            msg.CreateOneButtonBox(1005, 307);
        } else {
            GoogleAdsManager.Instance.ShowInterstitial(() => {
                FinishAds();
                RequireResetActivity(pos);
            });
        }
    }

    /// <summary>
    /// 领取任务奖励
    /// </summary>
    private void OnGetReward(TotalTaskItem totalTaskItem) {
        // Same ad gate as a refresh, but at the ad cap the two-button box still lets the player
        // claim without an ad.
        if (!GameManager.S.needShowAds) {
            RequireGetReward(totalTaskItem);
        } else if (RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM) {
            MessageBox msg = new MessageBox();
            msg.CreateTwoButtonBox(1005, 300, () => {
                RequireGetReward(totalTaskItem);
            });
        } else {
            GoogleAdsManager.Instance.ShowInterstitial(() => {
                FinishAds();
                RequireGetReward(totalTaskItem);
            });
        }
        // The SendGA event is sent on each call here, before any ad or server reply.
        switch (totalTaskItem.GetBoxId()) {
            case 101:
                PPManager.SendGA("ga_getreward_task_simple");
                break;
            case 102:
                PPManager.SendGA("ga_getreward_task_normal");
                break;
            case 103:
                PPManager.SendGA("ga_getreward_task_hard");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 广告播放完毕
    /// </summary>
    private void FinishAds() {
        // Adds one to the stored ad count that the cap checks read, then calls Send3016 with 1.
        RecordDatas.S.SetKeyValue(Key.KEY_SEE_ADVER_NUM, RecordDatas.S.GetValueByKey(Key.KEY_SEE_ADVER_NUM) + 1);
        ProtoManager.Instance.Send3016(1);
    }

    /// <summary>
    /// 跳过广告
    /// </summary>
    private void SkipAds() {
        FinishAds();
    }

    /// <summary>
    /// 广告播放失败
    /// </summary>
    private void FailAds() {

    }

    /// <summary>
    /// 请求刷新任务
    /// </summary>
    private void RequireResetActivity(int pos) {
        // Saved before sending so the 3009 reply handler can match it. In single-game mode nothing
        // is sent; when offline the call reconnects, applies the login data and tries again.
        resetActivityPos = pos;
        if (!ProtoManager.Instance.IsSingleGame()) {
            if (ProtoManager.Instance.IsConnected()) {
                ProtoManager.Instance.Send3009(pos);
            } else {
                MessageBox msg = new MessageBox();
                ProtoManager.Instance.Reconnect((SCLoginTown_0x3000 sc) => {
                    RecordDatas.S.OnLoginSuccess(sc);
                    RequireResetActivity(pos);
                });
            }
        }
    }

    /// <summary>
    /// 请求领取任务奖励
    /// </summary>
    private void RequireGetReward(TotalTaskItem totalTaskItem) {
        if (!ProtoManager.Instance.IsSingleGame()) {
            if (ProtoManager.Instance.IsConnected()) {
                // The reply callback is tied to this slot so the success handler knows which box
                // was claimed.
                ProtoManager.Instance.Send3010(totalTaskItem.GetPos(), (SCGetActivityReward_0x3010 sc) => {
                    OnGetRewardSuccess(sc, totalTaskItem);
                });
            } else {
                ProtoManager.Instance.Reconnect((SCLoginTown_0x3000 sc) => {
                    RecordDatas.S.OnLoginSuccess(sc);
                    RequireGetReward(totalTaskItem);
                });
            }
        }
    }

    /// <summary>
    /// 任务刷新成功
    /// </summary>
    private void OnResetActivitySuccess(SCResetActivity_0x3009 sc) {
        for (int i = 0; i < taskItems.Length; i++) {
            if (taskItems[i].GetPos() == sc.activity.pos) {
                TotalTaskItem refreshItem = taskItems[i];
                // A reply for the slot this panel asked to refresh, carrying a new id, flips the
                // slot 180 degrees, resets its rotation, then draws the new task and counts one
                // refresh. A reply with the same id only redraws and leaves the request pending.
                if (resetActivityPos == taskItems[i].GetPos() && (long)sc.activity.id != taskItems[i].GetId()) {
                    refreshItem.transform.DOLocalRotate(Vector3.up * 180f, 0.3f).SetEase(Ease.Flash).OnComplete(() => {
                        refreshItem.transform.localEulerAngles = Vector3.zero;
                        ShowTaskItem(sc.activity, refreshItem);
                    });
                    resetActivityPos = -1;
                    RecordDatas.S.SetKeyValue(Key.KEY_RESET_ACTIVITY_NUM, (RecordDatas.S.GetValueByKey(Key.KEY_RESET_ACTIVITY_NUM) + 1));
                } else {
                    ShowTaskItem(sc.activity, refreshItem);
                }
            } else {
                // Other slots recheck whether their refresh button should still show, since the
                // refresh count may have changed.
                taskItems[i].UpdateRefreshBtnState();
            }
        }
    }

    /// <summary>
    /// 领取奖励成功
    /// </summary>
    private void OnGetRewardSuccess(SCGetActivityReward_0x3010 sc, TotalTaskItem totalTaskItem) {
        Debuger._i("success");
        // The box panel is pushed first; its callback pushes the reward panel, whose back callback
        // pops both panels and keeps the reward for Back.
        ServerBox box = new ServerBox(totalTaskItem.GetBoxId(), () => {
            UIManager.S.PushPanel(UIPanelType.RewardPanel);
            EventManager.S.dispatchEvent("reward", "reward", new ServerReward(RewardState.TOTALTASK, totalTaskItem.GetBoxId(), sc.roles, sc.items, _onBack: (ServerReward sr) => {
                UIManager.S.PopPanel();
                UIManager.S.PopPanel();
                serverReward = sr;
            }));
        });
        UIManager.S.PushPanel(UIPanelType.BoxPanel);
        EventManager.S.dispatchEvent("box", "box", box);
    }

    /// <summary>
    /// 返回
    /// </summary>
    /// <param name="btn"></param>
    private void Back(GameObject btn) {
        AudioManager.S.PlayAudio("audio_UI_click", 0f);
        UIManager.S.PopPanel();
        if (serverReward != null) {
            // Hands the kept reward on once after this panel is popped, then forgets it.
            EventManager.S.dispatchEvent("KEY_SERVER_REWARD", string.Empty, serverReward);
            serverReward = null;
        }
    }

    private void OnDisable() {
        // Completes every running DOTween tween, not just this panel's, so slide-ins end before
        // the saved positions are put back.
        DOTween.CompleteAll();
        backBtnTrans.anchoredPosition3D = initBackBtnPos;
        for (int i = 0; i < taskItems.Length; i++) {
            taskItems[i].transform.localPosition = taskItemInitPos[i];
        }
        // Pairs with the subscription in OnEnable so a hidden panel does not handle refresh
        // replies.
        ProtoManager.Instance.onResult3009 -= OnResetActivitySuccess;
    }

    private void Update() {

    }
}
