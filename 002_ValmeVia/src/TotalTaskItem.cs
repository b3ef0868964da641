/*
 * Shows one task slot in one of three views: a reward box that claims on click, a paused box with
 * progress, description and refresh button, or a countdown to the next task. Each Set method
 * records the slot's id and position, which the controller uses to match server replies, and shows
 * only its own view. Box prefabs are kept per view and reused while the box id stays the same.
 * Click callbacks fire once and are armed again by the next matching Set call.
 */
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using KnifeKeyProto;

public class TotalTaskItem : MonoBehaviour {
    [SerializeField]
    private float sliderMaxValue = 290;

    [Header("Reward")]
    [SerializeField]
    private GameObject rewardObj;
    [SerializeField]
    private Transform rewardBoxParent;

    [Header("TaskDoing")]
    [SerializeField]
    private GameObject taskDoingObj;
    [SerializeField]
    private Transform taskDoingBoxParent;
    [SerializeField]
    private RectTransform taskSliderTrans;
    [SerializeField]
    private Text taskProgressTxt;
    [SerializeField]
    private Text taskDescriptionTxt;
    [SerializeField]
    private GameObject resetBtnObj;

    [Header("Finish")]
    [SerializeField]
    private GameObject finishObj;
    [SerializeField]
    private Transform clockPointTrans;
    [SerializeField]
    private Text missionTimerTxt;

    private int id;
    private int pos;
    /// <summary>
    /// Box id of the last reward or in-progress state; SetFinishState leaves it unchanged.
    /// </summary>
    private int boxId;

    private Action onResetActivity;
    private Action<TotalTaskItem> onClickRewardBox;

    /// <summary>
    /// Box instances for the reward and in-progress views, each loaded under its own parent and
    /// tagged with its box id.
    /// </summary>
    private RewardBox rewardRB;
    private RewardBox taskDoingRB;

    private void Awake() {
        EventTriggerListener.Get(rewardObj).onClick = OnClickRewardBox;
        EventTriggerListener.Get(resetBtnObj).onClick = OnClickResetBtn;
    }

    public void SetRewardState(int _id, int _boxId, int _pos, Action<TotalTaskItem> _onClickRewardBox) {
        id = _id;
        pos = _pos;
        boxId = _boxId;
        rewardObj.SetActive(true);
        taskDoingObj.SetActive(false);
        finishObj.SetActive(false);

        bool newCreate = false;

        //检测是否已创建当前boxid 动画
        if (rewardRB == null) {  //没创建
            newCreate = true;
        } else if (rewardRB.GetBoxId() != boxId) { //已创建 但id不一样 销毁 加载新的预制体 
            newCreate = true;
            GameObject.Destroy(rewardRB.gameObject);
        } else {  //已创建 且id一样
            newCreate = false; //不用创建
            rewardRB.PlayIdle();//播放Idle动画
        }
        if (newCreate) {
            // Loads the prefab by box id, so box id 102 loads Prefabs/RewardBoxes/box_102. It then
            // stores the id for the reuse check on the next call.
            rewardRB = (GameObject.Instantiate(Resources.Load("Prefabs/RewardBoxes/box_" + boxId), rewardBoxParent) as GameObject).GetComponent<RewardBox>();
            rewardRB.SetBoxId(boxId);
            rewardRB.PlayIdle();
        }

        onClickRewardBox = _onClickRewardBox;
    }

    public void SetTaskDoingState(int _id, int _boxId, int _pos, int currentCount, int totalCount, string description, Action _onResetActivity) {
        id = _id;
        pos = _pos;
        boxId = _boxId;
        taskDoingObj.SetActive(true);
        rewardObj.SetActive(false);
        finishObj.SetActive(false);

        bool newCreate = false;

        //检测是否已创建当前boxid 动画
        if (taskDoingRB == null) {  //没创建
            newCreate = true;
        } else if (taskDoingRB.GetBoxId() != boxId) { //已创建 但id不一样 加载新的预制体 
            newCreate = true;
            GameObject.Destroy(taskDoingRB.gameObject);
        } else {  //已创建 且id一样
            newCreate = false; //不用创建
            taskDoingRB.PlayPause();//播放Pause动画
        }
        if (newCreate) {
            taskDoingRB = (GameObject.Instantiate(Resources.Load("Prefabs/RewardBoxes/box_" + boxId), taskDoingBoxParent) as GameObject).GetComponent<RewardBox>();
            taskDoingRB.SetBoxId(boxId);
            taskDoingRB.PlayPause();
        }

        // Width is the done fraction of sliderMaxValue, clamped: with 290, 3 of 10 gives 87.
        taskSliderTrans.sizeDelta = new Vector2(Mathf.Clamp(sliderMaxValue * currentCount / totalCount, 0, sliderMaxValue), taskSliderTrans.sizeDelta.y);
        taskProgressTxt.text = currentCount + "/" + totalCount;
        // description holds a language id as text; the localized string's {0} is filled with
        // totalCount.
        taskDescriptionTxt.text = string.Format(DataManager.S.GetLanguageByID(int.Parse(description)), totalCount);

        this.onResetActivity = _onResetActivity;
        // The refresh button shows only while the stored refresh count is below
        // ConstantSet.MAXRESETACTIVITYNUM.
        resetBtnObj.SetActive(RecordDatas.S.GetValueByKey(Key.KEY_RESET_ACTIVITY_NUM) < ConstantSet.MAXRESETACTIVITYNUM);
    }

    public void SetFinishState(int _id, int _pos, uint nextMissionTime) {
        id = _id;
        pos = _pos;
        finishObj.SetActive(true);
        rewardObj.SetActive(false);
        taskDoingObj.SetActive(false);
        // A second call stops the earlier timer, so only the newest one writes the label.
        StopCoroutine("ShowNextMissionTimer");
        StartCoroutine("ShowNextMissionTimer", nextMissionTime);
    }

    public void UpdateRefreshBtnState() {
        // Called by the controller for slots that were not refreshed, so they apply a changed
        // refresh count.
        resetBtnObj.SetActive(RecordDatas.S.GetValueByKey(Key.KEY_RESET_ACTIVITY_NUM) < ConstantSet.MAXRESETACTIVITYNUM);
    }

    public int GetId() {
        return id;
    }

    public int GetPos() {
        return pos;
    }

    public int GetBoxId() {
        return boxId;
    }

    private void OnClickResetBtn(GameObject btn) {
        AudioManager.S.PlayAudio("audio_UI_click", 0f);
        if (onResetActivity != null) {
            onResetActivity();
            // Cleared after firing so a second click cannot send a second refresh;
            // SetTaskDoingState arms it again.
            onResetActivity = null;
        }
        Debugger.Debuger._i("BoxId " + boxId);
        // The SendGA event is sent on every click, even when the callback was already used.
        switch (boxId) {
            case 101:
                PPManager.SendGA("ga_reload_task_simple");
                break;
            case 102:
                PPManager.SendGA("ga_reload_task_normal");
                break;
            case 103:
                PPManager.SendGA("ga_reload_task_hard");
                break;
            default:
                break;
        }
    }

    private void OnClickRewardBox(GameObject btn) {
        AudioManager.S.PlayAudio("audio_UI_click", 0f);
        //播放点击动画 动画播放完毕后在回调
        if (rewardRB != null) {
            // The claim waits for the box's click animation. The callback is then cleared, so
            // further clicks claim nothing until SetRewardState runs again.
            rewardRB.PlayClick(() => {

                if (onClickRewardBox != null) {
                    onClickRewardBox(this);
                    onClickRewardBox = null;
                }
            });
        }
    }

    IEnumerator ShowNextMissionTimer(uint nextMissionTime) {
        DateTime targetTime = ConstantSet.ORIGINTIME.AddSeconds(nextMissionTime);
        while (true) {
            TimeSpan timeSpan = targetTime - RecordDatas.S.GetCurrentTime();
            // Under a minute the seconds part is shown, clamped at 0 once the time has passed.
            // Otherwise minutes round up, so 1 h 30 min 20 s shows as 1H 31Min.
            if (timeSpan.TotalSeconds < 60) {
                missionTimerTxt.text = string.Format(" {0}Sec", Mathf.Clamp(timeSpan.Seconds, 0, 60));
            } else {
                int minutes = (int)Math.Ceiling(timeSpan.TotalMinutes);
                missionTimerTxt.text = string.Format("{0}H {1}Min", minutes / 60, minutes % 60);
            }
            yield return 0;
        }
    }

    private void OnDisable() {
        // Stops the countdown; SetFinishState must be called again to restart it.
        StopCoroutine("ShowNextMissionTimer");
    }
}
