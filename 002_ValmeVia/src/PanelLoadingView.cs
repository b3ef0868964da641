/*
 * Unless there is no network, entering shows the loading panel, scales it to 1 and calls the
 * controller's Reset by name after 0.1 s; SetCtrl must have run first.
 */
using DG.Tweening;
using UnityEngine;

public class PanelLoadingView : BasePanel
{
    public PanelLoadingCtrl _ctrl;

    public void SetCtrl(PanelLoadingCtrl ctrl)
    {
        _ctrl = ctrl;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        if (GameTools.S.IsNoNetWork())
        {
            Debugger.Debuger._i("网络不可用,请先连接网络!");
            return;
        }
        cvGroup.alpha = 1;
        cvGroup.blocksRaycasts = true;
        gameObject.SetActive(true);
        _ctrl.Invoke("Reset", 0.1f);
        transform.DOScale(1, 0.4f);
    }
}
