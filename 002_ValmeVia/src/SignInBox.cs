/*
 * Shows one sign-in day as a reward box. State -1 pauses the box, hides the check mark and shows
 * the not-got sprite. State 0 plays the box, fades the check mark in over 0.5 s and builds an Item
 * list from the day's reward table. After another 0.5 s it pushes a box panel whose callback
 * pushes a reward panel. When the reward finishes, onAnimFinish runs and both panels are popped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using KnifeCommonProto;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;

public class SignInBox : SignInItem
{
    [SerializeField]
    private RewardBox rewardBox;
    [SerializeField]
    private Sprite notGetStateSp;
    [SerializeField]
    private Sprite getStateSp;
    [SerializeField]
    private Image stateImg;

    private Action onAnimFinish;

    public override void OnEnable()
    {
    }

    /// <summary>
    /// Any other state, such as the 1 that SignInCtrl passes for earlier days, leaves the item
    /// unchanged.
    /// </summary>
    public override void SetData(int dayIndex, int signInState, Action _onAnimFinish)
    {
        if (signInState == -1)
        {
            rewardBox.PlayPause();
            gouImg.gameObject.SetActive(false);
            
            stateImg.sprite = notGetStateSp;
        }
        else if (signInState == 0)
        {
            onAnimFinish = _onAnimFinish;

            rewardBox.PlayIdle();
            getDayTxt.text = dayIndex.ToString();
            
            gouImg.gameObject.SetActive(true);
            gouImg.color = new Color(1, 1, 1, 0);
            gouImg.DOFade(1, 0.5f);

            stateImg.sprite = getStateSp;
            
            Dictionary<int, int> dic = DataManager.S.GetSignInReward(dayIndex);
            List<Item> items = new List<Item>();
            foreach (KeyValuePair<int, int> pair in dic)
            {
                Item item = new Item();
                item.itemID = (uint)pair.Key;
                item.count = (uint)pair.Value;
                items.Add(item);
            }

            StartCoroutine(OpenBox(items));
        }
    }

    IEnumerator OpenBox(List<Item> items)
    {
        yield return new WaitForSeconds(0.5f);

        ServerBox serverBox = new ServerBox(ConstantSet.signInBoxId, () => {
           
            UIManager.S.PushPanel(ValmeVia.Framework.EnumSet.UIPanelType.RewardPanel);
            EventManager.S.dispatchEvent("reward", "reward", new ServerReward(RewardState.SIGNIN, ConstantSet.signInBoxId, null, items, -1, -1, -1, (ServerReward sr) => {

                if (onAnimFinish != null)
                {
                    onAnimFinish();
                }

                // Two pops match the two panels pushed, the box panel and then the reward panel.
                UIManager.S.PopPanel();
                UIManager.S.PopPanel();
            }));
        });
        UIManager.S.PushPanel(ValmeVia.Framework.EnumSet.UIPanelType.BoxPanel);
        EventManager.S.dispatchEvent("box", "box", serverBox);
    }

    public override void OnDisable()
    {
    }
}
