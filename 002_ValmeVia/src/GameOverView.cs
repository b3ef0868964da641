/*
 * Shows and hides the game-over panel through its canvas group. Entering kills any running fade,
 * makes the panel fully visible and lets it take input. Exiting blocks input at once and
 * deactivates the panel after a 0.6 s fade.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;
using ValmeVia;
using KnifeCommonProto;

public class GameOverView : BasePanel
{
    public override void OnEnter()
    {
        cvGroup.DOKill();
        cvGroup.alpha = 1;
        cvGroup.blocksRaycasts = true;
        gameObject.SetActive(true);
    }
    public override void OnExit()
    {
        cvGroup.blocksRaycasts = false;
        cvGroup.DOFade(0, 0.6f).OnComplete(() => {
            gameObject.SetActive(false);
        });
    }
}
