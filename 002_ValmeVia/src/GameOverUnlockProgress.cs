/*
 * Shows cup progress toward unlocking a role. A fill bar spans a start and an end count, a
 * current-count label rides along the bar, and an unlock effect appears once the end is reached.
 * Awake caches the bar's edges, Init sets the range and role card, and UpdateCup refreshes
 * everything from a cup count using that range.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameOverUnlockProgress : MonoBehaviour
{
    [SerializeField]
    Text startTxt;
    [SerializeField]
    Text currentTxt;
    [SerializeField]
    Text endTxt;
    [SerializeField]
    GameObject startObj;
    [SerializeField]
    GameObject endObj;
    [SerializeField]
    GameObject unlockEffectObj;
    [SerializeField]
    Image slider;
    [SerializeField]
    RoleCardBase unlockRoleCard;

    int startCount;
    int endCount;
    float sliderStartPosX;
    float sliderEndPosX;
    private void Awake()
    {
        // The edges are taken as the bar's local centre x minus and plus half its width; for
        // example, centre 0 and width 400 give -200 and 200.
        sliderStartPosX = slider.transform.localPosition.x - slider.rectTransform.sizeDelta.x / 2;
        sliderEndPosX = slider.transform.localPosition.x + slider.rectTransform.sizeDelta.x / 2;
    }

    public void Init(int startNum, int endNum, int currentCup, int unlockRoleId)
    {
        startCount = startNum;
        endCount = endNum;
        startTxt.text = startNum.ToString();
        endTxt.text = endNum.ToString();
        UpdateCup(currentCup);
        unlockRoleCard.SetData(unlockRoleId);
        transform.DOLocalMoveY(-235, 0.3f).SetEase(Ease.OutBack);
    }

    public void UpdateCup(int currentCup)
    {
        currentTxt.text = currentCup.ToString();
        // The label is blanked at or below the start and at or above the end.
        if (currentCup <= startCount)
        {
            currentTxt.text = string.Empty;
        }
        else if (currentCup >= endCount)
        {
            currentTxt.text = string.Empty;
            // The effect is only ever switched on here; OnDisable switches it off again.
            if (!unlockEffectObj.activeSelf)
            {
                unlockEffectObj.SetActive(true);
            }
        }

        startObj.SetActive(currentCup >= startCount);
        endObj.SetActive(currentCup >= endCount);
        // Fraction along the range. With start 100 and end 200, a count of 150 gives 0.5, and 250
        // clamps to 200, giving 1.
        var value = (float)(Mathf.Clamp(currentCup, startCount, endCount) - startCount) / (endCount - startCount);
        slider.fillAmount = value;
        // The label's x moves between the cached edges by the same fraction as the fill.
        currentTxt.transform.localPosition = new Vector3(sliderStartPosX + (sliderEndPosX - sliderStartPosX) * value, currentTxt.transform.localPosition.y, currentTxt.transform.localPosition.z);
    }
    void OnDisable()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, -560, transform.localPosition.z);
        unlockEffectObj.SetActive(false);
    }
}
