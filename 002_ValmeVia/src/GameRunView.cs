/*
 * Full-screen game panel placed 100 units back on creation; entering shows it and restores alpha
 * and raycasts, hiding also deactivates it.
 */
using UnityEngine;

public class GameRunView : BasePanel
{
    public override void Awake()
    {
        base.Awake();
        transform.localPosition = Vector3.back * 100;
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        cvGroup.alpha = 1;
        cvGroup.blocksRaycasts = true;
    }

    public override void BeHide()
    {
        base.BeHide();
        gameObject.SetActive(false);
    }
}
