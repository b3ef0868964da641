/*
 * Runs the daily check-in panel. On enable it scales the root in, gives each item a state from the
 * total and current sign-in counts, and hides the get button while today's box animation plays.
 * The box's finish callback pops the button in. The button claims the reward from the server when
 * online, keeps it in serverReward, and then Exit scales the panel out, pops it and hands
 * serverReward on by event.
 */
using System;
using UnityEngine;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework.EnumSet;
using KnifeClientProto;
using DG.Tweening;
using Debugger;
using KnifeCommonProto;

public class SignInCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject getBtnObj;
    [SerializeField]
    private Transform rootTrans;
    [SerializeField]
    private SignInItem[] signInItems;

    /// <summary>
    /// Set only by a successful server claim; otherwise it stays null when dispatched on exit.
    /// </summary>
    private ServerReward serverReward;

    /// <summary>
    /// Stays true once the day's box animation has played, until the panel closes, so re-enabling
    /// this component does not replay the check-in.
    /// </summary>
    private bool hasShowReward = false;

    private void OnEnable()
    {
        // Rebound on every enable because Exit clears it.
        EventTriggerListener.Get(getBtnObj).onClick = OnGetBtn;
        if (!hasShowReward)
        {
            PlayEnterAnimation();
            ShowSignInPanel();

            if (RecordDatas.S.GetCurrentSignInCount() > 0)
            {
                getBtnObj.SetActive(false);
            }
            else
            {                
                getBtnObj.SetActive(true);
            }
        }
    }

    void OnGetBtn(GameObject btn)
    {
        AudioManager.S.PlayAudio("audio_UI_click");
        // A single game or a current count of -1 closes the panel without a server call.
        if (ProtoManager.Instance.IsSingleGame() || RecordDatas.S.GetCurrentSignInCount() == -1)
        {
            Exit();
        }
        else
        {
            if (ProtoManager.Instance.IsConnected())
            {
                // The current sign-in count is the value sent; the returned items and roles are
                // stored before the reward is kept for Exit.
                ProtoManager.Instance.Send3008(RecordDatas.S.GetCurrentSignInCount(), (SCSetActivity_0x3008 sc) =>
                {
                    RecordDatas.S.AddItemAndRoles(sc.items, sc.roles);

                    serverReward = new ServerReward(RewardState.SIGNIN, ConstantSet.signInBoxId, sc.roles, sc.items, -1, -1, -1, null);

                    Exit();
                });
            }
            else
            {
                // After reconnecting and applying the login data, the click is retried.
                ProtoManager.Instance.Reconnect((SCLoginTown_0x3000 sc) =>
                {
                    RecordDatas.S.OnLoginSuccess(sc);
                    OnGetBtn(btn);
                });
            }
        }
    }

    void Exit()
    {
        // Cleared so further clicks during the 0.3 s exit animation cannot start another claim.
        EventTriggerListener.Get(getBtnObj).onClick = null;
        hasShowReward = false;
        PlayExitAnimation(() => {

            UIManager.S.PopPanel();
            EventManager.S.dispatchEvent("KEY_ADD_SERVER_REWARD", "", serverReward);
        });        
    }

    /// <summary>
    /// With total 5, current 5 and 7 items, items 1 to 4 get state 1, item 5 gets 0 and items 6 to
    /// 7 get -1. The current check comes first, so that day plays its box instead of showing as
    /// claimed. A current count of 0 or less matches no item.
    /// </summary>
    void ShowSignInPanel()
    {
        int totalSignInCount = RecordDatas.S.GetTotalSignInCount();
        int currentSignInCount = RecordDatas.S.GetCurrentSignInCount();

        Debuger._i("currentSignInCount " + currentSignInCount);

        for (int i = 1; i <= signInItems.Length; i++)
        {
            if(i == currentSignInCount)
            {
                signInItems[i - 1].SetData(i, 0, OnSignInAnimFinish);
            }
            else if (i <= totalSignInCount)
            {
                signInItems[i - 1].SetData(i, 1, OnSignInAnimFinish);
            }
            else
            {
                signInItems[i - 1].SetData(i, -1, OnSignInAnimFinish);
            }
        }
    }
     
    void OnSignInAnimFinish()
    {
        hasShowReward = true;
        getBtnObj.SetActive(true);
        // The button pops from scale 0 to 1 over 0.5 s.
        getBtnObj.transform.localScale = Vector3.zero;
        getBtnObj.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }

    void PlayEnterAnimation()
    {
        rootTrans.localScale = Vector3.zero;
        rootTrans.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// onFinish is called without a null check once the 0.3 s scale-down completes, so callers must
    /// pass one.
    /// </summary>
    void PlayExitAnimation(Action onFinish)
    {
      
        rootTrans.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() => {

            onFinish();
        });
    }
}
