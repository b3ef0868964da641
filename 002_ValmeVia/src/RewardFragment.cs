/*
 * Displays a reward fragment's icon, count and card progress, and can multiply the count with an
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardFragment : MonoBehaviour
{
    [SerializeField]
    private Image roleImg;

    [SerializeField]
    private Text numTxt;

    [SerializeField]
    private RoleCardProgress roleCardProgress;

    int fragmentId;

    int count;

    public void SetFragment(int id, int num)
    {
        roleImg.sprite = Resources.Load<Sprite>(DataManager._itemPropertyList[id].icon);
        roleImg.SetNativeSize();
        numTxt.text ="x"+ num;
        fragmentId = id;
        count = num;
        roleCardProgress.ShowProgress(id);
    }

    public void AddProgress()
    {
        roleCardProgress.AddProgress(count);
    }

    public void SetCoffCount(int coff,Action<float> onFinish)
    {
        // The scroll key is built from id and count so that OnDisable can stop the same scroll,
        // and both must be unchanged by then.
        GameTools.S.StartNumberScroll_Time("RewardFragment " + fragmentId + "," + count,count, count*coff, 1f, 0.05f, (value) =>
        {
            numTxt.text ="x"+ value;
        },onFinish);
        // Only the extra is added here: count 5 with coff 3 scrolls the text from 5 to 15 and adds
        // 10, and the other 5 comes from AddProgress.
        roleCardProgress.AddProgress(count * (coff-1));
    }

    private void OnDisable()
    {
        GameTools.S.EndNumberScroll("RewardFragment " + fragmentId + "," + count);
    }
}
