/*
 * Animates a mission progress card on the game-over screen. It looks up the mission for the
 * activity and shows the old progress. It slides the card up, scrolls the count from the old value
 * to newCount, holds for a second, slides back to -450 and then calls onFinish. If no mission
 * matches the activity id, it returns early and onFinish is never called. OnDisable puts the card
 * back at -450 so the next show slides in from the same place.
 */
using ValmeVia;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;
using DG.Tweening;
using KnifeCommonProto;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOverTask : MonoBehaviour
{
    [SerializeField]
    Text taskNameTxt;
    [SerializeField]
    Text progressTxt;
    [SerializeField]
    RectTransform progressSliderTrans;
    [SerializeField]
    Image bgImg;
    [SerializeField]
    Sprite normalSp;
    [SerializeField]
    Sprite finishSp;

    public void ShowChange(RandActivity randActivity, int newCount, Action onFinish)
    {
        bgImg.sprite = normalSp;
        MissionProperty missionProp = null;
        // A missing id leaves missionProp null, which the next check turns into an early return.
        DataManager._missionPropertyList.TryGetValue((int)randActivity.id, out missionProp);
        if (missionProp == null)
        {
            return;
        }
        int showCount = RecordDatas.S.GetMissionShowCount(missionProp);
        // description holds a numeric language id, and the text it resolves to is used as a format
        // string that receives showCount.
        taskNameTxt.text = string.Format(DataManager.S.GetLanguageByID(int.Parse(missionProp.description)), showCount);
        progressTxt.text = randActivity.value + "/" + missionProp.targetCount;
        // The bar width is the fraction done times 366 units, clamped to 0..366; for example, 3 of
        // 10 gives 109.8.
        progressSliderTrans.sizeDelta = new Vector2(Mathf.Clamp(((float)randActivity.value / missionProp.targetCount) * 366, 0, 366), progressSliderTrans.sizeDelta.y);
        transform.DOLocalMoveY(-345, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {
            // The step passed is +0.2 when newCount is above the old value and -0.2 otherwise, so
            // the scroll can also count down.
            GameTools.S.StartNumberScroll_Speed("GameOver_TaskNumber", (int)randActivity.value, newCount, (newCount > (int)randActivity.value ? 0.2f : -0.2f), 0.01f, (float value) => {
                progressTxt.text = Mathf.Round(value) + "/" + missionProp.targetCount;
                progressSliderTrans.sizeDelta = new Vector2(Mathf.Clamp((value / missionProp.targetCount) * 366, 0, 366), progressSliderTrans.sizeDelta.y);
                // Once the rounded value reaches the target, the finish sprite stays until the
                // next ShowChange resets it to normalSp.
                if (Mathf.Round(value) >= missionProp.targetCount)
                    {
                    bgImg.sprite = finishSp;
                }
            }, (float value) => {
                // This runs when the scroll ends: after a 1 s delay the card slides out, then the
                // callback fires.
                transform.DOLocalMoveY(-450, 0.3f).SetDelay(1).OnComplete(() => {
                    if (onFinish != null)
                        {
                        onFinish();
                    }    
                });
            });
        });
    }
    void OnDisable()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, -450, transform.localPosition.z);
    }
}
