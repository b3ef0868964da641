/*
 * Runs the role upgrade screen: each time it is enabled it animates the panels in, builds one card
 * per main role in a horizontal scroll list, shows the selected role's 3D model and weapons, and
 * lets the player buy a level with gold or unlock a role by watching an ad. Loading runs as a
 * coroutine that spreads the work over several frames. The input handlers are wired only after the
 * button tween ends. The upgrade button needs two taps: the first enters a confirm state held in
 * hasClickUpgradeBtn, and the second spends gold through the server or, in single games, through a
 * reply built locally. Disabling tears down the cards, models, tweens and listeners but remembers
 * the selected role for the next enable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using RecordDataManager = ValmeVia.Framework.RecordDatas;
using ValmeVia.Framework;
using ValmeVia.Framework.PropertySet;
using DG.Tweening;
using ValmeVia.Framework.EnumSet;
using UnityEngine.EventSystems;
using KnifeCommonProto;
using KnifeKeyProto;
using KnifeClientProto;
using System.Collections.Generic;
using Debugger;

public class UpgradeRoleCtrl : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private RectTransform downPanelTrans;
    [SerializeField]
    private RectTransform backBtnTrans;
    [SerializeField]
    private RectTransform goldTrans;
    [SerializeField]
    private RectTransform playerDetailTrans;
    [SerializeField]
    private Transform roleTrans;
    [SerializeField]
    private Transform weaponTrans;
    [SerializeField]
    private Transform roleRotateCenterTrans;

    [SerializeField]
    private Button backBtn;
    [SerializeField]
    private Button playAdsBtn;
    [SerializeField]
    private Button upgradeBtn;
    [SerializeField]
    private Text goldTxt;
    [SerializeField]
    private Text attackTxt;
    [SerializeField]
    private Text attackUpTxt;
    [SerializeField]
    private Text healthTxt;
    [SerializeField]
    private Text healthUpTxt;
    [SerializeField]
    private Text roleNameTxt;
    [SerializeField]
    private Text roleLvTxt;
    [SerializeField]
    private Text upgradePriceTxt;

    [SerializeField]
    private GameObject bgObj;
    [SerializeField]
    private GameObject roleTouchAreaObj;
    [SerializeField]
    private GameObject upgradeEffectObj;

    [SerializeField]
    private Sprite yellowBtnSp;
    [SerializeField]
    private Sprite greenBtnSp;

    [SerializeField]
    private RoleCardProgress roleCardProgress;

    /// <summary>
    /// These layout values are captured once by RecordAnimationPosition and written back on
    /// disable, so the intro tweens start from the same place each time the panel opens.
    /// </summary>
    private Vector3 downPanelPos;
    private Vector3 backBtnPos;
    private Vector3 namePos;
    private Vector3 goldPos;
    private Vector3 rolePos;
    private Vector3 roleAngle;
    private Vector3 playerDetailScale;
    
    /// <summary>
    /// Local position of the first card in content; card i sits cardSpacing further right, e.g.
    /// card 3 at x = 95.5 + 191 * 3 = 668.5.
    /// </summary>
    private Vector3 firstCardPos = new Vector3(95.5f,-127.5f,0);
    private float targetX = - 5.7f;
    private float cardSpacing = 191f;
    private float contentLength = 1000f;
    /// <summary>
    /// Number of cards that fit without widening content; only cards beyond this count extend its
    /// right edge.
    /// </summary>
    private int showCardCount = 7;
    private int totalCardCount = 10;
    private RoleCardInSelect _tempCardInSelect;//选择器

    /// <summary>
    /// The card whose model, weapons and stats are shown; it is null until InitCurrentSelectRole
    /// runs at the end of LoadAll, and ResetScrollRect sets it back to null.
    /// </summary>
    private RoleCardInUpgrade currentSelectedRoleCard;

    /// <summary>
    /// Role id remembered on disable so the next enable reselects the same role; 0 means nothing is
    /// remembered and the first card is picked.
    /// </summary>
    private int selectCardId;

    /// <summary>
    /// True while the upgrade button is in its confirm state; it decides whether the next tap on
    /// the button previews the upgrade or spends gold.
    /// </summary>
    private bool hasClickUpgradeBtn = false;

    /// <summary>
    /// Created during LoadAll and destroyed either when the button tween ends or on disable.
    /// </summary>
    private LoadingBox loadingBox;

    void Awake()
    {
        // Captured in Awake, before any tween has moved these transforms, so the stored values are
        // the layout as placed in the scene.
        RecordAnimationPosition();
    }
    
    void OnEnable()
    {
        // Scrolling stays off until loading finishes, so the list can't be dragged while cards are
        // still being created.
        scrollRect.enabled = false;
        hasClickUpgradeBtn = false;
        // Calling this with false strips any leftover "Upgrade\n" prefix and restores the normal
        // button look.
        SetUpgradeBtnState(false);

        // Started by name so OnDisable can stop it with StopCoroutine("LoadAll").
        StartCoroutine("LoadAll");

        // OnDisable removes these subscriptions; otherwise the handlers would stay attached to the
        // ProtoManager instance after the panel closes.
        ProtoManager.Instance.onResult3011 += OnGetResult3011;
        ProtoManager.Instance.onResult3007 += OnGetResult3007;
    }

    /// <summary>
    /// 加载
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadAll()
    {
        // Each yield return 1 waits one frame, so the intro tween, loading box, gold text and card
        // creation fall on separate frames.
        PlayStartAnimation();

        yield return 1;
        loadingBox = new LoadingBox();
        loadingBox.CreateNoBgBox(0, 90);
        yield return 1;

        InitUI();
        yield return 1;

        // Waits until InitCards has created every card, one per frame, before the buttons slide
        // in.
        yield return StartCoroutine("InitCards");
        yield return 1;

        // Selection, scrolling and the button, background and drag listeners are set up only in
        // the tween's completion callback, so those handlers can't run before a card is selected.
        PlayButtonAnimation(() =>
        {
            if (loadingBox != null)
            {
                loadingBox.Destroy();
            }

            InitCurrentSelectRole();
            scrollRect.enabled = true;

            SetEventListeners();
        });
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    private void InitUI()
    {
        // Sets the gold text directly; a scrolling update needs a number already in goldTxt to
        // count from.
        UpdateGold(RecordDataManager.S.GetGoldNum(), false);
    }

    /// <summary>
    /// 设置事件监听器
    /// </summary>
    private void SetEventListeners()
    {
        // Assigning with = replaces any earlier handler, so enabling the panel again doesn't stack
        // duplicate callbacks.
        EventTriggerListener.Get(backBtn.gameObject).onClick = Back;
        EventTriggerListener.Get(playAdsBtn.gameObject).onClick = PlayAds;
        EventTriggerListener.Get(upgradeBtn.gameObject).onClick = UpgradeRole;

        EventTriggerListener.Get(bgObj).onClick = ClickBg;
        EventTriggerListener.Get(roleTouchAreaObj).onClick = ClickRoleTouchArea;
        EventTriggerListener.Get(roleTouchAreaObj).onDragPointerEventData = OnDragRoleTouchArea;
    }

    /// <summary>
    /// 更新金幣
    /// </summary>
    /// <param name="gold"></param>
    private void UpdateGold(int gold, bool scroll)
    {
        // Cancels any count still running under the same key, so two updates can't write to
        // goldTxt at once.
        GameTools.S.EndNumberScroll("UpdateGold");

        if (scroll)
        {
            // Counts from the number currently shown to the new total over one second in
            // 0.05-second steps, e.g. from 120 up to 300.
            GameTools.S.StartNumberScroll_Time("UpdateGold", int.Parse(goldTxt.text), gold, 1f, 0.05f, (value) =>
            {
                goldTxt.text = value.ToString();
            });
        }
        else
        {
            goldTxt.text = gold.ToString();
        }
    }

    /// <summary>
    /// 记录动画位置
    /// </summary>
    private void RecordAnimationPosition()
    {
        // Only the anchored positions, the role pose and the detail scale are stored;
        // ResetAnimationPosition writes the same set back.
        downPanelPos = downPanelTrans.anchoredPosition;
        backBtnPos = backBtnTrans.anchoredPosition;
        goldPos = goldTrans.anchoredPosition;
        roleAngle = roleTrans.localEulerAngles;
        rolePos = roleTrans.localPosition;
        playerDetailScale = playerDetailTrans.localScale ;
    }

    /// <summary>
    /// 重置动画位置
    /// </summary>
    private void ResetAnimationPosition()
    {
        // Undoes the intro tweens and any drag rotation of the role, so the next
        // PlayStartAnimation and PlayButtonAnimation start from the original layout.
        downPanelTrans.anchoredPosition = downPanelPos;
        backBtnTrans.anchoredPosition = backBtnPos;
        goldTrans.anchoredPosition = goldPos;
        roleTrans.localEulerAngles = roleAngle;
        roleTrans.localPosition = rolePos;
        playerDetailTrans.localScale = playerDetailScale;
    }

    /// <summary>
    /// 播放开始动画
    /// </summary>
    private void PlayStartAnimation()
    {
        // Slides the bottom panel to y = 0 and grows the detail panel to full scale over 0.3
        // seconds, starting from the recorded layout.
        downPanelTrans.DOAnchorPosY(0, 0.3f, false).SetEase(Ease.InQuad);
        playerDetailTrans.DOScale(Vector3.one, 0.3f).SetEase(Ease.InQuad);
    }

    /// <summary>
    /// 播放按钮动画
    /// </summary>
    private void PlayButtonAnimation(System.Action onFinish)
    {
        Sequence seq = DOTween.Sequence();
        // Join makes the gold tween run in parallel with the back button tween, and OnComplete on
        // the sequence fires once both have ended.
        seq.Append(backBtnTrans.DOAnchorPosX(42, 0.3f, false));

        seq.Join(goldTrans.DOAnchorPosX(-266, 0.3f, false)).OnComplete(() =>
        {
            onFinish();
        });
    }

    /// <summary>
    /// 初始角色卡
    /// </summary>
    /// <returns></returns>
    private IEnumerator InitCards()
    {
        // Cards are created in the order returned by GetSortedRolesByLevel, so child index in
        // content follows that order and child 0 is the default selection.
        List<KeyValuePair<int, PlayerProperty>> sortList = DataManager.S.GetSortedRolesByLevel(DataManager.S.GetMainRoles());
        for (int i = 0; i < sortList.Count; i++)
        {
            GameObject cardObj = Instantiate(Resources.Load("Prefabs/UIItem/RoleCardInUpgrade")) as GameObject;
            RoleCardInUpgrade roleCardUpgrade = cardObj.GetComponent<RoleCardInUpgrade>();
            roleCardUpgrade.transform.SetParent(content);
            roleCardUpgrade.transform.localPosition = firstCardPos + new Vector3(cardSpacing * i, 0, 0);
            // Each card gets ChangeSelectRole as its selection callback.
            roleCardUpgrade.Init(sortList[i].Key, scrollRect, ChangeSelectRole);

            // Creating one card per frame keeps a long role list from stalling a single frame.
            yield return 1;
        }
        // Widens content only by the overflow, e.g. 10 roles add 191 * (10 - 7) = 573 to the right
        // edge, so the last card can scroll into view.
        if(sortList.Count > showCardCount)
        {
            AdjustContent(0, cardSpacing * (sortList.Count- showCardCount), false);
        }
    }

    /// <summary>
    /// 调整Content
    /// </summary>
    /// <param name="leftDelta"></param>
    /// <param name="rightDelta"></param>
    private void AdjustContent(float leftDelta, float rightDelta, bool changeChild)
    {
        Debugger.Debuger._i("AdjustContent "+leftDelta+" "+rightDelta);

        // Moves the left edge by leftDelta and the right edge by rightDelta; a positive rightDelta
        // widens content to the right.
        content.offsetMin = new Vector2(content.offsetMin.x + leftDelta, content.offsetMin.y);
        content.offsetMax = new Vector2(content.offsetMax.x + rightDelta, content.offsetMax.y);
        // When the left edge moves, children shift back by the same amount so they keep their
        // place on screen; InitCards passes 0 and false, so nothing shifts there.
        if (changeChild)
        {
            for (int i = 0; i < content.childCount; i++)
            {
                Transform child = content.GetChild(i);
                child.localPosition = new Vector3(child.localPosition.x - leftDelta, child.localPosition.y, child.localPosition.z);
            }
        }
    }

    /// <summary>
    /// 初始化当前选择的角色
    /// </summary>
    private void InitCurrentSelectRole()
    {
        // Before any disable no role id is stored, so the first card, the top of the sorted list,
        // is selected.
        if (selectCardId == 0)
        {
            currentSelectedRoleCard = content.GetChild(0).GetComponent<RoleCardInUpgrade>();
            currentSelectedRoleCard.SetSelected(true);
            SetCurrentSelectRole(currentSelectedRoleCard);
        }
        else
        {
            // Looks for the card of the remembered role; if none matches, no card is selected and
            // currentSelectedRoleCard stays null.
            for (int i = 0; i < content.childCount; i++)
            {
                RoleCardInUpgrade roleCard = content.GetChild(i).GetComponent<RoleCardInUpgrade>();
                if (roleCard.GetRoleId() == selectCardId)
                {
                    currentSelectedRoleCard = roleCard;
                    currentSelectedRoleCard.SetSelected(true);
                    SetCurrentSelectRole(currentSelectedRoleCard);
                }
            }
        }
    }

    /// <summary>
    /// 该变选择的角色
    /// </summary>
    /// <param name="roleCard"></param>
    private void ChangeSelectRole(RoleCardInUpgrade roleCard)
    {
        // A click takes effect only once a card is already selected. The previous model and
        // weapons are hidden, not destroyed, so switching back reactivates them and
        // SetCurrentSelectRole doesn't instantiate them again.
        if (currentSelectedRoleCard != null)
        {
            //cancel last role;last role delete base player has it
            if(currentSelectedRoleCard.GetBasePlayer() != null)
            {
                currentSelectedRoleCard.GetBasePlayer().gameObject.SetActive(false);
            }
            if (currentSelectedRoleCard.GetBaseWeapon() != null)
            {
                currentSelectedRoleCard.SetWeaponActive(false);
            }
            currentSelectedRoleCard.SetSelected(false);
            //change to now role
            currentSelectedRoleCard = roleCard;
            currentSelectedRoleCard.SetSelected(true);

        }

        // Switching roles leaves the confirm state, because the previewed price and stat increases
        // belong to the previous role.
        if (hasClickUpgradeBtn)
        {
            hasClickUpgradeBtn = false;
            SetUpgradeBtnState(false);
        }

        if (currentSelectedRoleCard != null)
        {
            SetCurrentSelectRole(currentSelectedRoleCard);

            // Dwarf models keep their current pose; every other model plays the attack-standby
            // animation when selected.
            if (!(currentSelectedRoleCard.GetBasePlayer() as PlayerDwarf))
            {
                currentSelectedRoleCard.PlayAnimation(ObjState.STATE_ATTACK_STANDBY);
            }
        }
    }

    /// <summary>
    /// 设置选择的角色
    /// </summary>
    /// <param name="roleCard"></param>
    private void SetCurrentSelectRole(RoleCardInUpgrade roleCard)
    {
        // Clears any rotation left by dragging the touch area, which turns roleTrans around the
        // rotation centre.
        roleTrans.localEulerAngles = roleAngle;
        roleTrans.localPosition = rolePos;

        // The role's base stats, name, prefab path and weapon id all come from this entry.
        PlayerProperty p = DataManager._playerPropertyList[roleCard.GetRoleId()];

        //生成角色role
        //if exist then just active it
        //else generateit
        if (roleCard.GetBasePlayer() != null)
        {
            roleCard.GetBasePlayer().gameObject.SetActive(true);
        }
        else
        {
            // Instantiated once per card and kept on the card; it is moved to the UI layer and
            // tag, and its isAi flag and animator isAI parameter are set.
            GameObject roleObj = Instantiate(Resources.Load(p.prefabPath), roleTrans) as GameObject;
            GameTools.S.ChangeLayerWithChildren(roleObj, "UI");
            roleObj.tag = "UI";
            BasePlayer baseP = roleObj.GetComponent<BasePlayer>();
            baseP.isAi = true;
            if (baseP._animTor != null)
            {
                baseP._animTor.SetBool("isAI", true);
            }
            roleCard.SetBasePlayer(baseP);
            roleObj.transform.localEulerAngles = Vector3.zero;
        }

        //角色位置及大小调整，偷懒写法
        if (roleCard.GetBasePlayer() as PlayerMoles)
        {
            // Each model type gets its own offset, scale and rotation pivot; the checks run in
            // order, and the final else covers any other type.
            roleCard.GetBasePlayer().transform.localPosition = new Vector3(11, 0, 0);
            roleTrans.localScale = Vector3.one * 40;
            roleRotateCenterTrans.localPosition = new Vector3(-69, 0, -1500f);
        }
        else if (roleCard.GetBasePlayer() as PlayerDwarf)
        {
            roleCard.GetBasePlayer().transform.localPosition = Vector3.zero;
            roleTrans.localScale = Vector3.one * 30;
            roleRotateCenterTrans.localPosition = new Vector3(0, 0, -1000f);
        }
        else if (roleCard.GetBasePlayer() as PlayerBean)
        {
            roleCard.GetBasePlayer().transform.localPosition = new Vector3(8, -5, 0);
            roleTrans.localScale = Vector3.one * 40;
            roleRotateCenterTrans.localPosition = new Vector3(0, 0, -1339f);
        }
        else if (roleCard.GetBasePlayer() as PlayerBird)
        {
            roleCard.GetBasePlayer().transform.localPosition = new Vector3(0, -2.3f, 0);
            roleTrans.localScale = Vector3.one * 40;
            roleRotateCenterTrans.localPosition = new Vector3(0, 0, -1000f);
        }
        else if(roleCard.GetBasePlayer() as PlayerTumbler)
        {
            roleCard.GetBasePlayer().transform.localPosition = Vector3.zero;
            roleTrans.localScale = Vector3.one * 30;
            roleRotateCenterTrans.localPosition = new Vector3(0, 0, -1000f);
        }
        else if(roleCard.GetBasePlayer() as PlayerDragon)
        {
            roleCard.GetBasePlayer().transform.localPosition = new Vector3(0, -3.5f, 0);
            roleTrans.localScale = Vector3.one * 40;
            roleRotateCenterTrans.localPosition = new Vector3(0, 0, -1000f);
        }
        else
        {
            roleCard.GetBasePlayer().transform.localPosition = Vector3.zero;
            roleTrans.localScale = Vector3.one * 40;
            roleRotateCenterTrans.localPosition = new Vector3(0, 0, -1000f);
        }

        //生成武器
        if (roleCard.GetBaseWeapon() != null)
        {
            roleCard.SetWeaponActive(true);
        }
        else
        {
            // Bird roles hold three knives; all others hold one.
            int knifeNum = roleCard.GetBasePlayer() as PlayerBird ? 3 : 1;
            List<WeaponKnife3D> weapons = new List<WeaponKnife3D>();
            for (int i = 0; i < knifeNum; i++)
            {
                GameObject weaponObj = Instantiate(Resources.Load(DataManager._weaponPropertyList[p.weaponId].prefabPath), weaponTrans) as GameObject;
                GameTools.S.ChangeLayerWithChildren(weaponObj, "UI");
                weaponObj.tag = "UI";
                WeaponKnife3D weapon = weaponObj.GetComponent<WeaponKnife3D>();
                weapons.Add(weapon);

                // Knife 0 sits at the weapon origin, knife 1 one unit left and knife 2 one unit
                // right.
                weaponObj.transform.localPosition = i == 0 ? Vector3.zero : i == 1 ? Vector3.left * 1 : Vector3.right * 1;
                weaponObj.transform.localScale = Vector3.one;
            }
           
            roleCard.SetBaseWeapon(weapons);
        }

        roleNameTxt.text = p.name;
        int selectRoleId = roleCard.GetRoleId();
        // Owned roles show base stats plus the level bonus, e.g. dmg 20 with atkAdd 6 shows 26.
        if (RecordDataManager.S.HasRole(selectRoleId))
        {
            int selectRoleLv = RecordDataManager.S.GetRoleLevel(selectRoleId);
            PlayerLvAdd match = DataManager.S.GetMatchAddProperty(selectRoleId, selectRoleLv);
            attackTxt.text = (p.dmg + match.atkAdd).ToString();
            healthTxt.text = (p.maxHp + match.hpAdd).ToString();
            roleLvTxt.text = selectRoleLv.ToString();
            playAdsBtn.gameObject.SetActive(false);

            // At level 10 or above no price is set and the upgrade button is hidden.
            if (selectRoleLv < 10)
            {
                upgradePriceTxt.text = RecordDataManager.S.GetRoleLevelUpCoin(roleCard.GetRoleId()).ToString();
                int[] pro = RecordDataManager.S.GetRoleLevelUpProgress(roleCard.GetRoleId());
                // The button appears only when the first progress value has reached the second.
                if (pro[0] >= pro[1])
                {
                    upgradeBtn.gameObject.SetActive(true);
                }
                else
                {
                    upgradeBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                upgradeBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            // Unowned roles show base stats, no level and no upgrade button; the ad button appears
            // only when the role's adUnlockNum is positive.
            attackTxt.text = p.dmg.ToString();
            healthTxt.text = p.maxHp.ToString();
            roleLvTxt.text = string.Empty;
            upgradeBtn.gameObject.SetActive(false);

            if (p.adUnlockNum > 0)
            {
                playAdsBtn.gameObject.SetActive(true);
            }
            else
            {
                playAdsBtn.gameObject.SetActive(false);
            }
        }
        // Reads currentSelectedRoleCard rather than roleCard; every caller in this class passes
        // that same card.
        roleCardProgress.ShowProgress(currentSelectedRoleCard.GetRoleId());
    }


    /// <summary>
    /// 重置ScrollRect
    /// </summary>
    private void ResetScrollRect()
    {
        // Stops inertia first so the content doesn't keep moving while its children are destroyed.
        scrollRect.StopMovement();
        // The true argument includes inactive cards, so the hidden models and weapons on every
        // card are destroyed too.
        RoleCardInUpgrade[] roleCardUpgrades = content.GetComponentsInChildren<RoleCardInUpgrade>(true);
        for (int i = 0; i < roleCardUpgrades.Length; i++)
        {
            if (roleCardUpgrades[i].GetBasePlayer() != null)
            {
                Destroy(roleCardUpgrades[i].GetBasePlayer().gameObject);
            }
            if (roleCardUpgrades[i].GetBaseWeapon() != null)
            {
                roleCardUpgrades[i].DestroyWeapons();
            }
            Destroy(roleCardUpgrades[i].gameObject);
        }
        // Zeroing both offsets undoes any widening from AdjustContent, so the next InitCards
        // starts from the base width.
        content.offsetMin = new Vector2(0, content.offsetMin.y);
        content.offsetMax = new Vector2(0, content.offsetMax.y);

        currentSelectedRoleCard = null;
    }

    /// <summary>
    /// 返回到大厅
    /// </summary>
    /// <param name="btn"></param>
    public void Back(GameObject btn)
    {
        // Handler for the back button, wired in SetEventListeners.
        AudioManager.S.PlayAudio("audio_UI_click");
        UIManager.S.PopPanel();
    }

    /// <summary>
    /// 升级角色
    /// </summary>
    private void UpgradeRole(GameObject btn)
    {
        // A tap on a non-interactable button is ignored and leaves the confirm state unchanged.
        if (!upgradeBtn.interactable)
        {
            return;
        }
        upgradeEffectObj.SetActive(false);


        // The first tap only previews the upgrade, switching the price label and stat increases to
        // the confirm look; the second tap, with the flag still set, checks gold and buys.
        if (!hasClickUpgradeBtn)
        {
            hasClickUpgradeBtn = true;
            SetUpgradeBtnState(true);
        }
        else
        {
            int needCoin = RecordDataManager.S.GetRoleLevelUpCoin(currentSelectedRoleCard.GetRoleId());
            // Without enough gold, a coin ad is offered, unless the daily count under
            // KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD has reached ConstantSet.MAXCOINADNUM, in which case
            // only a notice is shown.
            if(needCoin > RecordDataManager.S.GetGoldNum())
            {
                //赢得更多金币,每日限五次
                if(RecordDataManager.S.GetValueByKey(Key.KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD) >= ConstantSet.MAXCOINADNUM)
                {
                    //今日影片已观看五次！
                    MessageBox ms = new MessageBox();
                    ms.CreateOneButtonBox(1005, 307, null, null);
                }
                else
                {
                    MessageBox ms = new MessageBox();
                    //观看影片获得XXX金币和解鎖角色卡，是否确认？
                    ms.CreateTwoButtonBox(1006, 308, () => {
                        PlayAdsToGetCoin();
                    }, null);
                }
            }
            else
            {
                // UpgradeRoleSuccess turns scrolling back on, so the selection can't change while
                // the purchase is in progress.
                scrollRect.enabled = false;

                if (!ProtoManager.Instance.IsSingleGame())
                {
                    if (ProtoManager.Instance.IsConnected())
                    {
                        ProtoManager.Instance.Send3001(currentSelectedRoleCard.GetRoleId(), UpgradeRoleSuccess);
                    }
                    else
                    {

                        // After reconnecting, the login data is applied and UpgradeRole runs
                        // again; hasClickUpgradeBtn is still true, so the retry goes straight to
                        // the purchase.
                        ProtoManager.Instance.Reconnect((sc) => { RecordDataManager.S.OnLoginSuccess(sc);UpgradeRole(btn);});
                    }
                }
                else
                {
                    // In a single game a reply is built locally, with the next level and the coin
                    // cost as the removed item, so the same UpgradeRoleSuccess path applies the
                    // change.
                    SCRoleLevelUp_0x3001 sc = new SCRoleLevelUp_0x3001();
                    sc.roleID = (uint)currentSelectedRoleCard.GetRoleId();
                    sc.level = (uint)(RecordDataManager.S.GetRoleLevel(currentSelectedRoleCard.GetRoleId()) + 1);
                    Item item = new Item();
                    item.itemID = (uint)ItemID.Coin;
                    item.count = (uint)RecordDataManager.S.GetRoleLevelUpCoin(currentSelectedRoleCard.GetRoleId());
                    sc.delItems.Add(item);
                    UpgradeRoleSuccess(sc);
                }
            }
        }
    }

    /// <summary>
    /// 设置升级按钮状态
    /// </summary>
    /// <param name="hasClickUpgradeBtn"></param>
    private void SetUpgradeBtnState(bool _hasClickUpgradeBtn)
    {
        // Callers flip hasClickUpgradeBtn before calling, so the prefix is added once on entering
        // the confirm state and removed once on leaving it.
        if (_hasClickUpgradeBtn)
        {
            upgradePriceTxt.fontSize = 27;
            upgradePriceTxt.text = "Upgrade\n" + upgradePriceTxt.text;
            upgradeBtn.image.sprite = greenBtnSp;
            upgradeBtn.transform.localPosition = new Vector3(upgradeBtn.transform.localPosition.x, -38f, 0);
            upgradeBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(226, 104);
            // Needs a selected card; the true branch is reached only from UpgradeRole, whose
            // listener is wired after InitCurrentSelectRole.
            int roleId = currentSelectedRoleCard.GetRoleId();
            int roleLv = RecordDataManager.S.GetRoleLevel(roleId);
            PlayerLvAdd lvUpMatch = DataManager.S.GetMatchAddProperty(roleId, roleLv + 1);
            PlayerLvAdd currentMatch = DataManager.S.GetMatchAddProperty(roleId, roleLv);
            // Shows the bonus gained from one level, e.g. atkAdd 12 at the next level and 8 now
            // gives "+ 4".
            attackUpTxt.text = "+ " + (lvUpMatch.atkAdd - currentMatch.atkAdd);
            healthUpTxt.text = "+ " + (lvUpMatch.hpAdd - currentMatch.hpAdd);
            // The stat texts move from x 170 to 130 to make room for the increase labels; the else
            // branch moves them back.
            attackTxt.transform.localPosition = new Vector3(130, attackTxt.transform.localPosition.y, attackTxt.transform.localPosition.z);
            healthTxt.transform.localPosition = new Vector3(130, healthTxt.transform.localPosition.y, healthTxt.transform.localPosition.z);
        }
        else
        {
            upgradePriceTxt.fontSize = 37;
            upgradePriceTxt.text = upgradePriceTxt.text.Replace("Upgrade\n", string.Empty);
            upgradeBtn.image.sprite = yellowBtnSp;
            upgradeBtn.transform.localPosition = new Vector3(upgradeBtn.transform.localPosition.x, -45f, 0);
            upgradeBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(226, 89);
            attackUpTxt.text = string.Empty;
            healthUpTxt.text = string.Empty;
            attackTxt.transform.localPosition = new Vector3(170, attackTxt.transform.localPosition.y, attackTxt.transform.localPosition.z);
            healthTxt.transform.localPosition = new Vector3(170, healthTxt.transform.localPosition.y, healthTxt.transform.localPosition.z);
        }
    }

    /// <summary>
    /// 升级角色成功
    /// </summary>
    private void UpgradeRoleSuccess(SCRoleLevelUp_0x3001 sc)
    {

        // Stores the new level and removes the items in delItems; in the single-game reply that
        // list holds the coin cost.
        AudioManager.S.PlayAudio("audio_UI_heroUp");
        RecordDataManager.S.SetRoleLevel((int)sc.roleID, (int)sc.level);
        RecordDataManager.S.DeleteItems(sc.delItems);

        // Leaves the confirm state before Refresh rebuilds the price and button for the new level.
        hasClickUpgradeBtn = false;
        SetUpgradeBtnState(false);
        
        currentSelectedRoleCard.PlayAnimation(ObjState.STATE_WIN);
        upgradeEffectObj.SetActive(true);
        scrollRect.enabled = true;
        // ResetAnimation returns the model to its standing pose after 5 seconds.
        Invoke("ResetAnimation", 5);

        Refresh();
    }

    /// <summary>
    /// Server notice of an added role; the whole view is refreshed.
    /// </summary>
    private void OnGetResult3011(SCNotifyAddRole_0x3011 sc)
    {
        Debuger._i("OnGetResult3011");
        Refresh();
    }

    /// <summary>
    /// Server key-value notice; the view is refreshed the same way.
    /// </summary>
    private void OnGetResult3007(SCNotifyKeyValues_0x3007 sc)
    {
        Debuger._i("OnGetResult3007");
        Refresh();
    }

    /// <summary>
    /// The server notifications only reach this while the panel is enabled. Until the cards have
    /// loaded no card is selected, and only the gold is refreshed.
    /// </summary>
    private void Refresh()
    {
        if (currentSelectedRoleCard != null)
        {
            SetCurrentSelectRole(currentSelectedRoleCard);
            currentSelectedRoleCard.UpdateCardInfo(currentSelectedRoleCard.GetRoleId());
        }
        // Gold is updated on every refresh, scrolling from the number shown to the stored total.
        UpdateGold(RecordDataManager.S.GetGoldNum(), true);
    }

    /// <summary>
    /// Scheduled by Invoke after an upgrade; the null check covers a selection cleared in the
    /// meantime, e.g. by OnDisable.
    /// </summary>
    private void ResetAnimation()
    {
        if (currentSelectedRoleCard != null)
        {
            currentSelectedRoleCard.PlayAnimation(ObjState.STATE_STAND);
        }
    }

    /// <summary>
    /// Stopping and restarting the coroutine by name keeps only one trigger loop running.
    /// </summary>
    private void PlayWeaponAnimation()
    {
        StopCoroutine("PlayWeaponAnimationCoroutine");
        StartCoroutine("PlayWeaponAnimationCoroutine");
    }

    IEnumerator PlayWeaponAnimationCoroutine()
    {
        while (true)
        {
            // Waits a random 3 to 4 seconds between triggers and loops until stopped;
            // GameObject.Find searches the scene for WeaponBoomerang on every pass.
            yield return new WaitForSeconds(Random.Range(3f, 4f));

            GameObject.Find("WeaponBoomerang").GetComponent<Animator>().SetTrigger("play");
        }
    }

    /// <summary>
    /// 播放广告
    /// </summary>
    private void PlayAds(GameObject btn)
    {
        AudioManager.S.PlayAudio("audio_UI_click");
        // Once KEY_ADVE_NUM_FOR_UNLOCK_PLAYER reaches ConstantSet.MAXROLEADSNUM, a notice is shown
        // instead of the ad.
        if(RecordDataManager.S.GetValueByKey(Key.KEY_ADVE_NUM_FOR_UNLOCK_PLAYER) >= ConstantSet.MAXROLEADSNUM)
        {
            MessageBox ms = new MessageBox();
            //今日影片已观看20次
            ms.CreateOneButtonBox(1005, 307, null, null);
        }
        else
        {
            // A completed ad sends request 3017 for the selected role, and this class changes no
            // local state for it; the skip callback is null, so a skipped ad gives nothing.
            UnityAdsManager.Instance.ShowRewardedAd(ADType.renwushuaxin, () => ProtoManager.Instance.Send3017(currentSelectedRoleCard.GetRoleId()), null, FailAds);
        }
    }

    private void PlayAdsToGetCoin()
    {
        // Unlike the unlock ad, a skipped coin ad is also rewarded, through SkipAds.
        UnityAdsManager.Instance.ShowRewardedAd(ADType.renwushuaxin, FinishAds, SkipAds, FailAds);
    }

    /// <summary>
    /// 广告播放完成
    /// </summary>
    private void FinishAds()
    {
        // The daily counter is raised locally before the server request, so it is counted whether
        // or not a reply arrives.
        RecordDataManager.S.SetKeyValue(Key.KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD, RecordDataManager.S.GetValueByKey(Key.KEY_ADVE_NUM_LIMIT_FOR_GET_GOLD) + 1);
        ProtoManager.Instance.Send3018((sc) => {
            // The reply's golds item is added through the same item path used for other rewards,
            // then the gold text counts up to the new total.
            List<Item> tmpItems = new List<Item>();
            tmpItems.Add(sc.golds);
            RecordDataManager.S.AddItemAndRoles(tmpItems,null);
            UpdateGold(RecordDataManager.S.GetGoldNum(), true);
        });
    }

    /// <summary>
    /// 跳过广告
    /// </summary>
    private void SkipAds()
    {
        FinishAds();
    }

    /// <summary>
    /// 广告播放失败
    /// </summary>
    private void FailAds()
    {

    }

    /// <summary>
    /// 点击背景
    /// </summary>
    /// <param name="btn"></param>
    private void ClickBg(GameObject btn)
    {
        // A tap on the background cancels the confirm state with a click sound; outside the
        // confirm state it does nothing.
        if (hasClickUpgradeBtn)
        {
            hasClickUpgradeBtn = false;

            AudioManager.S.PlayAudio("audio_UI_click");
            SetUpgradeBtnState(false);
        }
    }

    /// <summary>
    /// 点击角色触摸区域
    /// </summary>
    /// <param name="btn"></param>
    private void ClickRoleTouchArea(GameObject btn)
    {
        // Like ClickBg, but without the sound.
        if (hasClickUpgradeBtn)
        {
            hasClickUpgradeBtn = false;
            SetUpgradeBtnState(false);
        }
    }

    /// <summary>
    /// 滑动角色触摸区域
    /// </summary>
    /// <param name="eventData"></param>
    private void OnDragRoleTouchArea(PointerEventData eventData)
    {
        // Spins the model around the vertical axis through roleRotateCenterTrans, e.g. a 6-pixel
        // drag to the right at 0.016 s per frame turns it by -6 * 10 * 0.016 = -0.96 degrees.
        roleTrans.RotateAround(roleRotateCenterTrans.position, Vector3.up, -eventData.delta.x * 10 * Time.deltaTime);
    }

    /// <summary>
    /// ScrollRect值改变
    /// </summary>
    public void ScrollValueChanged(Vector2 vec)
    {
        // Any scroll movement cancels the confirm state.
        if (hasClickUpgradeBtn)
        {
            hasClickUpgradeBtn = false;
            SetUpgradeBtnState(false);
        }
    }

    void OnDisable()
    {
        // Stops the loader if the panel closes mid-load, so no cards or listeners are added
        // afterwards.
        StopCoroutine("LoadAll");
        // This completes every DOTween tween, not only this panel's, snapping them to their end
        // values before ResetAnimationPosition overwrites the positions.
        DOTween.CompleteAll();

        if (currentSelectedRoleCard != null)
        {
            // Saved before ResetScrollRect clears the selection.
            selectCardId = currentSelectedRoleCard.GetRoleId();
        }
        ResetAnimationPosition();
        ResetScrollRect();

        if (loadingBox != null)
        {
            // Covers closing the panel before the button tween's callback has destroyed the box.
            loadingBox.Destroy();
        }

        upgradeEffectObj.SetActive(false);
        ProtoManager.Instance.onResult3011 -= OnGetResult3011;
        ProtoManager.Instance.onResult3007 -= OnGetResult3007;
    }

    void Update()
    {
    }

}
