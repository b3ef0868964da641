/*
 * Runs a screen where three battle slots are filled by dragging role cards, with the candidates in
 * a scroll list below. Slot cards come from the saved battled roles on the first enable only,
 * while the list is rebuilt each time the entry animation finishes and destroyed on disable. Drag
 * callbacks snap a dropped card into a nearby slot, swapping with any occupant, or send it home.
 * _selectionCardsInSelect is the slot state that StartGame and Back check and save before leaving.
 * OnDisable completes tweens and restores the recorded positions so the next enable replays the
 * same entry animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using KnifeClientProto;
using KnifeKeyProto;
using ValmeVia.Framework;

public class SelectRoleCtrl : MonoBehaviour
{
    [SerializeField]
    private RectTransform upPanelTrans;
    [SerializeField]
    private RectTransform downPanelTrans;
    [SerializeField]
    private RectTransform leftArrowTrans;
    [SerializeField]
    private RectTransform rightArrowTrans;
    [SerializeField]
    private RectTransform backBtnTrans;
    [SerializeField]
    private RectTransform titleTrans;
    [SerializeField]
    private RectTransform rewardTrans;
    [SerializeField]
    private RectTransform goBtnTrans;

    /// <summary>
    /// Starting anchored positions, captured in Awake and written back by ResetAnimationPosition so
    /// every entry tween starts from the same offsets.
    /// </summary>
    private Vector3 upPanelPos, downPanelPos, leftArrowPos, rightArrowPos, backBtnPos, titlePos, rewardPos, goBtnPos;

    /// <summary>
    /// Slot anchors, parallel by index to _selectionCardsInSelect and to the role ids from
    /// GetBattledRoles(1).
    /// </summary>
    [SerializeField]
    private Transform[] selectionTrans = new Transform[3];
    [SerializeField]
    private UnityEngine.UI.ScrollRect scrollRect;
    [SerializeField]
    private Transform scrollContentTransform;
    [SerializeField]
    private UnityEngine.UI.Text honorTxt;

    /// <summary>
    /// Group built by InitAvailableCards at the end of each entry animation and destroyed by
    /// ResetScrollRect on disable.
    /// </summary>
    private RoleCardGroup currentCardGroup;

    /// <summary>
    /// Cleared on the first OnDisable, so InitSelectionCards runs only once and slot cards persist
    /// across later openings.
    /// </summary>
    private bool firstEnter = true;
    /// <summary>
    /// Current slot contents; a null entry is an empty slot, and a card's presence here makes
    /// IsAvailable return false for it.
    /// </summary>
    private RoleCardInSelect[] _selectionCardsInSelect = new RoleCardInSelect[3];
    private RoleCardInSelect[] _tempCardsInSelect = new RoleCardInSelect[2];

    private void Awake()
    {
        EventTriggerListener.Get(backBtnTrans.gameObject).onClick = Back;
        EventTriggerListener.Get(goBtnTrans.gameObject).onClick = StartGame;
        // The camera found under this name converts card and slot positions to screen points in
        // OnEndDrag.
        uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();

        // Recorded before any tween moves the elements, so the saved values are the authored
        // layout.
        RecordAnimationPosition();
    }

    Camera uiCamera;

    /// <summary>
    /// Slot cards are created before the animation starts, while the list cards wait for the arrow
    /// sequence to finish.
    /// </summary>
    private void OnEnable()
    {
        if (firstEnter)
        {
            InitSelectionCards();
        }

        PlayStartAnimation();

        InitUI();
    }

    void InitUI()
    {
        UpdateHonor();
    }

    void UpdateHonor()
    {
        honorTxt.text = RecordDatas.S.GetCupNum().ToString();
    }

    void RecordAnimationPosition()
    {
        upPanelPos = upPanelTrans.anchoredPosition;
        downPanelPos = downPanelTrans.anchoredPosition;
        leftArrowPos = leftArrowTrans.anchoredPosition;
        rightArrowPos = rightArrowTrans.anchoredPosition;
        backBtnPos = backBtnTrans.anchoredPosition;
        titlePos = titleTrans.anchoredPosition;
        rewardPos = rewardTrans.anchoredPosition;
        goBtnPos = goBtnTrans.anchoredPosition;
    }

    void ResetAnimationPosition()
    {
        upPanelTrans.anchoredPosition = upPanelPos;
        downPanelTrans.anchoredPosition = downPanelPos;
        leftArrowTrans.anchoredPosition = leftArrowPos;
        rightArrowTrans.anchoredPosition = rightArrowPos;
        backBtnTrans.anchoredPosition = backBtnPos;
        titleTrans.anchoredPosition = titlePos;
        rewardTrans.anchoredPosition = rewardPos;
        goBtnTrans.anchoredPosition = goBtnPos;

        if(currentCardGroup != null)
        {
            RoleCardInSelect[] cards = currentCardGroup.GetComponentsInChildren<RoleCardInSelect>();
            for (int i = 0; i < cards.Length; i++)
            {
                // Pushes each list card 1500 units right in local x, the same offset
                // InitAvailableCards starts cards from.
                cards[i].transform.localPosition = new Vector3(cards[i].transform.localPosition.x + 1500, 0, 0);
            }
        }        
    }

    /// <summary>
    /// Two sequences run side by side: the panels drop to y 0, overshoot to +30/-30 and settle (0.3
    /// + 0.2 + 0.25 = 0.75 s), while the arrows wait 0.1 s, move to ±614, then ±644.
    /// </summary>
    private void PlayStartAnimation()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(upPanelTrans.DOLocalMoveY(0, 0.3f).SetEase(Ease.InCirc));
        seq.Join(downPanelTrans.DOLocalMoveY(0, 0.3f).SetEase(Ease.InCirc));
        seq.Append(upPanelTrans.DOLocalMoveY(30, 0.2f).SetEase(Ease.InOutBack));
        seq.Join(downPanelTrans.DOLocalMoveY(-30, 0.2f).SetEase(Ease.InOutBack));
        seq.Append(upPanelTrans.DOLocalMoveY(0, 0.25f).SetEase(Ease.OutBack));
        seq.Join(downPanelTrans.DOLocalMoveY(0, 0.25f).SetEase(Ease.OutBack));
        seq.AppendCallback(() => { EventManager.S.dispatchEvent("KEY_HIDE_PANELPVP", ""); });

        Sequence arrowSeq = DOTween.Sequence();
        arrowSeq.SetDelay(0.1f);
        arrowSeq.Append(leftArrowTrans.DOLocalMoveX(-614, 0.3f).SetEase(Ease.InCirc));
        arrowSeq.Join(rightArrowTrans.DOLocalMoveX(614, 0.3f).SetEase(Ease.InCirc));
        arrowSeq.Append(leftArrowTrans.DOLocalMoveX(-644, 0.2f).SetEase(Ease.InOutBack));
        arrowSeq.Join(rightArrowTrans.DOLocalMoveX(644, 0.2f).SetEase(Ease.InOutBack));
        // Runs about 0.6 s after enable (0.1 + 0.3 + 0.2), so list cards and buttons appear only
        // once the arrows settle.
        arrowSeq.AppendCallback(() => { InitAvailableCards(); PlayButtonAnimation(); });
    }

    private void PlayButtonAnimation()
    {
        Sequence seq = DOTween.Sequence();
        // The back button moves by anchored x and the others by local position, each to a fixed
        // target over 0.3 s.
        seq.Append(backBtnTrans.DOAnchorPosX(42, 0.3f));
        seq.Join(titleTrans.DOLocalMoveY(336, 0.3f));
        seq.Join(rewardTrans.DOLocalMoveX(486, 0.3f));
        seq.Join(goBtnTrans.DOLocalMoveX(532, 0.3f));
    }

    void InitSelectionCards()
    {
        // Group 1 is the same group SetBattledRoles(1, ...) writes; a 0 id marks an empty slot and
        // gets no card.
        int[] curRoleIds = RecordDatas.S.GetBattledRoles(1);
        for (int i = 0; i < curRoleIds.Length; i++)
        {
            if (curRoleIds[i] == 0)
            {
                continue;
            }
            // A slot that already holds a card is left as is.
            if (_selectionCardsInSelect[i]) continue;
            GameObject g = Instantiate(Resources.Load("Prefabs/UIItem/RoleCardInSelect")) as GameObject;
            _selectionCardsInSelect[i] = g.GetComponent<RoleCardInSelect>();
            _selectionCardsInSelect[i].Init(curRoleIds[i], OnBeginDrag, OnEndDrag, this);
            _selectionCardsInSelect[i].SetParent(selectionTrans[i]);
        }
    }
    
    /// <summary>
    /// Caps the list at ten cards: with 14 unbattled roles only the first ten are shown, with 3
    /// roles only cells 0 to 2 are filled.
    /// </summary>
    void InitAvailableCards()
    {
        List<int> availableRoleIds = RecordDatas.S.GetUnBattledRoles();
        GameObject roleCardGroup = Instantiate(Resources.Load("Prefabs/UIItem/RoleCardGroup")) as GameObject;
        currentCardGroup = roleCardGroup.GetComponent<RoleCardGroup>();
        currentCardGroup.SetParent(scrollContentTransform);

        int maxIndex = availableRoleIds.Count > 10 ? 10 : availableRoleIds.Count;
        for (int i = 0; i < maxIndex; i++)
        {
            if (availableRoleIds.Count > i)
            {
                GameObject roleCardInSelect = Instantiate(Resources.Load("Prefabs/UIItem/RoleCardInSelect")) as GameObject;
                RoleCardInSelect cardInSelect = roleCardInSelect.GetComponent<RoleCardInSelect>();

                cardInSelect.Init(availableRoleIds[i], OnBeginDrag, OnEndDrag, this);
                cardInSelect.SetParent(currentCardGroup.roleCardTrans[i % 10]);
                // Each card starts 1500 units right of its cell and slides to local x 0 over 0.3 s
                // with an OutBack overshoot.
                cardInSelect.transform.localPosition = new Vector3(cardInSelect.transform.localPosition.x + 1500, 0, 0);
                cardInSelect.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack);
            }
        }
    }

    private void PlayAvilableCardsAnimation()
    {
        if (currentCardGroup)
        {
            RoleCardInSelect[] newItems = currentCardGroup.GetComponentsInChildren<RoleCardInSelect>();
            for (int i = 0; i < newItems.Length; i++)
            {
                newItems[i].transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack);
            }
        }
    }

    /// <summary>
    /// While dragged, the card sits directly under this controller's transform instead of its slot
    /// or list cell.
    /// </summary>
    private void OnBeginDrag(RoleCardInSelect rc)
    {
        rc.SetParent(transform, false);
    }

    /// <summary>
    /// Checks slots in index order, skipping the card's own slot, and takes the first whose scaled
    /// screen position is within 100 units: an offset of (60, 70) gives 8500 &lt; 10000 and snaps,
    /// (80, 70) gives 11300 and does not. With no match the card eases back to cardParent over 0.3
    /// s and is reparented there.
    /// </summary>
    private void OnEndDrag(RoleCardInSelect rc)
    {
        float tolerance = 100.0f;

        for (int i = 0; i < selectionTrans.Length; i++)
        {
            // A slot card dropped near its own slot therefore falls through to the return-home
            // path.
            if (rc == _selectionCardsInSelect[i]) continue;

            // Both points get the same ScreenScale factor, so the tolerance is measured in scaled
            // screen units.
            Vector3 posInSelect = uiCamera.WorldToScreenPoint(selectionTrans[i].position) * GameManager.S.ScreenScale;
            Vector3 posInPlayer = uiCamera.WorldToScreenPoint(rc.transform.position) * GameManager.S.ScreenScale;

            if (Vector3.SqrMagnitude(posInPlayer - posInSelect) < tolerance * tolerance)
            {                          
                // Both cards tween at once, the dragged one in 0.1 s and the occupant in 0.3 s;
                // the shared finishCount makes the swap run once, after the second completes.
                if (_selectionCardsInSelect[i])
                {
                    int finishCount = 0;
                    rc.transform.DOMove(_selectionCardsInSelect[i].cardParent.position, 0.1f).SetEase(Ease.OutCubic).OnComplete(() => { 

                        finishCount++;
                        if (finishCount == 2)
                        {
                            ExchangeRoleCards(rc, i);
                        }
                    });
                    _selectionCardsInSelect[i].transform.DOMove(rc.cardParent.position, 0.3f).SetEase(Ease.OutCubic).OnComplete(() => {

                        finishCount++;
                        if (finishCount == 2)
                        {
                            ExchangeRoleCards(rc, i);
                        }

                    });
                }
                else
                {
                    // An empty slot takes the card directly; during the second guide, dispatching
                    // "card_on_sit" signals the placement.
                    rc.transform.DOMove(selectionTrans[i].position, 0.1f).SetEase(Ease.OutCubic).OnComplete(() =>
                    {
                        ExchangeRoleCards(rc, i);
                        if (GameManager.S.needSecondGuide)
                        {
                            EventManager.S.dispatchEvent("card_on_sit", null);
                        }
                    });
                }
                // Returning right away also keeps the loop variable i, captured by the callbacks,
                // from advancing before they run.
                return;
            }
        }

        rc.transform.DOMove(rc.cardParent.position, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            rc.SetParent(rc.cardParent);
        });
    }

    /// <summary>
    /// The previous occupant moves to the card's old home, a list cell or another slot. If the card
    /// came from slot j, slot j receives the occupant (or null): dragging slot 0's card onto slot 2
    /// holding B leaves B in slot 0 and the card in slot 2.
    /// </summary>
    void ExchangeRoleCards(RoleCardInSelect rc, int selectionIndex)
    {
        // Read before rc is reparented, so the occupant goes to where rc came from.
        Transform oldCardParent = rc.cardParent;
        rc.SetParent(selectionTrans[selectionIndex]);
        if(_selectionCardsInSelect[selectionIndex] != null)
        {
            _selectionCardsInSelect[selectionIndex].SetParent(oldCardParent);
        }

        for (int i = 0; i < _selectionCardsInSelect.Length; i++)
        {
            if(_selectionCardsInSelect[i] == rc)
            {
                _selectionCardsInSelect[i] = _selectionCardsInSelect[selectionIndex];
            }
        }
        _selectionCardsInSelect[selectionIndex] = rc;
    }


    public bool IsAvailable(RoleCardInSelect rc)
    {
        for (int i = 0; i < _selectionCardsInSelect.Length; i++)
        {
            if (_selectionCardsInSelect[i] == rc)
            {
                return false;
            }
        }

        return true;
    }

    public UnityEngine.UI.ScrollRect GetScrollRect()
    {
        return scrollRect;
    }

    /// <summary>
    /// Requires all three slots. Online and connected, the lineup is saved to the server and the
    /// loading panel opens in the response callback; when disconnected, it reconnects, applies the
    /// login data and calls itself again. In a single game it saves locally and opens the loading
    /// panel at once.
    /// </summary>
    void StartGame(GameObject btn)
    {
        if (!CanSetBattledCards()) return;

        AudioManager.S.PlayAudio("audio_UI_click");
        if (GameManager.S.needSecondGuide)
        {
            // The guide step is marked locally only when the server's reply arrives, independent
            // of the lineup save.
            ProtoManager.Instance.Send3008(Key.KEY_NEW_PLAYER_TASK_DONE_STEP_2, (SCSetActivity_0x3008 sc) => {
                RecordDatas.S.SetKeyValue(Key.KEY_NEW_PLAYER_TASK_DONE_STEP_2, 1);
            });
        }

        if (!ProtoManager.Instance.IsSingleGame())
        {
            if (ProtoManager.Instance.IsConnected())
            {
                SetBattledCards(true, () => {

                    PanelLoadingView panel = UIManager.S.PushPanel(ValmeVia.Framework.EnumSet.UIPanelType.LoadingPanel, true, false) as PanelLoadingView;
                    // All three slots are non-null here because CanSetBattledCards passed first.
                    panel._ctrl.ResetPlayerID(false, new List<int>() { _selectionCardsInSelect[0].GetRoleId(), _selectionCardsInSelect[1].GetRoleId(), _selectionCardsInSelect[2].GetRoleId() });
                    panel._ctrl.GenerateAI();
                });
            }
            else
            {
                ProtoManager.Instance.Reconnect((SCLoginTown_0x3000 sc) => {
                    RecordDatas.S.OnLoginSuccess(sc);
                    StartGame(btn);
                
                });                
            }            
        }
        else
        {
            SetBattledCards(false, null);

            PanelLoadingView panel = UIManager.S.PushPanel(ValmeVia.Framework.EnumSet.UIPanelType.LoadingPanel, true, false) as PanelLoadingView;
            panel._ctrl.ResetPlayerID(false, new List<int>() { _selectionCardsInSelect[0].GetRoleId(), _selectionCardsInSelect[1].GetRoleId(), _selectionCardsInSelect[2].GetRoleId() });

            panel._ctrl.GenerateAI();
        }
    }

    /// <summary>
    /// Ignored during the second guide and when any slot is empty; otherwise it saves like
    /// StartGame and then hides the PvP panel and pops this one.
    /// </summary>
    void Back(GameObject btn)
    {
        if(GameManager.S.needSecondGuide)
        {
            return;
        }

        if (!CanSetBattledCards()) return;

        AudioManager.S.PlayAudio("audio_UI_click");
       
        if (!ProtoManager.Instance.IsSingleGame())
        {
            if (ProtoManager.Instance.IsConnected())
            {
                SetBattledCards(true, () => { EventManager.S.dispatchEvent("KEY_HIDE_PANELPVP", ""); UIManager.S.PopPanel(); });
            }
            else
            {
                ProtoManager.Instance.Reconnect((SCLoginTown_0x3000 sc) => {
                    RecordDatas.S.OnLoginSuccess(sc);
                    Back(btn);

                });
            }
        }
        else
        {
            SetBattledCards(false, null);
            EventManager.S.dispatchEvent("KEY_HIDE_PANELPVP", "");
            UIManager.S.PopPanel();
        }
        
    }

    bool CanSetBattledCards()
    {
        for (int i = 0; i < _selectionCardsInSelect.Length; i++)
        {
            if (_selectionCardsInSelect[i] == null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Empty slots are written as 0, the same marker InitSelectionCards skips; the callback applies
    /// the server response before onFinish.
    /// </summary>
    void SetBattledCards(bool sendServer, Action onFinish = null)
    {
        int[] curRoleIds = new int[3];

        for (int i = 0; i < curRoleIds.Length; i++)
        {
            if (_selectionCardsInSelect[i])
            {
                curRoleIds[i] = _selectionCardsInSelect[i].GetRoleId();
            }
            else
            {
                curRoleIds[i] = 0;
            }
        }

        RecordDatas.S.SetBattledRoles(1, curRoleIds, sendServer, (SCSetRoleGroup_0x3003 sc) => {
            RecordDatas.S.OnSetBattledRoleSuccess(sc);
            if (onFinish != null) onFinish();
        });
    }

    /// <summary>
    /// Destroys every RoleCardGroup under the content, inactive ones included, so the next enable
    /// does not stack a second list.
    /// </summary>
    void ResetScrollRect()
    {                  
        scrollRect.StopMovement();
        
        RoleCardGroup[] cardGroups = scrollRect.content.GetComponentsInChildren<RoleCardGroup>(true);
        for (int i = 0; i < cardGroups.Length; i++)
        {
            Destroy(cardGroups[i].gameObject);
        }
    }

    private void OnDisable()
    {
        // Finishes every active DOTween tween, not only this screen's, before positions are
        // restored, so no running tween overwrites them afterwards.
        DOTween.CompleteAll();
        ResetScrollRect();
        ResetAnimationPosition();
        firstEnter = false;
    }

    void Update()
    {		       
    }
}
