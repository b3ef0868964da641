/*
 * Shows a countdown number that pops from scale 1 to 2 whenever a new positive value arrives; zero
 * or below clears the text without updating currNum.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LastTimeTip : MonoBehaviour
{
    private Text txt;
    private int currNum = -1;

    public void showNum(int num)
    {
        if (num != currNum)
        {
            if (txt == null)
            {
                txt = GetComponent<Text>();
            }
            if (num > 0)
            {
                currNum = num;
                txt.text = num.ToString();
                txt.transform.localScale = Vector3.one;
                txt.transform.DOScale(Vector3.one * 2, 0.5f).SetEase(Ease.OutBack);
            }
            else
            {
                txt.text = string.Empty;
            }
        }
    }

    public void Reset()
    {
        if (txt != null)
        {
            txt.text = string.Empty;
        }
        // -1 makes any next positive number count as new, so it animates again.
        currNum = -1;
    }
}
