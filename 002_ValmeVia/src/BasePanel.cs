/*
 * Base behaviour for stacked UI panels: entering shows the panel, enables CanvasGroup raycasts and
 * tweens scale to 1 over 0.4 s, while pausing only blocks input and leaves it visible. Every state
 * method needs the CanvasGroup cached in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;
public class BasePanel : MonoBehaviour {
    [HideInInspector]
    public CanvasGroup cvGroup;
    public virtual void Awake() {
        cvGroup = GetComponent<CanvasGroup>();
    }

    public virtual void OnEnter() {
        cvGroup.alpha = 1;
        cvGroup.blocksRaycasts = true;
        gameObject.SetActive(true);
        transform.DOScale(1, 0.4f);
    }

    public virtual void OnPause() {
        cvGroup.blocksRaycasts = false;
    }

    public virtual void OnResume() {
        cvGroup.blocksRaycasts = true;
        gameObject.SetActive(true);
    }

    public virtual void OnExit() {
        cvGroup.blocksRaycasts = false;
        gameObject.SetActive(false);
    }

    public virtual void BeHide() {
        gameObject.SetActive(false);
    }

    public virtual void BeDestroy() {
    }

    public void OnPushPanel(string panelTypeString)
    {
        // Enum.Parse throws for a string that matches no UIPanelType name.
        UIPanelType panelType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);
        UIManager.S.PushPanel(panelType, false, false);
    }
}
