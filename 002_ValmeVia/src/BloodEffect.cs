/*
 * Shows one floating damage number that scales up, rises in three chained tweens lasting 0.95 s in
 * total, then fades and destroys its own GameObject. A critical hit moves the number to a separate
 * text, shows the background and scales it further.
 */
using ValmeVia.Framework.PropertySet;
using DG.Tweening;
using KnifeCommonProto;
using UnityEngine;
using UnityEngine.UI;

public class BloodEffect : MonoBehaviour
{
    [SerializeField]
    Text _txt;
    [SerializeField]
    Text _critTxt;
    [SerializeField]
    Text _txtOutline;
    [SerializeField]
    Image _bg;

    public void Init(BloodStruct bs)
    {
        gameObject.SetActive(true);
        var txt = _txt;
        _critTxt.text = string.Empty;
        // On a crit the normal text is blanked and the number is written to the crit text instead,
        // so only one of the two shows it.
        if (bs.isCrit)
        {
            txt.text = string.Empty;
            txt = _critTxt;
        }
        txt.text = bs.num.ToString();
        _bg.color = bs.isCrit ? Color.white : Color.clear;
        _bg.transform.localScale = Vector3.one;
        // The first stage scales the background to 1.5, or to 1.5 × 1.5 = 2.25 on a crit.
        var critScale = bs.isCrit ? 1.5f : 1f;
        _bg.transform.DOScale(Vector3.one * 1.5f * critScale, 0.15f);//第1阶段放大背景
        _bg.transform.DOLocalMoveY(bs.v3.y + 50, 0.15f).OnComplete(()=> {
            _bg.transform.DOLocalMoveY(bs.v3.y + 100, 0.5f).OnComplete(() => {
                _bg.transform.DOLocalMoveY(bs.v3.y + 120, 0.3f);
                _bg.transform.DOScale(Vector3.one * 1.4f, 0.3f);
                _txtOutline.DOFade(1, 0.2f);
                _bg.DOFade(0, 0.3f);
                // Destroy waits on this fade of _txt, even on a crit when _txt holds no text.
                _txt.DOFade(0, 0.3f).OnComplete(()=> {
                    Destroy(gameObject);
                });
            });
        }); //第2阶段向上，第3阶段轮廓文字淡入背景淡出
    }
}
