using UnityEngine;
using UnityEngine.UI;
using ValmeVia.Framework.EnumSet;
using DG.Tweening;
//结算界面连胜奖励上飞效果

public class GameOverComboGolds : MonoBehaviour
{
    [SerializeField]
    private Transform iconTrans;
    [SerializeField]
    private Text countTxt;
    private int comboCount = 0;
    /// <summary>
    /// Stores the streak count that the fly effect later counts down from.
    /// </summary>
    public void ShowCount(int _comboCount)
    {
        comboCount = _comboCount;
        countTxt.text = comboCount.ToString();
    }

    public void StartFlyEffect(Vector3 targetPos)
    {
        // Slides the panel up into view first. The count-down starts only after this tween ends.
        this.transform.DOLocalMoveY(-225, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            // Counts from the streak down to 0 by steps of -1, every 0.05 s. Each tick updates the
            // text, plays a coin sound and sends one coin to the target.
            GameTools.S.StartNumberScroll_Speed("AddComboGold", comboCount, 0, -1, 0.05f, (value) =>
            {
                countTxt.text = value.ToString();
                AudioManager.S.PlayAudio("audio_UI_coinAdd");
                DecorateManager.SpawnDecorate(DecorateState.DecorateCoin, 1, iconTrans, iconTrans.position, targetPos);

            },
            (value) =>
            {
                // Slides the panel back out half a second after the count reaches its end.
                this.transform.DOLocalMoveY(-450, 0.3f).SetDelay(0.5f);
            });


        });
    }

    void OnDisable()
    {
        // Stops the slide and the named scroll so no ticks run while the panel is hidden. The panel
        // is also parked at y = -450, off-view, for the next show.
        GameTools.S.EndNumberScroll("AddComboGold");
        this.transform.DOKill();
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, -450, this.transform.localPosition.z);
    }

}
