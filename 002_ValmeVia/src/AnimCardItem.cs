/*
 * Plays the card-swap animation for one side, player or AI, using two Spine cards and two icon
 * frames. GameStartCardShow slides the root in. After the same delay it starts a step chain kept
 * in _cardS, in which each Spine Complete event calls IconMove to run the next step. SecondMovePos
 * starts the later discard-and-switch chain. That chain flies the root sideways, sets
 * GameManager's attack flag and fires CreatePlayerLogic once. Reset kills the tweens on its parts
 * and restores the hidden start pose so the item can be reused.
 */
using System;
using ValmeVia.Framework.EnumSet;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class AnimCardItem : MonoBehaviour
{
    public Transform _root;
    public Image _icon1;
    public SkeletonAnimation _ani1;
    public Image _icon2;
    public SkeletonAnimation _ani2;

    //卡牌资源记录，当前状态
    [HideInInspector]
    public string _icon1Key;
    [HideInInspector]
    public string _icon2Key;
    /// <summary>
    /// Current step of the chain. Null matches no case in IconMoveLogic, so a stray IconMove call
    /// does nothing.
    /// </summary>
    CardState _cardS = CardState.Null;
    public bool _isAi;
    private bool isLastOne;
    private Vector3 _ani2Pos;
    /// <summary>
    /// One-shot callback taking _isAi. CreateNextPlayer calls it and then clears it, so it must be
    /// assigned again before each switch.
    /// </summary>
    public Action<bool> CreatePlayerLogic;

    void Awake()
    {
        // Cached so Reset can put _ani2 back after the switch step has tweened it to _ani1's
        // height.
        _ani2Pos = _ani2.transform.localPosition;
    }

    public void Reset()
    {
        // Tweens are killed first so a running fade or move cannot overwrite the pose set below.
        // Colours go back to white because the switch steps fade icons and frames to zero alpha.
        _root.DOKill();
        Image imgParent1 = _icon1.transform.parent.GetComponent<Image>();
        Image imgParent2 = _icon2.transform.parent.GetComponent<Image>();
        _icon1.DOKill();
        _icon2.DOKill();
        imgParent1.DOKill();
        imgParent2.DOKill();
        _ani1.DOKill();
        _ani2.DOKill();
        _ani2.transform.DOKill();
        _root.localPosition = Vector3.zero;
        _ani1.gameObject.SetActive(false);
        _ani2.gameObject.SetActive(false);
        _icon1.transform.parent.gameObject.SetActive(false);
        _icon2.transform.parent.gameObject.SetActive(false);
        if (_ani1.state != null)
            _ani1.state.SetAnimation(0, "WeiZhi01", false);
        if (_ani2.state != null)
            _ani2.state.SetAnimation(0, "WeiZhi01", false);
        // Restores the tilted back-card pose (its own place, scale 100, 19 degrees). The switch step
        // tweens it to the front card's height, scale 100 and zero rotation.
        _ani2.transform.localPosition = _ani2Pos;
        _ani2.transform.localScale = Vector3.one * 100;
        _ani2.transform.localRotation = Quaternion.Euler(0, 0, 19);
        _icon1.color = Color.white;
        _icon2.color = Color.white;
        imgParent1.color = Color.white;
        imgParent2.color = Color.white;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 开始时卡牌进入
    /// </summary>
    void FirstCardIn()
    {
        _cardS = CardState.Card_ComeOut1;
        //动画卡牌和对应的icon显示出来
        int playerCount = GameManager.S._playerID.Count;
        if (_isAi)
            playerCount = GameManager.S._playerAIID.Count;
        // One frame per player on this side: with one player only the first frame shows, with two
        // or more both do.
        if (playerCount >= 1)
            _icon1.transform.parent.gameObject.SetActive(true);
        if (playerCount >= 2)
            _icon2.transform.parent.gameObject.SetActive(true);

        _ani1.gameObject.SetActive(true);
        _ani2.gameObject.SetActive(true);
        // Null starts the chain directly; later steps arrive from Spine Complete events.
        IconMove(null);
    }
    /// <summary>
    /// 第二次切换位置
    /// </summary>
    public void SecondMovePos()
    {
        _cardS = CardState.Card_MovePos;
        IconMove(null);
    }
    /// <summary>
    /// 卡牌滑入
    /// </summary>
    public void GameStartCardShow(float delay,Action cb=null)
    {
        float xMove = 264;
        if (_isAi)
            xMove = -264;
        // Slides to x 264 for the player or -264 for the AI over 0.3 s. cb fires when the slide
        // ends, while FirstCardIn is invoked when it begins.
        Tweener tw=_root.DOLocalMoveX(xMove, 0.3f).SetDelay(delay);
        if(cb!=null)
            tw.OnComplete(() => { cb(); });
        Invoke("FirstCardIn",delay);
    }
    /// <summary>
    /// 动画状态机切换
    /// </summary>
    /// <param name="state"></param>
    void IconMove(TrackEntry state)
    {
        // Detaches itself so this entry cannot call back again into a later step.
        if (state != null)
            state.Complete -= IconMove;

        // Passed by ref, so each case writes the next step straight into _cardS.
        IconMoveLogic(ref _cardS  );
    }
    /// <summary>
    /// 动画
    /// </summary>
    /// <param name="st"></param>
    void IconMoveLogic(ref CardState st)
    {
        // Sideways step for the fly-out: -60 moves the player's card left, and 60 moves the AI's
        // card right.
        float offset = _isAi? 60:-60;
        switch (st)
        {
            case CardState.Card_ComeOut1:
                {
                    st = CardState.Card_ComeOut2;
                    _ani1.gameObject.SetActive(false);
                    // Step one hides _ani1 and plays WeiZhi01 on the back card. Its completion
                    // runs step two, which shows _ani1 with WeiZhi02 and ends the chain.
                    var state = _ani2.state.SetAnimation(0, "WeiZhi01", false);
                    state.Complete += IconMove;
                }
                break;
            case CardState.Card_ComeOut2:
                {
                    st = CardState.Null;
                    _ani1.gameObject.SetActive(true);
                    _ani1.state.SetAnimation(0, "WeiZhi02", false);
                }
                break;
            case CardState.Card_MovePos:
                {
                    // For the last player with the second frame showing, the back card itself is
                    // played out. Its completion goes to CreateNextPlayer, and _cardS stays at
                    // Card_MovePos. Otherwise the normal switch runs with a longer fly.
                    if (GameManager.S.GetPlayerCount(_isAi) == 1)       //最后一位玩家
                    {
                        isLastOne = true;
                        if (_icon2.transform.parent.gameObject.activeSelf)
                        {
                            _ani2.transform.localScale = Vector3.one * 100;
                            _ani2.state.SetAnimation(0, "ChuPai", false).Complete += CreateNextPlayer;
                            // From x 264, the player's root flies to 264 - 168 = 96 here. In the
                            // branch below it flies to 264 - 360 = -96, and with more players to
                            // 204.
                            CardFlyInto(_root.localPosition.x+offset*2.8f, 0.6f, 1.8f);
                            _icon2.DOFade(0, 0.9f).SetDelay(1f);
                            _icon2.transform.parent.GetComponent<Image>().DOFade(0, 0.9f).SetDelay(1f);
                        }
                        else
                        {
                            st = CardState.Card_SwitchPos;
                            var state = _ani1.state.SetAnimation(0, "ChuPai", false);
                            _icon1.DOFade(0, 0.9f).SetDelay(1f);
                            _icon1.transform.parent.GetComponent<Image>().DOFade(0, 0.9f).SetDelay(1f);
                            _ani2.transform.DOLocalMoveY(_ani1.transform.localPosition.y, state.AnimationTime);
                            _ani2.transform.DOScale(100, state.AnimationTime);
                            _ani2.transform.DOLocalRotate(Vector3.zero, state.AnimationTime);
                            state.Complete += IconMove;
                            _ani2.state.SetAnimation(0, "HuanPai", false).delay = 0.2f;
                            CardFlyInto(_root.localPosition.x+offset*6, 0.6f, 1.3f);
                        }

                    }
                    else
                    {
                        st = CardState.Card_SwitchPos;
                        var state = _ani1.state.SetAnimation(0, "ChuPai", false);
                        _icon1.DOFade(0, 0.9f).SetDelay(1f);
                        _icon1.transform.parent.GetComponent<Image>().DOFade(0, 0.9f).SetDelay(1f);
                        // _ani2 reaches _ani1's height, scale 100 and zero rotation over exactly
                        // the ChuPai length, so the back card takes the front place as the front
                        // card leaves. ChuPai's completion then runs the switch step.
                        _ani2.transform.DOLocalMoveY(_ani1.transform.localPosition.y, state.AnimationTime);
                        _ani2.transform.DOScale(100, state.AnimationTime);
                        _ani2.transform.DOLocalRotate(Vector3.zero, state.AnimationTime);
                        state.Complete += IconMove;
                        _ani2.state.SetAnimation(0, "HuanPai", false).delay = 0.2f;
                        CardFlyInto(_root.localPosition.x+offset, 0.6f, 1.3f);
                    }
                }
                    break;
            case CardState.Card_SwitchPos:
                {
                    st = CardState.Null;
                    // Clearing isLastOne keeps CreateNextPlayer from hiding _ani2, which is now
                    // the front card.
                    isLastOne = false;
                    _ani1.gameObject.SetActive(false);
                    CreateNextPlayer(null);
                }
                break;
        }
    }

    //卡牌飞入
    void CardFlyInto(float targetX,float duration=0.6f,float delay=1f)
    {
        _root.DOLocalMoveX(targetX, duration).SetDelay(delay).OnComplete(()=> {
            // Attack starts only once the fly ends, after delay plus duration, for example 1.3 +
            // 0.6 = 1.9 s.
            GameManager.S._isStartAttack = true;
        });
    }

    void CreateNextPlayer(TrackEntry state)
    {
        if (state != null)
            state.Complete -= CreateNextPlayer;

        // Hides the played-out back card when it was the last player's.
        if(isLastOne)
            _ani2.gameObject.SetActive(false);

        if (CreatePlayerLogic != null)
        {
            CreatePlayerLogic(_isAi);
            CreatePlayerLogic = null;
        }
    }
}
