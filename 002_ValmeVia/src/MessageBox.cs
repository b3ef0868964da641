/*
 * Builds a modal dialog from a Resources prefab placed under the scene object named "Canvas". Each
 * Create call runs Init, which instantiates a fresh box, caches its child widgets, wires both
 * buttons and plays a pop-in tween, and then fills in localized title and content text. A click
 * unhooks the buttons and plays the shrink-and-fade exit. It then destroys the box and runs the
 * matching callback. All widget and callback fields refer to the box created most recently.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MessageBox
{

    private GameObject messageBoxObj;
    private CanvasGroup canvasGroup;
    private Transform boxTrans;
    private Text titleTxt;
    private Text contentTxt;
    private Text yesTxt;
    private Text noTxt;
    private Button yesBtn;
    private Button noBtn;
    Action onClickYes;
    Action onClickNo;

    public void CreateOneButtonBox(int title, int content, Action _onClickYes = null , string yesWord = null)
    {
        if (!Init())
        {
            return;
        }
        titleTxt.text = DataManager.S.GetLanguageByID(title);
        contentTxt.text = DataManager.S.GetLanguageByID(content);
        onClickYes = _onClickYes;

        if (!string.IsNullOrEmpty(yesWord))
        {
            yesTxt.text = yesWord;
        }
        // In the one-button layout, No is hidden and Yes moves to x = 0 of the box, keeping its y
        // and z.
        noBtn.gameObject.SetActive(false);
        yesBtn.transform.localPosition = new Vector3(0, yesBtn.transform.localPosition.y, yesBtn.transform.localPosition.z);
    }

    public void CreateTwoButtonBox(int title, int content, Action _onClickYes , Action _onClickNo = null, string yesWord = null, string noWord = null)
    {
        if (!Init())
        {
            return;
        }
        titleTxt.text = DataManager.S.GetLanguageByID(title);
        contentTxt.text = DataManager.S.GetLanguageByID(content);
        onClickYes = _onClickYes;
        onClickNo = _onClickNo;
        if (!string.IsNullOrEmpty(yesWord))
        {
            yesTxt.text = yesWord;
        }

        if (!string.IsNullOrEmpty(noWord))
        {
            noTxt.text = noWord;
        }
    }

    private bool Init()
    {
        GameObject canvasObj = GameObject.Find("Canvas");
        if (canvasObj == null)
        {
            return false;
        }
        GameObject prefab = Resources.Load("Prefabs/UIItem/MessageBox") as GameObject;
        GameObject obj = MonoBehaviour.Instantiate(prefab);
        obj.transform.SetParent(canvasObj.transform);
        // SetParent keeps the world transform by default, so local position, rotation and scale
        // are reset afterwards, which leaves the box at the canvas centre.
        obj.transform.localPosition = new Vector3(0, 0, -5000);
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        messageBoxObj = obj;
        canvasGroup = messageBoxObj.GetComponent<CanvasGroup>();
        boxTrans = obj.transform.Find("box").transform;
        titleTxt = boxTrans.Find("title").GetComponent<Text>();
        contentTxt = boxTrans.Find("content").GetComponent<Text>();
        yesBtn = boxTrans.Find("Button_Yes").GetComponent<Button>();
        noBtn = boxTrans.Find("Button_No").GetComponent<Button>();
        yesTxt = yesBtn.transform.Find("txt").GetComponent<Text>();
        noTxt = noBtn.transform.Find("txt").GetComponent<Text>();

        // Events are wired before the enter tween, so a click during the 0.3 s pop-in already
        // closes the box.
        RegisterButtonEvents();
        PlayEnterAnimation();
        return true;
    }

    private void RegisterButtonEvents()
    {
        EventTriggerListener.Get(yesBtn.gameObject).onClick = OnClickYes;
        EventTriggerListener.Get(noBtn.gameObject).onClick = OnClickNo;
    }

    private void RemoveButtonEvents()
    {
        EventTriggerListener.Get(yesBtn.gameObject).onClick = null;
        EventTriggerListener.Get(noBtn.gameObject).onClick = null;
    }

    private void PlayEnterAnimation()
    {
        boxTrans.localScale = Vector3.zero;
        boxTrans.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }

    private void PlayExitAnimation(Action onFinish)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(boxTrans.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack));
        // Join runs the fade alongside the scale, so the whole exit takes 0.3 s before the
        // callback fires.
        sequence.Join(canvasGroup.DOFade(0, 0.3f));
        sequence.AppendCallback(delegate ()
        {
            onFinish();
        });
    }

    private void OnClickYes(GameObject btn)
    {
        // Unhooking both buttons first stops a second click from starting another exit while the
        // animation runs.
        RemoveButtonEvents();

        PlayExitAnimation(delegate ()
        {
            if (onClickYes != null)
            {
                onClickYes();
            }
            MonoBehaviour.Destroy(messageBoxObj);
        });
    }

    private void OnClickNo(GameObject btn)
    {
        RemoveButtonEvents();

        PlayExitAnimation(delegate ()
        {
            // Destroy is deferred to the end of the frame, so onClickNo still runs while the box
            // exists; Yes calls its callback before destroying.
            MonoBehaviour.Destroy(messageBoxObj);
            if (onClickNo != null)
            {
                onClickNo();
            }
        });
    }
}
