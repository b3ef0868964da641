/*
 * Draws one day of the sign-in calendar in one of three states. For a day that has just become
 * claimable, it plays a drop-away and check-mark animation before reporting back. The cover's
 * start position and angle are captured on enable and put back on disable, along with the check's
 * alpha, so the animation can play again next time.
 */
using UnityEngine;
using UnityEngine.UI;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using DG.Tweening;
using DG;
using System.Collections.Generic;

public class SignInItem : MonoBehaviour {
    /// <summary>
    /// 天数
    /// </summary>
    [SerializeField]
    public Text getDayTxt;
    /// <summary>
    /// 勾勾
    /// </summary>
    [SerializeField]
    public Image gouImg;
    /// <summary>
    /// 金币
    /// </summary>
    [SerializeField]
    public RewardCoin rewardCoin;

    /// <summary>
    /// 没有获取 等待动画影响
    /// </summary>
    [SerializeField]
    private Transform notGetTrans;
    [SerializeField]
    private Text notGetDayTxt;

    /// <summary>
    /// 初始 坐标
    /// </summary>
    private Vector3 notGetInitPos;
    /// <summary>
    /// Start pose of the cover, taken in OnEnable and restored in OnDisable after the drop
    /// animation has moved it.
    /// </summary>
    private Vector3 notGetInitAngle;

    public virtual void OnEnable() {
        notGetInitPos = notGetTrans.localPosition;
        notGetInitAngle = notGetTrans.localEulerAngles;
    }

    /// <summary>
    /// signInState is -1 for not started, 0 for claimable and 1 for claimed; other values change
    /// nothing. Coin amounts come from the day's reward dictionary and stay 0 when it has no coin
    /// entry. The not-started case sets no coins.
    /// </summary>
    public virtual void SetData(int dayIndex, int signInState, System.Action onAnimFinish) {
        Dictionary<int, int> rewardDict = DataManager.S.GetSignInReward(dayIndex);
        int coin = 0;
        switch (signInState) {
            case -1: //未开始
                this.notGetTrans.gameObject.SetActive(true);
                this.notGetDayTxt.text = dayIndex.ToString();
                this.gouImg.gameObject.SetActive(false);
                break;
            case 0: //未领取
                //播放动画
                this.notGetTrans.gameObject.SetActive(true);
                this.notGetDayTxt.text = dayIndex.ToString();
                this.gouImg.gameObject.SetActive(false);
                {
                    // Moved to the end of its siblings so the falling cover draws over
                    // neighbouring days.
                    transform.SetAsLastSibling();
                    Sequence seq = DOTween.Sequence();
                    // After a 0.3 s wait the cover spins -150 degrees while dropping 500 units
                    // below where it starts, over 0.5 s. The check then fades in over 0.3 s and
                    // onAnimFinish runs, about 1.1 s in all.
                    seq.SetDelay(0.3f);
                    seq.Append(this.notGetTrans.DORotate(Vector3.forward * (-150), 0.5f));
                    seq.Join(this.notGetTrans.DOLocalMoveY(-500, 0.5f).SetRelative().SetEase(Ease.InCirc));
                    this.gouImg.gameObject.SetActive(true);
                    this.gouImg.color = new Color(1, 1, 1, 0);
                    seq.Append(this.gouImg.DOFade(1, 0.3f));
                    seq.AppendCallback(() => {
                        onAnimFinish();
                    });
                }
                rewardDict.TryGetValue((int)ItemID.Coin, out coin);
                this.rewardCoin.SetCoin(coin);
                this.getDayTxt.text = dayIndex.ToString();
                break;
            case 1: //已领取
                this.notGetTrans.gameObject.SetActive(false);
                this.getDayTxt.text = dayIndex.ToString();
                this.gouImg.gameObject.SetActive(true);
                rewardDict.TryGetValue((int)ItemID.Coin, out coin);
                this.rewardCoin.SetCoin(coin);
                break;
        }
    }

    public virtual void OnDisable() {
        notGetTrans.localPosition = this.notGetInitPos;
        notGetTrans.localEulerAngles = notGetInitAngle;
        this.gouImg.color = new Color(1, 1, 1, 1);
    }
}
