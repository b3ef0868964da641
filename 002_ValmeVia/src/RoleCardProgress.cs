/*
 * Shows a role's progress as a count label and a bar whose width is a share of fullSliderValue.
 * ShowProgress reads the role's state from RecordDatas and caches the role id and the current and
 * total counts. AddProgress animates from those cached values, so ShowProgress must run first. The
 * bar background uses the upgrade sprite whenever CanUpgradeRole returns true. OnDisable stops any
 * running animation for the cached role.
 */
using UnityEngine;
using UnityEngine.UI;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;

public class RoleCardProgress : MonoBehaviour 
{
    [SerializeField] private RectTransform progressSliderTrans;
    [SerializeField] private Image progressIconImg;
    [SerializeField] private Image sliderBgImg;
    [SerializeField] private Text roleLvTxt;
    [SerializeField] private Text roleProgressTxt;
    [SerializeField] private Sprite normalSliderSp;
    [SerializeField] private Sprite upgradeSliderSp;
    [SerializeField] private RoleCardBase roleCardInSlider;
    /// <summary>
    /// Bar width at 100 percent; the bar's sizeDelta.x is always set to a share of this value.
    /// </summary>
    [SerializeField] private float fullSliderValue;
    
    
    
    /// <summary>
    /// Set by ShowProgress and read by AddProgress and OnDisable to build the animation key.
    /// </summary>
    private int currentRoleId;
    private int currentProgressNum;
    private int totalProgressNum;

    public void ShowProgress(int roleId)
    {
        PlayerProperty playerProperty = DataManager._playerPropertyList[roleId];
        if (RecordDatas.S.HasRole(roleId))
        {
            int roleLvl = RecordDatas.S.GetRoleLevel(roleId);
            roleLvTxt.text = roleLvl.ToString();
            // Owned roles below level 10 show level-up progress; at level 10 or above the bar is
            // drawn full with a Max Level label.
            if(roleLvl < 10)
            {
                int[] nums = RecordDatas.S.GetRoleLevelUpProgress(roleId);
                currentProgressNum = nums[0];
                totalProgressNum = nums[1];
                roleProgressTxt.text = currentProgressNum + "/" + totalProgressNum;
                // Width is the completed share of fullSliderValue, clamped to its range: with
                // fullSliderValue 200, 3 of 4 gives 200*3/4 = 150, and 5 of 4 is clamped to 200.
                progressSliderTrans.sizeDelta = new Vector2(Mathf.Clamp(fullSliderValue * currentProgressNum / totalProgressNum, 0, fullSliderValue), progressSliderTrans.sizeDelta.y);
            }
            else
            {
                roleProgressTxt.text = "Max Level";
                progressSliderTrans.sizeDelta = new Vector2(fullSliderValue, progressSliderTrans.sizeDelta.y);
            }
            progressIconImg.gameObject.SetActive(true);
            roleCardInSlider.gameObject.SetActive(false);
        }
        else
        {
            roleLvTxt.text = string.Empty;
            // Unowned roles show ad-watch progress when adUnlockNum is positive, else fragment
            // progress with the role's card shown in place of the icon.
            if (playerProperty.adUnlockNum > 0)
            {
                //获得广告进度
                int[] nums = RecordDatas.S.GetRoleAdNumProgress(roleId);
                currentProgressNum = nums[0];
                totalProgressNum = nums[1];
                roleProgressTxt.text = currentProgressNum + "/" + totalProgressNum;
                progressSliderTrans.sizeDelta = new Vector2(Mathf.Clamp(fullSliderValue * currentProgressNum / totalProgressNum, 0, fullSliderValue), progressSliderTrans.sizeDelta.y);
                progressIconImg.gameObject.SetActive(true);
                roleCardInSlider.gameObject.SetActive(false);

            }
            else
            {
                //获得碎片进度
                int[] nums = RecordDatas.S.GetRoleFragmentNumProgress(roleId);
                currentProgressNum = nums[0];
                totalProgressNum = nums[1];
                roleProgressTxt.text = currentProgressNum + "/" + totalProgressNum;
                progressSliderTrans.sizeDelta = new Vector2(Mathf.Clamp(fullSliderValue * currentProgressNum / totalProgressNum, 0, fullSliderValue), progressSliderTrans.sizeDelta.y);
                progressIconImg.gameObject.SetActive(false);
                roleCardInSlider.gameObject.SetActive(true);
                roleCardInSlider.SetData(roleId);
            }
        }
        if (RecordDatas.S.CanUpgradeRole(roleId, -1))
        {
            sliderBgImg.sprite = upgradeSliderSp;
        }
        else
        {
            sliderBgImg.sprite = normalSliderSp;
        }
        // Cached last so AddProgress and OnDisable target this role.
        currentRoleId = roleId;
    }
    public void AddProgress(int num)
    {
        if (RecordDatas.S.GetRoleLevel(currentRoleId) < 10)
        {
            // Scrolls from the cached count to count+num. Each step redraws the label, width and
            // sprite from the intermediate value. Only the finishing callback adds num to
            // currentProgressNum, so the cached count lags behind the display until the scroll
            // ends.
            GameTools.S.StartNumberScroll_Time("AddProgress " + currentRoleId, currentProgressNum, currentProgressNum + num, 1, 0.05f, (float value) =>
            {
                roleProgressTxt.text = value + "/" + totalProgressNum;
                progressSliderTrans.sizeDelta = new Vector2(Mathf.Clamp(fullSliderValue * value / totalProgressNum, 0, fullSliderValue), progressSliderTrans.sizeDelta.y);
                if (RecordDatas.S.CanUpgradeRole(currentRoleId, (int)value))
                {
                    sliderBgImg.sprite = upgradeSliderSp;
                }
                else
                {
                    sliderBgImg.sprite = normalSliderSp;
                }
            }, (float value) =>
            {
                currentProgressNum += num;
            });
        }
        else
        {
            // At max level the count is replaced by the label and the bar width is left unchanged.
            roleProgressTxt.text = "Max Level";
            sliderBgImg.sprite = normalSliderSp;
        }
    }
    void OnDisable()
    {
        // Uses the same key that AddProgress builds, so it ends the scroll for the role last
        // shown.
        GameTools.S.EndNumberScroll("AddProgress " + currentRoleId);
    }
}
