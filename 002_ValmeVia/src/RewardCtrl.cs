/*
 * Shows a reward screen when the reward event arrives. Each role, and each known item of type item
 * or fragment, gets a hidden display object; these pop in one at a time, and then the ad and Next
 * buttons rise. A finished or skipped ad requests the gift with boxCoff, while a failed ad or Next
 * requests it with 1. Gift requests use a locally built reply in single-player mode, a server
 * message chosen by rewardState when connected, or a reconnect and retry otherwise. A multiplied
 * reply runs onRewardDouble, which scales the stored item counts and scrolls each display's
 * number; when every scroll ends, only Next is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;
using UnityEngine.UI;
using KnifeCommonProto;
using LitJson;
using KnifeClientProto;
using DG.Tweening;

public class RewardCtrl : MonoBehaviour {

	[SerializeField]
	private RectTransform playAdsBtnTrans;

	[SerializeField]
	private RectTransform nextBtnTrans;

	[SerializeField]
	private GameObject rolePrefab;

	[SerializeField]
	private GameObject fragmentPrefab;

	[SerializeField]
	private GameObject coinPrefab;

	[SerializeField]
	private Vector3[] showPos = new Vector3[0];

	[SerializeField]
	private Text coffTxt;

	/// <summary>
	/// Rebuilt on each reward event in display order; OnDisable destroys the objects it holds.
	/// </summary>
	private List<Transform> rewardTransList;

	[SerializeField]
	private Transform _itemRoot;

	// Use this for initialization;
	void Awake () 
	{
		EventTriggerListener.Get(this.playAdsBtnTrans.gameObject) .onClick = PlayAds;
		EventTriggerListener.Get(this.nextBtnTrans.gameObject) .onClick = Next;
		EventManager.S.addEventListener(EventListenType.reward.ToString(), UpdateReward);
	}

	/// <summary>
	/// Set once a multiplied gift arrives; after that, Next goes straight to onBack instead of
	/// claiming the single gift.
	/// </summary>
	private bool hasGetDoubleGift;
	/// <summary>
	/// Multicast delegate. OnEnable adds the item-count scaling first, and each Create method then
	/// adds its display's scroll. OnDisable clears it.
	/// </summary>
	private System.Action onRewardDouble;
	private int rewardDoubleFinishCount;
	private ServerReward serverReward;
	private int boxCoff;

	void OnEnable()
	{
		// Both buttons are parked below the screen at y -500 until ShowButtons raises them.
		playAdsBtnTrans.anchoredPosition3D = new Vector3(-178f,-500f,0f);
		nextBtnTrans.anchoredPosition3D = new Vector3(217f,-500f,0f);

		rewardDoubleFinishCount = 0;
		// Multiplies the stored item counts by boxCoff when a multiplied gift arrives; for
		// example, 100 coins with boxCoff 2 become 200. Role entries are not scaled here.
		onRewardDouble += () =>{
			for(int i = 0;i < serverReward.items.Count;i++)
			{
				serverReward.items[i].count *= (uint)boxCoff;
			}
		};
	} 

	void UpdateReward(string str,object obj){
		
		// Events that arrive while this object itself is inactive are ignored.
		if(!this.gameObject.activeSelf)return;

		rewardTransList = new List<Transform>();

		ServerReward _serverReward = obj as ServerReward;
		this.serverReward = _serverReward;;

		// A boxCoff of 1 means there is no multiplier, so ShowRewardsAnimation leaves the ad
		// button hidden.
		boxCoff = RecordDatas.S.GetBoxCoff(serverReward);
		coffTxt.text = string.Format("total X{0}",boxCoff);

		if (_serverReward.roles != null)
		{
			for (int i = 0; i < _serverReward.roles.Count; i++)
			{
				rewardTransList.Add(CreateRole((int)_serverReward.roles[i].roleID,1));
			}
		}
		
		if (_serverReward.items != null)
		{
			for (int i = 0; i < _serverReward.items.Count; i++)
			{
				Debugger.Debuger._i("itemId " + _serverReward.items[i].itemID);
				ItemProperty item = null;
				// Items missing from the property table, or of any other type, get no display, so
				// rewardTransList can hold fewer entries than the reply has items.
				DataManager._itemPropertyList.TryGetValue((int)_serverReward.items[i].itemID, out item);
				if (item != null)
				{
					if (item.type == (int)ItemType.item)
					{
						rewardTransList.Add(CreateCoin((int)_serverReward.items[i].count));
					}
					else if (item.type == (int)ItemType.fragment)
					{
						rewardTransList.Add(CreateFragment((int)_serverReward.items[i].itemID,(int)_serverReward.items[i].count));
					}
				}
			}
		}

		ShowRewardsAnimation();
	}

	void ShowRewardsAnimation()
	{
		// With nothing to show, only Next is raised.
		if (rewardTransList.Count == 0)
		{
			ShowButtons(false);
			return;
		}

		ShowReward(0,()=>{
			ShowButtons(rewardTransList.Count > 0 && boxCoff != 1);
		});
	}

	/// <summary>
	/// Animates the reward at index, then moves it aside and recurses to the next one. onFinish
	/// runs only after the last reward.
	/// </summary>
	void ShowReward(int index,System.Action onFinish)
	{
		AudioManager.S.PlayAudio("audio_UI_fightAfterAccount", 0);
		Transform showTrans = rewardTransList[index];
		Vector3 showScale = Vector3.one;

		// Scale runs from 0 up to 1.5, 1.65 and 1.7, then settles at 0.9 and finally 1.
		showTrans.localScale = Vector3.zero;
		showTrans.gameObject.SetActive(true);

		Sequence sequence = DOTween.Sequence();

		sequence.AppendInterval(0.2f);
		sequence.Append(showTrans.DOScale(showScale * 1.5f,0.25f).SetEase(Ease.InCubic));
		sequence.Append(showTrans.DOScale(showScale * 1.65f,0.2f).OnComplete(()=>{
			// At 1.65 the display is sent "AddProgress"; DontRequireReceiver means displays
			// without that method raise no error.
			showTrans.gameObject.SendMessage("AddProgress", SendMessageOptions.DontRequireReceiver);

		}));
		sequence.Append(showTrans.DOScale(showScale * 1.7f, 0.3f));
		sequence.Append(showTrans.DOScale(showScale *0.9f, 0.2f));
		sequence.Append(showTrans.DOScale(showScale, 0.1f));
		sequence.AppendCallback(()=>{
			// The last reward stays in place and calls onFinish. Every other reward moves aside,
			// shrinks to 0.7 and then starts the next index.
			if (index == rewardTransList.Count - 1)
			{
				onFinish();
			}
			else
			{
				Sequence moveSeq = DOTween.Sequence();
				// The first reward goes to showPos[1]; every later reward that is not last goes to
				// showPos[2].
				moveSeq.Append(showTrans.DOLocalMove(showPos[index == 0 ? 1 : 2], 0.3f).SetEase(Ease.InOutCirc));
				moveSeq.Join(showTrans.DOScale(showScale * 0.7f, 0.3f));
				moveSeq.AppendCallback(()=>{
					ShowReward(index + 1,onFinish);
				});
			}
		});
		// Doubles the speed of the pop sequence only: its 1.25s of tweens play in 0.625s, while
		// the move-aside tween keeps its 0.3s.
		sequence.timeScale = 2.0f;
	}

	void ShowButtons(bool canPlayAds)
	{
		if (!canPlayAds)
		{
			this.playAdsBtnTrans.gameObject.SetActive(false);
			this.nextBtnTrans.gameObject.SetActive(true);

			// Resetting y to -500 before tweening to -240 replays the rise from below on every
			// call. Next alone is centred at x 0.
			this.nextBtnTrans.anchoredPosition3D = new Vector3(0f,-500f,this.nextBtnTrans.anchoredPosition3D.z);

			this.nextBtnTrans.DOAnchorPosY(-240f,0.5f).SetEase(Ease.OutBack);
		}
		else
		{
			this.playAdsBtnTrans.gameObject.SetActive(true);
			this.nextBtnTrans.gameObject.SetActive(true);

			// With both buttons shown, they sit side by side at x -178 and x 217.
			this.playAdsBtnTrans.anchoredPosition3D = new Vector3(-178f,-500f,this.playAdsBtnTrans.anchoredPosition3D.z);
			this.nextBtnTrans.anchoredPosition3D = new Vector3(217f,-500f,this.nextBtnTrans.anchoredPosition3D.z);

			this.playAdsBtnTrans.DOAnchorPosY(-240f,0.5f).SetEase(Ease.OutBack);
			this.nextBtnTrans.DOAnchorPosY(-240f,0.5f).SetEase(Ease.OutBack);
		}
	}

	void PlayAds(GameObject btn)
	{
		AudioManager.S.PlayAudio("audio_UI_click", 0);

		// The ad type and analytics event depend on rewardState. TOTALTASK sends an event only for
		// boxId 101, 102 or 103. KILLTASK appends three times the kill state, so state 2 gives
		// "ga_double_ad_task_head_6".
		ADType adType = ADType.jiesuanshuangbei;
		switch (serverReward.rewardState)
		{
			case RewardState.GAMEOVER:
				adType = ADType.jiesuanshuangbei;
				PPManager.SendGA("ga_click_double_ad_3v3_" + adType);
				break;
			case RewardState.SPECIALMODE:
				adType = ADType.jiesuanshuangbei;
				PPManager.SendGA("ga_click_double_ad_dianju_" + adType);
				break;
			case RewardState.TOTALTASK:
				adType = ADType.renwushuangbei;
				switch (serverReward.boxId)
				{
					case 101:
						PPManager.SendGA("ga_double_ad_task_simple");
						break;
					case 102:
						PPManager.SendGA("ga_double_ad_task_normal");
						break;
					case 103:
						PPManager.SendGA("ga_double_ad_task_hard");
						break;
				}
				break;
			case RewardState.KILLTASK:
				adType = ADType.renwushuangbei;
				int killState = RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_STATE);
				PPManager.SendGA("ga_double_ad_task_head_" + 3 * killState);
				break;
			default:
				adType = ADType.jiesuan;
				break;
		}

		// The ad outcome picks the multiplier: FinishAds and SkipAds request boxCoff, and FailAds
		// requests 1.
		UnityAdsManager.Instance.ShowRewardedAd(adType,FinishAds,SkipAds,FailAds);
	}

	void Next(GameObject btn)
	{
		AudioManager.S.PlayAudio("audio_UI_click", 0);

		Debugger.Debuger._i("Next " + hasGetDoubleGift);
		// Before a multiplied gift, Next claims the single gift, and the gift handler then calls
		// onBack. SIGNIN rewards, and rewards already multiplied, call onBack directly.
		if (!hasGetDoubleGift && serverReward.rewardState != RewardState.SIGNIN)
		{
			RequireGift(1);
		}
		else
		{
			if (serverReward.onBack != null)
			{
				serverReward.onBack(serverReward);
			}
		}
	}

	void FinishAds()
	{
		// Adds one to the stored ad-watch count before the multiplied gift is requested.
		RecordDatas.S.SetKeyValue(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM, RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) + 1);
		ProtoManager.Instance.Send3016(1);
		
		RequireGift(boxCoff);
	}

	void SkipAds()
	{
		// A skipped ad counts as finished, so it still earns the multiplied gift.
		FinishAds();
	}

	void FailAds()
	{
		RequireGift(1);
	}

	void RequireGift(int adNum)
	{
		// Single-player mode builds a fixed reply: 100 coins plus 2 each of items 1002 and 1004
		// for adNum 1, or 200 coins and 4 of each for any other adNum, whatever boxCoff is.
		if (ProtoManager.Instance.IsSingleGame())
		{
			SCGetBattleGift_0x3005 sc = new SCGetBattleGift_0x3005();
			Item coinItem = new Item()
			{
				itemID = (uint)ItemID.Coin,
				count = (uint)(adNum == 1 ? 100 : 200),
			};
			Item firstItem = new Item()
			{
				itemID = 1002,
				count = (uint)(adNum == 1 ? 2 : 4),
			};
			Item secondItem = new Item()
			{
				itemID = 1004,
				count = (uint)(adNum == 1 ? 2 : 4),
			};
			sc.items.Add(coinItem);
			sc.items.Add(firstItem);
			sc.items.Add(secondItem);
			OnGetGift3005(sc, adNum);
			return;
		}

		if (ProtoManager.Instance.IsConnected())
		{
			// NEWBIEGUIDE goes straight to onBack without a request; any state not listed here
			// throws ArgumentOutOfRangeException.
			switch (serverReward.rewardState)
			{
				case RewardState.NEWBIEGUIDE:
					if (serverReward.onBack != null)
					{
						serverReward.onBack(serverReward);
					}
					break;
				case RewardState.GAMEOVER:
					ProtoManager.Instance.Send3005(adNum, sc =>
					{
						OnGetGift3005(sc,adNum);
					});
					break;
				case RewardState.TOTALTASK:
					ProtoManager.Instance.Send3014(adNum, sc =>
					{
						OnGetGift3014(sc,adNum);
					});
					break;
				case RewardState.KILLTASK:
					ProtoManager.Instance.Send3013(adNum, sc =>
					{
						OnGetGift3013(sc,adNum);
					});
					break;
				case RewardState.SPECIALMODE:
					ProtoManager.Instance.Send3024(adNum, sc =>
					{
						OnGetGift3024(sc, adNum);
					});
					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}
		else
		{
			// After reconnecting, the login result is applied and the same request is retried with
			// the same adNum.
			ProtoManager.Instance.Reconnect(sc =>
			{
				RecordDatas.S.OnLoginSuccess(sc);
				RequireGift(adNum);
			});
		}
	}

	/// <summary>
	/// All four gift handlers share one pattern. They add the reply's items and roles to the
	/// records. An adNum of 1 closes through onBack; any other adNum hides both buttons, marks the
	/// gift as multiplied and runs onRewardDouble.
	/// </summary>
	void OnGetGift3005(SCGetBattleGift_0x3005 sc,int adNum)
	{
		Debugger.Debuger._i("OnGetGift3005");
		RecordDatas.S.AddItemAndRoles(sc.items, sc.roles);

		if (adNum != 1)
		{
			this.playAdsBtnTrans.gameObject.SetActive(false);
			this.nextBtnTrans.gameObject.SetActive(false);
			this.hasGetDoubleGift = true;

			if (onRewardDouble != null)
			{
				onRewardDouble();
			}
		}
		else
		{
			if (serverReward.onBack != null)
			{
				serverReward.onBack(serverReward);
			}
		}
	}

	void OnGetGift3014(SCAddActivityReward_0x3014 sc,int adNum)
	{
		Debugger.Debuger._i("OnGetGift3014");
		RecordDatas.S.AddItemAndRoles(sc.items, sc.roles);
		
		if (adNum != 1)
		{
			this.playAdsBtnTrans.gameObject.SetActive(false);
			this.nextBtnTrans.gameObject.SetActive(false);
			this.hasGetDoubleGift = true;
			
			if (onRewardDouble != null)
			{
				onRewardDouble();
			}
		}
		else
		{
			if (serverReward.onBack != null)
			{
				serverReward.onBack(serverReward);
			}
		}
	}

	void OnGetGift3013(SCAddCountDownTaskRandReward_0x3013 sc,int adNum)
	{
		Debugger.Debuger._i("OnGetGift3013");
		RecordDatas.S.AddItemAndRoles(sc.items, sc.roles);
		
		if (adNum != 1)
		{
			this.playAdsBtnTrans.gameObject.SetActive(false);
			this.nextBtnTrans.gameObject.SetActive(false);
			this.hasGetDoubleGift = true;
			
			if (onRewardDouble != null)
			{
				onRewardDouble();
			}
		}
		else
		{
			if (serverReward.onBack != null)
			{
				serverReward.onBack(serverReward);
			}
		}
	}

	void OnGetGift3024(SCGetSpecailModeDoubleReward_0x3024 sc,int adNum)
	{
		Debugger.Debuger._i("OnGetGift3024");
		RecordDatas.S.AddItemAndRoles(sc.items, sc.roles);
		
		if (adNum != 1)
		{
			this.playAdsBtnTrans.gameObject.SetActive(false);
			this.nextBtnTrans.gameObject.SetActive(false);
			this.hasGetDoubleGift = true;
			
			if (onRewardDouble != null)
			{
				onRewardDouble();
			}
		}
		else
		{
			if (serverReward.onBack != null)
			{
				serverReward.onBack(serverReward);
			}
		}
	}

	void OnRewardDoubleFinish(float value)
	{
		rewardDoubleFinishCount++;
		// Each display reports once when its scroll ends. With three displays, the third report
		// raises Next alone.
		if (rewardDoubleFinishCount == rewardTransList.Count)
		{
			ShowButtons(false);
		}
	}

	private Transform CreateRole(int roleId,int count)
	{
		// Spawned at showPos[0] in this object's space; by default SetParent keeps the world
		// position when the object moves under _itemRoot.
		GameObject role = GameObject.Instantiate(rolePrefab, this.transform);
		role.transform.localPosition = showPos[0];
		role.transform.SetParent(_itemRoot);
		RewardRole rewardRole = role.GetComponent<RewardRole>();
		rewardRole.SetRole(roleId, count);
		
		// Adds this display's count scroll to the doubling delegate; a role with count 1 scrolls
		// up to boxCoff.
		onRewardDouble += () =>{
			rewardRole.SetCoffCount(boxCoff,OnRewardDoubleFinish);
		};
		
		// Kept hidden until ShowReward reaches its index.
		role.SetActive(false);

		return role.transform;
	}

	private Transform CreateFragment(int fragmentId,int count)
	{
		GameObject fragment = GameObject.Instantiate(fragmentPrefab, this.transform);
		fragment.transform.localPosition = showPos[0];
		fragment.transform.SetParent(_itemRoot);
		RewardFragment rewardFragment = fragment.GetComponent<RewardFragment>();
		rewardFragment.SetFragment( fragmentId, count);
		
		onRewardDouble += () =>{
			rewardFragment.SetCoffCount(boxCoff,OnRewardDoubleFinish);
		};
		
		fragment.SetActive(false);

		return fragment.transform;
	}

	private Transform CreateCoin(int count)
	{
		GameObject coin = GameObject.Instantiate(coinPrefab, this.transform);
		coin.transform.localPosition = showPos[0];
		coin.transform.SetParent(_itemRoot);
		RewardCoin rewardCoin = coin.GetComponent<RewardCoin>();
		rewardCoin.SetCoin(count);
		
		onRewardDouble += () =>{
			rewardCoin.SetCoffCount(boxCoff,OnRewardDoubleFinish);
		};
		
		coin.SetActive(false);

		return coin.transform;
	}

	void OnDisable()
	{
		// Destroys the displays and resets the doubling state, so the next showing starts fresh;
		// OnEnable adds the count scaling again.
		for (int i = 0; i < rewardTransList.Count; i++)
		{
			GameObject.Destroy(rewardTransList[i].gameObject);
		}
		
		rewardTransList.Clear();
		hasGetDoubleGift = false;
		onRewardDouble = null;
	}

	void OnDestroy()
	{
		EventManager.S.removeEventListener(EventListenType.reward.ToString(), UpdateReward);
	}
}
