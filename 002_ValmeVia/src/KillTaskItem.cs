/*
 * Shows one task slot in one of three views at a time: a pulsing reward box the player can click,
 * a progress bar with a count, or a countdown to the next mission. Each Set method turns on its
 * own view and turns off the other two. The reward and progress views also store the box id that
 * the one-shot click callback later receives. The pulse tween and the countdown coroutine are both
 * stopped when the object is disabled.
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
public class KillTaskItem : MonoBehaviour {
    /// <summary>
    /// sliderMaxValue
    /// </summary>
    [SerializeField]
    private float sliderMaxValue = 290;

    [Header("Reward")]
    [SerializeField]
    private GameObject rewardObj;
    [SerializeField]
    private Image rewardBoxImg;
    /// <summary>
    /// Pulse tween on the box image's parent, kept so it can be killed before a new one starts and
    /// again on disable.
    /// </summary>
    private DG.Tweening.Tween rewardBoxTween;

    [Header("TaskDoing")]
    [SerializeField]
    private GameObject taskDoingObj;
    [SerializeField]
    private Image taskDoingBoxImg;
    [SerializeField]
    private RectTransform taskSliderTrans;
    [SerializeField]
    private Text taskProgressTxt;

    [Header("Finish")]
    [SerializeField]
    private GameObject finishObj;
    [SerializeField]
    private Transform clockPointTrans;
    [SerializeField]
    private Text missionTimerTxt;

    private Action<int> onClickRewardBox;
    private int mBoxId;

    private void Awake() {
        // The listener sits on the box image, so clicks elsewhere in the slot do nothing.
        EventTriggerListener.Get(rewardBoxImg.gameObject).onClick = OnClickRewardBox;
    }

    /// <summary>
    /// The box pulses at 1.2x scale forever until OnDisable kills the tween. Calling this again
    /// kills the earlier tween before starting the next one.
    /// </summary>
    public void SetRewardState(int boxId, Action<int> _onClickRewardBox) {
        rewardObj.SetActive(true);
        taskDoingObj.SetActive(false);
        finishObj.SetActive(false);

        // Resets the image's own scale; the pulse scales the parent, which OnDisable resets.
        rewardBoxImg.transform.localScale = Vector3.one;
        rewardBoxImg.sprite = Resources.Load<Sprite>("Images/RewardBoxes/box_" + boxId);
        rewardBoxImg.SetNativeSize();
        if (rewardBoxTween != null) rewardBoxTween.Kill();
        rewardBoxTween = rewardBoxImg.transform.parent.DOScale(Vector3.one * 1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);

        onClickRewardBox = _onClickRewardBox;
        mBoxId = boxId;
    }

    public void SetTaskDoingState(int boxId, int currentCount, int totalCount) {
        taskDoingObj.SetActive(true);
        rewardObj.SetActive(false);
        finishObj.SetActive(false);

        taskDoingBoxImg.sprite = Resources.Load<Sprite>("Images/RewardBoxes/box_" + boxId);
        taskDoingBoxImg.SetNativeSize();

        // Width is the done fraction of sliderMaxValue, clamped to the bar: with 290, 3 of 10
        // gives 87, and 12 of 10 is held at 290.
        taskSliderTrans.sizeDelta = new Vector2(Mathf.Clamp(sliderMaxValue * currentCount / totalCount, 0, sliderMaxValue), taskSliderTrans.sizeDelta.y);
        taskProgressTxt.text = currentCount + "/" + totalCount;
        mBoxId = boxId;
    }

    public void SetFinishState(uint nextMissionTime) {
        finishObj.SetActive(true);
        rewardObj.SetActive(false);
        taskDoingObj.SetActive(false);
        // Stopping by name first means a second call replaces the running countdown instead of
        // adding another one.
        StopCoroutine("ShowNextMissionTimer");
        StartCoroutine("ShowNextMissionTimer", nextMissionTime);
    }

    private void OnClickRewardBox(GameObject btn) {
        if (onClickRewardBox != null) {
            onClickRewardBox(mBoxId);
            // Cleared after firing so repeated clicks claim only once; SetRewardState arms it
            // again.
            onClickRewardBox = null;
        }
    }

    IEnumerator ShowNextMissionTimer(uint nextMissionTime) {
        // nextMissionTime counts seconds from ConstantSet.ORIGINTIME.
        DateTime targetTime = ConstantSet.ORIGINTIME.AddSeconds(nextMissionTime);
        while (true) {
            TimeSpan timeSpan = targetTime - RecordDatas.S.GetCurrentTime();
            // Days are folded into hours, so 1 day 2 hours shows as 26. Minutes are rounded up,
            // carrying into the hours, so 59m 30s shows as 01:00.
            int hours = (int)Math.Ceiling(timeSpan.TotalMinutes) / 60;
            int minutes = (int)Math.Ceiling(timeSpan.TotalMinutes) % 60;
            missionTimerTxt.text = string.Format("{0}:{1}", hours < 10 ? "0" + hours : hours.ToString(), minutes < 10 ? "0" + minutes : minutes.ToString());
            // Redraws the label every frame until the coroutine is stopped.
            yield return 0;
        }
    }

    private void OnDisable() {
        if (rewardBoxTween != null) {
            rewardBoxTween.Kill();
            rewardBoxImg.transform.parent.localScale = Vector3.one;
        }
        StopCoroutine("ShowNextMissionTimer");
    }
}
