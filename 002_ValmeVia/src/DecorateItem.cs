/*
 * Moves one pooled reward icon along a tweened path: an optional pop out to a midpoint and a short
 * pause, then an accelerating flight to the target, a shrink to nothing and the recycle callback.
 * All three points get a depth offset chosen from the object's name.
 */
using UnityEngine;
using DG.Tweening;

public class DecorateItem {
    Transform moveTrans;
    Vector3 startPos;
    Vector3 midPos;
    Vector3 targetPos;
	System.Action<Transform> onRecyle;
    public DecorateItem(Transform _moveTrans, Vector3 _startPos, Vector3 _midPos, Vector3 _targetPos, System.Action<Transform> _onRecycle)
    {
        moveTrans = _moveTrans;
		float offsetz =0;
		// The name checks run in order, so a name containing both Card and Coin gets 12, and any
		// other name gets no offset.
		if (_moveTrans.name.Contains ("Card"))
			offsetz = 12;
		else if(_moveTrans.name.Contains ("Coin"))
			offsetz = 10;
		else if(_moveTrans.name.Contains ("Cup"))
			offsetz = 11;
		else if(_moveTrans.name.Contains ("Kill"))
			offsetz = 13;
        startPos = _startPos-Vector3.forward*offsetz;
        midPos = _midPos- Vector3.forward * offsetz;
        targetPos = _targetPos- Vector3.forward * offsetz;
		onRecyle = _onRecycle;
    }

    public void StartMove(float moveTime)
    {
		// Spins forever in a random direction, and the final callback kills the spin before the
		// object returns to the pool.
		Tween rotateTween = moveTrans.DOLocalRotate (Vector3.up * 360 * Mathf.Sign (Random.Range (-1f, 1f)), 0.7f, RotateMode.FastBeyond360).SetLoops (-1);
        moveTrans.position = startPos;
        moveTrans.localScale = Vector3.one;
        Sequence seq = DOTween.Sequence();
       
        if (midPos != startPos)
        {
			seq.Append(moveTrans.DOMove(midPos, 0.4f).SetEase(Ease.OutBack));
            seq.AppendInterval(0.15f);
        }
        seq.Append(moveTrans.DOMove(targetPos, moveTime).SetEase(Ease.InCirc));
        seq.Append(moveTrans.DOScale(Vector3.zero, 0.1f));

        seq.AppendCallback(() =>
        {
			if (rotateTween!=null)
			rotateTween.Kill();
            if (onRecyle != null)
            {
				onRecyle(moveTrans);
            }
        });
    }
    public Vector3 GetMiddlePos()
    {
        return midPos;
    }
    public Vector3 GetTargetPos()
    {
        return targetPos;
    }
}
