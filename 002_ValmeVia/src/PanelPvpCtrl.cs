/*
 * Runs the lobby panel. On enable it slides the corner groups in and scales up the center,
 * subscribes to event-bus keys for badge tips, server rewards, no-ads and hide requests, requests
 * a banner, starts lobby music and hooks the 3007 key-value notification; OnDisable undoes each of
 * these. When the entry tween ends, the buttons are wired and either the sign-in panel opens or
 * pending rewards fly to the coin, cup, role and kill icons. serverReward is the pending reward:
 * ShowUIDatas leaves alone any value it will animate, and the fly effects clear it. The cup count
 * gates the second mode button and a cloud overlay whose removed flag is stored in RecordDatas.
 */
using UnityEngine;

using DG.Tweening;
using System;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using KnifeClientProto;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework.PropertySet;
using Debugger;
using GameAnalyticsSDK;

public class PanelPvpCtrl : MonoBehaviour {
	#region 面板元素
	//更新text
	[Header("更新text")]
	[SerializeField]
	private Text _honorTxt;
	[SerializeField]
	private Text _coinTxt;
	[SerializeField]
	private Text newRoleTipTxt;
	[SerializeField]
	private Text upgradeRoleTipTxt;
	[SerializeField]
	private Text taskTipTxt;
	
	//入场效果
	[Header("入场效果")]
	[SerializeField]
	private Transform _topLeft;
	[SerializeField]
	private Transform _topRight;
	[SerializeField]
	private Transform _bottomLeft;
	[SerializeField]
	private Transform _bottomRight;
	[SerializeField]
	private Transform _center;

	//Widget
	[Header("Widget")]
	[SerializeField]
	private GameObject _btnSet;
	[SerializeField]
	private GameObject _btnAds;
	[SerializeField]
	private GameObject _btnTask;
	[SerializeField]
	private GameObject _btnRole;
	[SerializeField]
	private GameObject _btnPVP;
	[SerializeField]
	private GameObject _btnTrain;
	[SerializeField]
	private ScrollRect scrollRect;

	// release time use!
	[SerializeField]
	private GameObject _btnNetOutDelete;
	[SerializeField]
	private Text player_id;

	// btm
	[SerializeField]
	private KillTaskItem killTaskItem;

	// wares
	[SerializeField]
	private Transform coinIconTrans;
	[SerializeField]
	private Transform cupIconTrans;
	[SerializeField]
	private Transform killIconTrans;

	// cloud
	[SerializeField]
	private Animation cloudAnim;
	[SerializeField]
	private ParticleSystem cloudParticle;
	[SerializeField]
	private Text txt_dianju_need_cup;

    #endregion

    #region 成员变量
    /// <summary>
    /// Pending reward set by the KEY_SERVER_REWARD and KEY_ADD_SERVER_REWARD events or by a
    /// kill-task reward; null means there is nothing to animate, and ShowServerRewardEffect resets
    /// it to null after starting the effects.
    /// </summary>
    private ServerReward serverReward = null;
    private float _animTime = 0.5f;

    /// <summary>
    /// Set false while the PVP or Train button is being dragged, so releasing a scroll gesture on
    /// those buttons does not also count as a click.
    /// </summary>
    private bool canClickButton = true;

	// btn tween
	private Sequence roleBtnSe = null;
	private Sequence taskBtnSe = null;

	/// <summary>
	/// Records that the unlock clip was played, so StopCloudAnim knows it must rewind the cloud to
	/// its first frame.
	/// </summary>
	private bool hasPlayCloudAnim = false;

	#endregion


	void OnEnable(){
		InitEnterEff();
		//更新小红点
		EventManager.S.addEventListener("RoleTips", UpdateRoleTips);
		EventManager.S.addEventListener("taskTips", UpdateTaskTips);
		//服务器奖励
		EventManager.S.addEventListener("KEY_SERVER_REWARD", UpdateServerReward);
		EventManager.S.addEventListener("KEY_ADD_SERVER_REWARD", AddServerReward);
		//关广告了
		EventManager.S.addEventListener("KEY_BUY_NO_ADS", BuyNoAds);
		//关面板了
		EventManager.S.addEventListener("KEY_HIDE_PANELPVP", HideSelf);

		// 横幅广告
		try {
			GoogleAdsManager.Instance.RequestBanner (1);
		} catch (Exception e) {
			Debuger._i (e.ToString ());
		}

		// Must come after the listeners above are registered: InitUI dispatches "taskTips" and
		// "RoleTips", and these handlers are what show the badges.
		InitUI();
		AudioManager.S.PauseMusic();
		AudioManager.S.PlayBgMusic("bg_gameLobby", true);
		// Balanced by the -= in OnDisable, so each enable adds exactly one handler.
		ProtoManager.Instance.onResult3007 += OnResult3007;

		// GA
		PPManager.SendGAOnceToday ("ga_enter_main_panel");
	}

	void OnDisable(){
        EventManager.S.removeEventListener("RoleTips", UpdateRoleTips);
		EventManager.S.removeEventListener("taskTips", UpdateTaskTips);
		EventManager.S.removeEventListener("KEY_SERVER_REWARD", UpdateServerReward);
		EventManager.S.removeEventListener("KEY_ADD_SERVER_REWARD", AddServerReward);
		EventManager.S.removeEventListener("KEY_BUY_NO_ADS", BuyNoAds);
		EventManager.S.removeEventListener("KEY_HIDE_PANELPVP", HideSelf);

        //可能会存在int型变float型，最终结果普通文本显示情况，停止渐变，文本显示最终值
        GameTools.S.EndNumberScroll("UpdateHonor");
        GameTools.S.EndNumberScroll("UpdateCoin");

		// 移除横幅广告
		try {
			GoogleAdsManager.Instance.RemoveBanner ();
		}catch(Exception e) {
			Debuger._i (e.ToString ());
		}

		// killRoleNum in this battle data is what ShowServerRewardEffect reads to decide on the
		// kill fly effect, and it is reset when the panel closes.
		GameManager.S.GetBattleData ().Reset ();
		ProtoManager.Instance.onResult3007 -= OnResult3007;

		// Releases the decorations that the Fly methods created through
		// DecorateManager.SpawnDecorate.
		DecorateManager.RecycleAll ();
	}

	/// <summary>
	/// Each corner starts offset on X and tweens back to 0 while the center grows from 0.01 to 1,
	/// all over _animTime (0.5 s), because Join runs them in parallel. The callback fires only
	/// after all of them finish, so button handlers are attached about 0.5 s after enable.
	/// </summary>
	private void InitEnterEff(){
		_topLeft.localPosition = Vector3.left * 680;
		_topRight.localPosition = Vector3.right * 200;
		_bottomLeft.localPosition = Vector3.left * 300;
		_bottomRight.localPosition = Vector3.right * 400;
		_center.localScale = Vector3.one * 0.01f;
		Sequence enterSeq = DOTween.Sequence();
		enterSeq.Append(_topLeft.DOLocalMoveX(0, _animTime));
		enterSeq.Join(_topRight.DOLocalMoveX(0, _animTime));
		enterSeq.Join(_bottomLeft.DOLocalMoveX(0, _animTime));
		enterSeq.Join(_bottomRight.DOLocalMoveX(0, _animTime));
		enterSeq.Join(_center.DOScale(Vector3.one, _animTime));
		enterSeq.AppendCallback(()=>{
			FinishUIAnimation();
		});
	}

    /// <summary>
    /// Sets the badges and the ads button. Hides the cloud only when the cups meet DianJuNeedCup
    /// and the removed flag is set. Otherwise it resets the cloud to visible, and a flag set while
    /// cups are below the threshold is cleared (e.g. need 100, have 80, flag 1 → 0), so removeCloud
    /// plays the unlock again later.
    /// </summary>
    private void InitUI()
    {
		// KillTaskItem
		if (!ProtoManager.Instance.IsSingleGame ()) {
			ShowKillTaskItem ();
		}

		// tip
		EventManager.S.dispatchEvent("taskTips", ValmeVia.Framework.RecordDatas.S.GetRewardTaskCount().ToString(), this);
		EventManager.S.dispatchEvent("RoleTips", string.Empty, this);

		if (!GameManager.S.needShowAds) {
            _btnAds.gameObject.SetActive (false);
		}
		// cloud
		txt_dianju_need_cup.text = ConfigManager.DianJuNeedCup.ToString();
		if (ValmeVia.Framework.RecordDatas.S.GetCupNum() >= ConfigManager.DianJuNeedCup && ValmeVia.Framework.RecordDatas.S.HasRemoveCloud(GameMode.DianJu)) {
			cloudAnim.gameObject.SetActive (false);
		} else {
			StopCloudAnim ();

			// 查漏补缺
			if (ValmeVia.Framework.RecordDatas.S.HasRemoveCloud (GameMode.DianJu)) {
				ValmeVia.Framework.RecordDatas.S.SetRemoveCloud (GameMode.DianJu, 0);
			}
		}

		// Invoked by method name after 0.2 s, so ShowUIDatas reads serverReward at that later
		// moment, not now.
		Invoke ("ShowUIDatas", 0.2f);
    }



	/// <summary>
	/// Opening the sign-in panel takes priority; in that branch the reward effects are not started
	/// here, so serverReward stays pending.
	/// </summary>
	private void FinishUIAnimation(){
		SetButtonEvent();

        if (ProtoManager.Instance.IsSingleGame() == false && ValmeVia.Framework.RecordDatas.S.GetCurrentSignInCount() > 0)
        {
            UIManager.S.PushPanel(UIPanelType.SignInPanel, false, false);
        }
        else {
            ShowServerRewardEffect();
        }
    }

    private void SetButtonEvent()
    {
        EventTriggerListener.Get(_btnSet).onClick = ClickSet;
        EventTriggerListener.Get(_btnAds).onClick = ClickAds;
        EventTriggerListener.Get(_btnTask).onClick = ClickTask;
        EventTriggerListener.Get(_btnRole).onClick = ClickRole;
        EventTriggerListener.Get(_btnPVP).onClick = ClickPvp;
		// Drag events on the mode buttons are passed on to the ScrollRect so the list still
		// scrolls when a drag starts on a button.
		EventTriggerListener.Get(_btnPVP).onDragBeginPointerEventData = OnBeginDrag;
		EventTriggerListener.Get(_btnPVP).onDragPointerEventData = OnDrag;
		EventTriggerListener.Get(_btnPVP).onDragEndPointerEventData = OnEndDrag;
        EventTriggerListener.Get(_btnTrain).onClick = ClickTrain;
		EventTriggerListener.Get(_btnTrain).onDragBeginPointerEventData = OnBeginDrag;
		EventTriggerListener.Get(_btnTrain).onDragPointerEventData = OnDrag;
		EventTriggerListener.Get(_btnTrain).onDragEndPointerEventData = OnEndDrag;

        EventTriggerListener.Get(_btnNetOutDelete).onClick = ClickDeleteOutNetData;
    }

    // 打开时第一次刷新面板
    private void ShowUIDatas()
    {
        // Writes only values that no pending reward will animate. With a 50-coin reward the coin
        // text is left as it is, and FlyCoin later counts up from that text to GetGoldNum.
        if (serverReward == null || serverReward.GetCoinNum () == 0) {
			UpdateCoin (ValmeVia.Framework.RecordDatas.S.GetGoldNum ());
		}
		if (serverReward == null || serverReward.cupNum <= 0) {
			UpdateHonor (ValmeVia.Framework.RecordDatas.S.GetCupNum ());
        }
    }

	// operater ui animation after serverReward if coin above 0
	private void ShowServerRewardEffect(){
		if (serverReward != null && serverReward.GetCoinNum() > 0) {
			FlyCoin ();
		}
		if (serverReward != null && serverReward.cupNum > 0) {
			FlyHonor ();
		}
		if (serverReward != null && serverReward.items.Count > 0) {
			FlyCards ();
		}
		if (GameManager.S.GetBattleData ().killRoleNum > 0) {
			FlyKillRoles ();
		}
		serverReward = null;
	}

	private void UpdateHonor(int honor)
	{
		_honorTxt.text = honor.ToString ();
		removeCloud (ValmeVia.Framework.RecordDatas.S.GetCupNum ());
	}

	private void FlyHonor(){
		// Spawns cupNum cup decorations that travel from the panel to the cup icon over 1.5 s. The
		// first callback counts the text up from the displayed value to the recorded cup total
		// over 1 s in 0.05 s steps; the second pulses the icon twice, restores its scale and then
		// checks the cloud unlock.
		DecorateManager.SpawnDecorate (DecorateState.DecorateCup, serverReward.cupNum, transform, transform.position, cupIconTrans.position, 1.5f, () => {
			GameTools.S.StartNumberScroll_Time ("UpdateHonor" // key
				, int.Parse(_honorTxt.text) // start
				, ValmeVia.Framework.RecordDatas.S.GetCupNum() // end
				, 1f // time
                , 0.05f
				, (value) => { // action
					this._honorTxt.text = value.ToString();
			});
		}, () => {
			cupIconTrans.DOPunchScale(Vector3.one * 0.2f, 0.3f, 10, 1).SetLoops(2).OnComplete(()=>{
				cupIconTrans.localScale = Vector3.one;
				removeCloud(ValmeVia.Framework.RecordDatas.S.GetCupNum ());
			});
		}, 0);
	}

	private void UpdateCoin(int coin)
    {
		_coinTxt.text = coin.ToString();
	}

	private void FlyCoin(){
		DecorateManager.SpawnDecorate (DecorateState.DecorateCoin, serverReward.GetCoinNum (), transform, transform.position, coinIconTrans.position, 1.5f, () => {
			GameTools.S.StartNumberScroll_Time ("UpdateCoin", // key
				int.Parse(_coinTxt.text),  // start
				ValmeVia.Framework.RecordDatas.S.GetGoldNum(), // end
				1f, // time
                0.05f
				, (value) => { // action
					
				_coinTxt.text = value.ToString();
				// The coin sound plays on every step of the count-up, not once per reward.
				AudioManager.S.PlayAudio ("audio_UI_coinAdd");
				});
		}, () => {
			coinIconTrans.DOPunchScale(Vector3.one * 0.2f, 0.3f, 10, 1).SetLoops(2).OnComplete(()=>{
				coinIconTrans.localScale = Vector3.one;
			});
		}, 0);
	}

	private void FlyCards(){
		for (int i = 0; i < serverReward.items.Count; i++) {
			// Coin items are skipped because FlyCoin already animates coins; every other item
			// flies its count toward the role button and passes its itemID as the last argument.
			if (serverReward.items[i].itemID != (uint)ItemID.Coin) {
				DecorateManager.SpawnDecorate (DecorateState.DecorateCard, (int)serverReward.items [i].count, transform, transform.position, _btnRole.transform.position, 1.5f, null, () => {
					_btnRole.transform.DOPunchScale(Vector3.one * 0.2f, 0.3f, 10, 1).SetLoops(2).OnComplete(()=>{
						_btnRole.transform.localScale = Vector3.one;
					});
				}, (int)serverReward.items [i].itemID);
			}
		}
	}

	private void FlyKillRoles(){
		DecorateManager.SpawnDecorate (DecorateState.DecorateKill, GameManager.S.GetBattleData ().killRoleNum, transform, transform.position, killIconTrans.position, 1.5f, null, () => {
			killIconTrans.DOPunchScale(Vector3.one * 0.2f, 0.3f, 10, 1).SetLoops(2).OnComplete(()=>{
				killIconTrans.localScale = Vector3.one;
			});
		}, 0);
	}

	/// <summary>
	/// A new-role badge takes priority over an upgrade badge, and only one is shown. For example, 2
	/// new and 3 upgradable shows "2" and hides the upgrade badge. With neither, both badges hide
	/// and the pulse stops.
	/// </summary>
	private void UpdateRoleTips(string tip, object cusObj){
		int newRoles = ValmeVia.Framework.RecordDatas.S.GetNewRoleCount ();
		int upgradeRoles = ValmeVia.Framework.RecordDatas.S.GetCanUpgradeRoleCount ();
		Debug.Log ("newRoles: " + newRoles + " upgradeRoles: " + upgradeRoles);
		if (newRoles > 0) {
			newRoleTipTxt.text = newRoles.ToString();
			newRoleTipTxt.transform.parent.gameObject.SetActive (true);
			upgradeRoleTipTxt.transform.parent.gameObject.SetActive (false);

			// Reusing the single sequence with Restart keeps a second infinite loop from stacking
			// on the same transform.
			if (roleBtnSe == null) {
				// 小红点 活动
				roleBtnSe = DOTween.Sequence ();
				// One pulse, then a 0.6 s pause, repeated forever (SetLoops -1).
				roleBtnSe.Append (_btnRole.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10, 1));
				roleBtnSe.AppendInterval (0.6F);
				roleBtnSe.SetLoops (-1);
			} else {
				roleBtnSe.Restart();
			}
			return;
		}

		if (upgradeRoles > 0) {
			upgradeRoleTipTxt.text = upgradeRoles.ToString();
			upgradeRoleTipTxt.transform.parent.gameObject.SetActive (true);
			newRoleTipTxt.transform.parent.gameObject.SetActive (false);

			if (roleBtnSe == null) {
				// 小红点 活动
				roleBtnSe = DOTween.Sequence ();
				roleBtnSe.Append (_btnRole.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10, 1));
				roleBtnSe.AppendInterval (0.6F);
				roleBtnSe.SetLoops (-1);
			} else {
				roleBtnSe.Restart();
			}
			return;
		}

		upgradeRoleTipTxt.transform.parent.gameObject.SetActive (false);
		newRoleTipTxt.transform.parent.gameObject.SetActive (false);
		if (roleBtnSe != null) {
			// Killed without completing, so the scale may be left mid-punch; it is reset by hand
			// below.
			roleBtnSe.Kill (false);
			roleBtnSe = null;
			_btnRole.transform.localScale = Vector3.one;
		}
	}

	private void UpdateTaskTips(string tipCount, object cusObj){
		// tipCount is the reward-task count as a string, as dispatched from InitUI.
		if (int.Parse(tipCount) > 0) {
			taskTipTxt.transform.parent.gameObject.SetActive (true);
			taskTipTxt.text = tipCount;

			if (taskBtnSe == null) {
				// 小红点 活动
				taskBtnSe = DOTween.Sequence ();
				taskBtnSe.Append (_btnTask.transform.DOPunchScale (Vector3.one * 0.1f, 0.2f, 10, 1));
				taskBtnSe.AppendInterval (0.6F);
				taskBtnSe.SetLoops (-1);
			} else {
				taskBtnSe.Restart ();
			}
		} else {
			taskTipTxt.transform.parent.gameObject.SetActive (false);
			if (taskBtnSe != null) {
				taskBtnSe.Kill (false);
				taskBtnSe = null;
				_btnTask.transform.localScale = Vector3.one;
			}
		}
	}

    private void UpdateServerReward(string str,object cusObj)
    {
        Debug.Log("UpdateServerReward");
        // Replaces any pending reward; a payload that is not a ServerReward makes it null.
        serverReward = cusObj as ServerReward;
    }

    private void AddServerReward(string str, object cusObj)
    {
		Debug.Log ("AddServerReward");
		// A pending reward already in place is kept and the new one is ignored; effects then play
		// at once and clear it.
		ServerReward sr = cusObj as ServerReward;
		if (serverReward == null) {
			serverReward = sr;
		}
        ShowServerRewardEffect();
    }


	/// <summary>
	/// The first time the cups reach the threshold, it saves the flag and plays the unlock; later
	/// calls only hide the cloud. With a threshold of 100: 100 cups and flag 0 → flag 1 and the
	/// animation plays, and the next call hides the cloud.
	/// </summary>
	private void removeCloud(float honor){
		if (honor >= ConfigManager.DianJuNeedCup) {
			if (!ValmeVia.Framework.RecordDatas.S.HasRemoveCloud (GameMode.DianJu)) {
				ValmeVia.Framework.RecordDatas.S.SetRemoveCloud (GameMode.DianJu, 1);
				PlayCloudAnim ();
			} else {
				cloudAnim.gameObject.SetActive (false);
			}
		}
	}

	private void PlayCloudAnim(){
		cloudAnim.gameObject.SetActive (true);
		cloudAnim.Play ("jiesuoguanqia_001");
		cloudParticle.Play (true);
		hasPlayCloudAnim = true;
	}

	/// <summary>
	/// Always shows the cloud. If the clip ran earlier, it samples frame 0 and then disables the
	/// state, so the cloud holds its starting pose instead of the unlocked end.
	/// </summary>
	private void StopCloudAnim(){
		string clip = "jiesuoguanqia_001";
		cloudAnim.gameObject.SetActive (true);
		if (hasPlayCloudAnim) {
			cloudAnim.Play (clip);
			cloudAnim[clip].time = 0.0f;
			cloudAnim[clip].enabled = true;
			cloudAnim.Sample ();
			cloudAnim[clip].enabled = false;
			hasPlayCloudAnim = false;
		}
	}


	private void ClickDeleteOutNetData(GameObject btn){
	}

    private void ClickSet(GameObject btn)
    {
        AudioManager.S.PlayAudio("audio_UI_click");
    }

    private void ClickAds(GameObject btn)
    {
        AudioManager.S.PlayAudio("audio_UI_click");
		NoAdsManager.Instance.BuyNonConsumable ();
    }

    private void ClickTask(GameObject btn)
    {
        AudioManager.S.PlayAudio("audio_UI_click");
		UIManager.S.PushPanel (UIPanelType.TotalTaskPanel);
    }


    private void ClickRole(GameObject btn)
    {
        AudioManager.S.PlayAudio("audio_UI_click");
		UIManager.S.PushPanel (UIPanelType.UpgradeRolePanel);
	}

	private void ClickPvp(GameObject btn)
	{
		if (!canClickButton) {
			return;
		}
        AudioManager.S.PlayAudio("audio_UI_click");

		// 直接进入
		if (ValmeVia.Framework.RecordDatas.S.GetValueByKey (KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM) {
			MessageBox mb = new MessageBox ();
			mb.CreateTwoButtonBox (1005, 300, () => {
				GoToPvp();
			});
		} else {
			GoToPvp ();
		}
	}

	private void ClickTrain(GameObject btn)
	{
		// Uses the same cup threshold that removes the cloud, so the button does nothing while the
		// cloud is shown.
		if (ValmeVia.Framework.RecordDatas.S.GetCupNum() < ConfigManager.DianJuNeedCup) {
			return;
		}
		if (!canClickButton) {
			return;
		}

        AudioManager.S.PlayAudio("audio_UI_click");



		// 点剧模式, 提前获取特殊礼物
		if (ValmeVia.Framework.RecordDatas.S.GetSawGift () == null) {
			// The special-mode gift list is fetched once with request 2 and cached; the panel
			// opens only after the reply has been stored.
			ProtoManager.Instance.Send3022 (2, (SCGetSpecailModeGift_0x3022 sc) => {
				Debuger._i ("SawGiftCount: " + sc.gifts.Count);

				ValmeVia.Framework.RecordDatas.S.SetSawGift (sc);

				UIManager.S.PushPanel (UIPanelType.SawPanel);
			});
		} else {
			UIManager.S.PushPanel (UIPanelType.SawPanel);	
		}
	}

	private void GoToPvp()
	{
		// The mode is set before SelectRolePanel is pushed, so the panel opens with PVP already
		// selected.
		GameManager.S.gamemode = GameMode.PVP;
		UIManager.S.PushPanel (UIPanelType.SelectRolePanel, false, false);

		// ga
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, "ga_progression_start_3v3");

		PPManager.SendGA ("ga_click_3v3");
	}

	private void OnBeginDrag(PointerEventData pd)
	{
		canClickButton = false;
		scrollRect.OnBeginDrag (pd);
	}

	private void OnDrag(PointerEventData pd)
	{
		canClickButton = false;
		scrollRect.OnDrag (pd);
	}

	private void OnEndDrag(PointerEventData pd)
	{
		// Clicks are allowed again only at drag end, so a click raised within that drag can still
		// be ignored.
		canClickButton = true;
		scrollRect.OnEndDrag (pd);
	}

	// 击杀任务相关
	private void ShowKillTaskItem(){
		int state = ValmeVia.Framework.RecordDatas.S.GetValueByKey (KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_STATE);
		if (state == 0
			|| state == 1
			|| state == 2
			|| state == 3) {

            int killGoal = state == 0 ? 3 : state == 1 ? 6 : state == 2 ? 12 : 18;
			if (ValmeVia.Framework.RecordDatas.S.GetValueByKey (KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_NUM) >= killGoal) {
				killTaskItem.SetRewardState (ValmeVia.Framework.RecordDatas.S.GetBoxIdByKillState (state), OnClickKillTaskRewardBox);
			} else {
				killTaskItem.SetTaskDoingState (ValmeVia.Framework.RecordDatas.S.GetBoxIdByKillState (state), ValmeVia.Framework.RecordDatas.S.GetValueByKey (KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_NUM), killGoal);
			}
		} else {
			killTaskItem.SetFinishState ((uint)ValmeVia.Framework.RecordDatas.S.GetValueByKey (KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_STATE));
		}
	}

	// 领奖, 获取对应box
	private void OnClickKillTaskRewardBox(int boxId){
        // 没有广告
        if (!GameManager.S.needShowAds)
        {
            RequireGetReward(boxId);
        }
        else {
            // 直接进入
            if (ValmeVia.Framework.RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM) {
                MessageBox mb = new MessageBox();
                mb.CreateTwoButtonBox(1005, 300, () =>
           {
                RequireGetReward(boxId);
           });
            }
            else {
                GoogleAdsManager.Instance.ShowInterstitial(() =>
                {
                    FinishAds();
                    RequireGetReward(boxId);
                });
            }
        }

        // Read right after the request is started, while any network reward reply is still
        // pending; the event suffix is 3*(state+1), e.g. state 1 → "..._6".
        int state = ValmeVia.Framework.RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_STATE);
		PPManager.SendGA ("ga_getreward_task_head_" + (3 * (state + 1)));

	}

	private void FinishAds(){
		// The local ad-view count feeds the MAXADSNUM checks in ClickPvp and
		// OnClickKillTaskRewardBox.
		ValmeVia.Framework.RecordDatas.S.SetKeyValue (KnifeKeyProto.Key.KEY_SEE_ADVER_NUM, ValmeVia.Framework.RecordDatas.S.GetValueByKey (KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) + 1);
		ProtoManager.Instance.Send3016 (1); // add but don't get 
	}

	private void SkipAds(){
		FinishAds ();
	}

	private void FailAds(){
	}

	// 领取对应id(即boxid)的奖励
	private void RequireGetReward(int boxId){
		if (!ProtoManager.Instance.IsSingleGame()) {
			if (ProtoManager.Instance.IsConnected ()) {
				ProtoManager.Instance.Send3021 ((SCGetKillPlayerTaskReward_0x3021 sc) => {
					OnGetRewardSuccess (sc, boxId);
				});
			} else {
				ProtoManager.Instance.Reconnect ((SCLoginTown_0x3000 sc) => {
					ValmeVia.Framework.RecordDatas.S.OnLoginSuccess (sc);
					RequireGetReward (boxId);
				});
			}
		}
	}

	/// <summary>
	/// Opens BoxPanel with a ServerBox whose callback opens RewardPanel; that reward's own callback
	/// pops both panels and stores sr as the pending reward for the next ShowServerRewardEffect.
	/// </summary>
	private void OnGetRewardSuccess(SCGetKillPlayerTaskReward_0x3021 sc, int boxId){
		Debuger._i ("OnGetRewardSuccess3021");
		ServerBox box = new ServerBox (boxId, () => {

			UIManager.S.PushPanel (UIPanelType.RewardPanel);
			EventManager.S.dispatchEvent ("reward", "reward",
				new ServerReward (ValmeVia.Framework.EnumSet.RewardState.KILLTASK, boxId, sc.roles, sc.items, -1, -1, -1, (ServerReward sr) => {
					UIManager.S.PopPanel();// RewardBoxCtrl
					UIManager.S.PopPanel();// BoxTiggerCtrl // 这样可以避免进入战斗
					serverReward = sr;
				}));
		});

		UIManager.S.PushPanel (UIPanelType.BoxPanel);
		EventManager.S.dispatchEvent ("box", "box", box);
	}

	/// <summary>
	/// Refreshes the kill task item for each entry that carries the kill-state key, so duplicate
	/// entries refresh it more than once.
	/// </summary>
	private void OnResult3007(SCNotifyKeyValues_0x3007 sc){
		for (int i = 0; i < sc.keyValues.Count; i++) {
			if (sc.keyValues [i].id == (uint)KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_STATE) {
				ShowKillTaskItem ();
			}
		}
	}

	void Update(){
	}

	void BuyNoAds(string str, object cusObj)
	{
		// Slides the ads button 200 units left over 1 s instead of deactivating it.
		_btnAds.transform.DOLocalMoveX (-200, 1);
	}

	private void HideSelf(string str, object cusObj){
		// Deactivating the object makes Unity call OnDisable, which removes the listeners and the
		// banner.
		gameObject.SetActive (false);
	}
}
