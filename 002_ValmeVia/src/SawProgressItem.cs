/*
 * One node on a level progress path: Init sets its id, position, name and line sprite, and picks
 * the reward state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SawProgressItem : MonoBehaviour
{
    [SerializeField]
    private GameObject rewardObj;

    [SerializeField]
    private GameObject getRewardObj;

    [SerializeField]
    private Image rewardImg;

    [SerializeField]
    private Image lineImg;

    [SerializeField]
    private Sprite passLineSprite;

    [SerializeField]
    private Sprite notPassLineSprite;

    private int levelId;

    public void Init(int id, bool getBox, Sprite boxSprite, Vector3 initPos,bool hasPassed)
    {
        levelId = id;
        // A null boxSprite means no reward and hides both icons; otherwise getBox chooses between
        // the claimed icon and the unclaimed box sprite at native size.
        if (boxSprite == null)
        {
            rewardObj.SetActive(false);
            getRewardObj.SetActive(false);
        }
        else
        {
            if (getBox)
            {
                rewardObj.SetActive(false);
                getRewardObj.SetActive(true);
            }
            else
            {
                rewardObj.SetActive(true);
                getRewardObj.SetActive(false);
                rewardImg.sprite = boxSprite;
                rewardImg.SetNativeSize();
            }
        }
        // The line sprite depends only on hasPassed, independent of the reward state.
        lineImg.sprite = hasPassed ? passLineSprite : notPassLineSprite;
        transform.localPosition = initPos;
        name = id.ToString();
    }

    /// <summary>
    /// Switches to the claimed icon without touching rewardImg.
    /// </summary>
    public void GetBox()
    {
        rewardObj.SetActive(false);
        getRewardObj.SetActive(true);
    }

	public int GetLevelId()
	{
		return levelId;
	}
}
