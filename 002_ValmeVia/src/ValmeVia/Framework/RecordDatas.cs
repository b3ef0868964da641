/*
 * Keeps the client-side copy of the logged-in player's server record and answers game queries from
 * it: currency, cups, streaks, owned roles and their team slots, key-value flags, rotating tasks,
 * sign-in and special-mode gift progress. A lazily created singleton holds the login reply; after
 * Init subscribes to server pushes, handlers merge added items and roles, key values, task resets
 * and heartbeat time into that same object. Most readers build placeholder player data when no
 * login has arrived yet, so queries still return values. Some values are mirrored locally through
 * PlayerPrefs or ES2 files, and PlayerPrefs flags are wiped when a different nickname logs in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;

namespace ValmeVia.Framework
{
	/// <summary>
	/// Reads and writes go through the shared instance S; the login reply object is edited in
	/// place, so the handlers and queries all see one state.
	/// </summary>
	public class RecordDatas
	{
		private static RecordDatas instance;
		
		/// <summary>
		/// Evaluated when the instance is built; every ES2 save and load below uses this single
		/// file and tells values apart by tag.
		/// </summary>
		private string _path = Application.persistentDataPath + "/game.text";
		
		// player
		private KnifeClientProto.SCLoginTown_0x3000 playerData;
		/// <summary>
		/// DateTime.MinValue marks "no server time yet", which GetCurrentTime checks to fall back
		/// to local time.
		/// </summary>
		private DateTime currentServerTime = DateTime.MinValue;
		/// <summary>
		/// Unity realtime at the last server sync; GetCurrentTime adds the seconds elapsed since
		/// then to the server time.
		/// </summary>
		private float startGetServerTime;
		
		// reward
		private KnifeClientProto.SCGetSpecailModeGift_0x3022 sawModeGift;
		
		/// <summary>
		/// Created on first access and reused after that.
		/// </summary>
		public static RecordDatas S
		{
			get
			{
				if (RecordDatas.instance == null)
					RecordDatas.instance = new RecordDatas();
				return RecordDatas.instance;
			}
		}

		/// <summary>
		/// Each call adds the handlers again. They keep playerData current as the server pushes
		/// item/role grants (0x3004 and 0x3011), key values, task resets and heartbeat times.
		/// </summary>
		public void Init()
		{
			ProtoManager.Instance.onResult3004 += OnAddItemAndRoleSuccess3004;
			ProtoManager.Instance.onResult3007 += OnSetKeyValuesSuccess;
			ProtoManager.Instance.onResult3009 += OnUpdateTaskSuccess;
			ProtoManager.Instance.onResult3011 += OnAddItemAndRoleSuccess3011;
			ProtoManager.Instance.onResult3015 += OnGetHeartBeatSuccess;

		}

		// ----------------------------------------- Login Callback
		public void OnLoginSuccess(KnifeClientProto.SCLoginTown_0x3000 _playerData)
		{
			// Stored before anything else because the nick lookup, the guide flags and every later
			// query read this object.
			playerData = _playerData;
			
			string playerNick = GetPlayerNick();
			
			// An empty stored nick means this device has no local record yet, so the nick is only
			// saved.
			if(string.IsNullOrEmpty(playerNick)) // First time
			{
				SetPlayerNick(playerData.nick);
			}
			else
			{
				// A different nick means another account on this device; the new-role labels and
				// the cloud flag belong to the old account and are deleted before the new nick is
				// saved.
				if(playerNick != playerData.nick) // Change Person!!!
				{
					Debugger.Debuger._i("Change People!!!");
					
					// clear local record
					ClearNewRoles();
					ClearRemoveCloud();
					
					// set new record 
					SetPlayerNick(playerData.nick);
				}				
			}
			
			// Missing keys read as 0, so a player without the "done" key gets the guide.
			GameManager.S.needGuide = S.GetValueByKey(KnifeKeyProto.Key.KEY_NEW_PLAYER_TASK_DONE) == 0;

			// The second guide is shown only after the first is finished and step 2 is still 0.
			GameManager.S.needSecondGuide = S.GetValueByKey(KnifeKeyProto.Key.KEY_NEW_PLAYER_TASK_DONE_STEP_2) == 0 && !GameManager.S.needGuide;

			// Ads stay on unless the no-ads key is exactly 1.
			GameManager.S.needShowAds = S.GetValueByKey(KnifeKeyProto.Key.KEY_PLAYER_NO_ADS) != 1;
			
			EventManager.S.dispatchEvent(ConstantSet.KEY_LOGIN_SUCC, playerData.nick, null);
		
			Debugger.Debuger._i("OnLoginSuccess " + _playerData.nick);
		}

		// ----------------------------------------- Virtual Record
		
		private void SetVirtualPlayerData()
		{
			// Placeholder record used when a reader runs before login: nick "cat", 10 cups, 100000
			// coins, one stack of item 1001 and five level-1 roles.
			playerData = new KnifeClientProto.SCLoginTown_0x3000();
			
			playerData.nick = "cat";
			playerData.capNum = 10;
			// 金币
			KnifeCommonProto.Item coin = new KnifeCommonProto.Item();
			coin.itemID = (uint)ItemID.Coin;
			coin.count = 100000;
			playerData.items.Add(coin);
			// 角色
			List<int> roleIds = new List<int>(new int[] { 1001, 1002, 1004, 1005, 1006 });
			for (int i = 0; i < roleIds.Count; i++)
			{
				KnifeCommonProto.Role r = new KnifeCommonProto.Role();
				r.roleID = (uint)roleIds[i];
				// Roles 1001, 1002 and 1004 fill group 1 slots 1 to 3; the other two stay
				// unassigned (group 0, slot 0), as GetUnBattledRoles expects.
				if (i < 3)
				{
					r.roleGroup = 1;
					r.groupIndex = (uint)i + 1;
				}
				else
				{
					r.roleGroup = 0;
					r.groupIndex = 0;
				}
				r.level = 1;
				playerData.roles.Add(r);
			}
			// 碎片
			KnifeCommonProto.Item fragment = new KnifeCommonProto.Item();
			fragment.itemID = 1001;
			fragment.count = 10000;
			playerData.items.Add(fragment);
		}
		
		/// <summary>
		/// Cups are added to the stored total, while the win and loss streaks are replaced with the
		/// server's values.
		/// </summary>
		public void UpdatePlayerData(PropertySet.ServerReward sc)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			playerData.capNum += (uint)sc.cupNum;
			playerData.conWins = (uint)sc.conWins;
			playerData.conFails = (uint)sc.conFails;
			
			Debugger.Debuger._i(string.Format("capNum:{0},conWins:{1},conFails:{2}",playerData.capNum,playerData.conWins,playerData.conFails));
		}

		// ----------------------------------------- Player Information
		
		public string GetNickname()
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			return playerData.nick;
		}
		
		public int GetCupNum()
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			return (int)playerData.capNum;
		}

		public int GetGoldNum()
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			// Coins are the item whose id is ItemID.Coin; no such entry reads as 0.
			KnifeCommonProto.Item item = playerData.items.Find((KnifeCommonProto.Item obj) => { return obj.itemID == (uint)ItemID.Coin; });
			
			if (item != null)
				return (int)item.count;
			else
				return 0;
		}

		public int GetConWins()
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			return (int)playerData.conWins;
		}

		public int GetConFails()
		{
			if (playerData == null)
				SetVirtualPlayerData();

			return (int)playerData.conFails;
		}
		
		// ----------------------------------------- Message From Other Place

		private void OnGetHeartBeatSuccess(KnifeClientProto.SCHeartBeat_0x3015 sc)
		{
			SetServerTime(sc.time);
		}

		/// <summary>
		/// timeLong is seconds since ConstantSet.ORIGINTIME; the receipt moment is recorded so the
		/// clock can run forward between heartbeats.
		/// </summary>
		public void SetServerTime(uint timeLong)
		{
			currentServerTime = ConstantSet.ORIGINTIME.AddSeconds((double)timeLong);
			startGetServerTime = Time.realtimeSinceStartup;
			
			Debugger.Debuger._i("timeLong "+ timeLong);
			Debugger.Debuger._i("currentServerTime " + currentServerTime);
		}

		public DateTime GetCurrentTime()
		{
			if (currentServerTime == DateTime.MinValue)
			{
				return DateTime.Now;
			}
			
			// Example: a sync at realtime 100 s followed by a call at 130 s returns the server
			// time plus 30 s.
			return currentServerTime.AddSeconds(Time.realtimeSinceStartup - startGetServerTime);
		}

		public double GetUintTime(DateTime dateTime)
		{
			// Inverse of SetServerTime: seconds from ORIGINTIME to the given time.
			return (dateTime - ConstantSet.ORIGINTIME).TotalSeconds;
		}

		// ----------------------------------------- Operate Player Data

		private void OnAddItemAndRoleSuccess3004(KnifeClientProto.SCAddItemAndRole_0x3004 sc)
		{
			Debugger.Debuger._i("OnAddItemAndRoleSuccess");
			AddItemAndRoles(sc.addItems, sc.addRoles);
		}

		private void OnAddItemAndRoleSuccess3011(KnifeClientProto.SCNotifyAddRole_0x3011 sc)
		{
			Debugger.Debuger._i("OnAddItemAndRoleSuccess");
			AddItemAndRoles(sc.items, sc.roles);
		}

		/// <summary>
		/// Items merge by itemID: an existing stack gains the incoming count, and an unknown id
		/// appends the incoming object. Null lists are skipped. Builds the placeholder record first
		/// when there is no login data.
		/// </summary>
		public void AddItemAndRoles(List<KnifeCommonProto.Item> items, List<KnifeCommonProto.Role> roles)
		{
			if (playerData == null)
				SetVirtualPlayerData();

			// item
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					KnifeCommonProto.Item item = playerData.items.Find((KnifeCommonProto.Item obj) => { return obj.itemID == items[i].itemID; });
					
					if (item != null)
					{
						item.count += items[i].count;
					}
					else
					{
						playerData.items.Add(items[i]);
					}
				}
			}

			if (roles != null)
			{
				for (int i = 0; i < roles.Count; i++)
				{
					// Contains relies on the role type's equality. Each role that is appended also
					// gets a "new" label through PlayerPrefs.
					if (!playerData.roles.Contains(roles[i]))
					{
						playerData.roles.Add(roles[i]);
						AddNewRole((int)roles[i].roleID);//new role label
					}
				}
			}
		}

		/// <summary>
		/// items must not be null. Ids the player lacks are ignored.
		/// </summary>
		public void DeleteItems(List<KnifeCommonProto.Item> items)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			// item
			
			for (int i = 0; i < items.Count; i++)
			{
				KnifeCommonProto.Item item = playerData.items.Find((KnifeCommonProto.Item obj) => { return obj.itemID == items[i].itemID; });
				if (item != null)
				{
					// The subtraction is done in float and clamped at 0, so removing 8 from a
					// stack of 5 leaves 0 instead of wrapping the uint.
					item.count = (uint)Mathf.Clamp((float)item.count - items[i].count, 0, Mathf.Infinity);
				}
			}
		}

		public int GetRoleLevel(int roleId)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleID == roleId; });
			if (role != null)
			{
				return (int)role.level;
			}

			// An unowned role reports level 1.
			return 1;
		}

		public void SetRoleLevel(int roleId, int roleLevel)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleID == roleId; });
			if (role != null)
			{
				role.level = (uint)roleLevel;
			}
		}

		/// <summary>
		/// Unlike most readers this builds no placeholder, so playerData must already be set.
		/// </summary>
		public List<KnifeCommonProto.Role> GetRoles()
		{
			return playerData.roles;
		}

		public bool HasRole(int roleId)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleID == roleId; });
			if (role != null)
			{
				return true;
			}
			
			return false;
		}
		
		public int GetItemCount(int itemId)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			KnifeCommonProto.Item item = playerData.items.Find((KnifeCommonProto.Item obj) => { return obj.itemID == itemId; });
			
			if (item != null)
			{
				return (int)item.count;
			}
			return 0;
		}
		
		/// <summary>
		/// Sends only a request; the local list changes when the 0x3004 reply reaches
		/// OnAddItemAndRoleSuccess3004.
		/// </summary>
		public void RequireAddRole(int roleId)
		{
			if(HasRole(roleId))
				return;
		
			KnifeClientProto.CSAddItemAndRole_0x3004 cs = new KnifeClientProto.CSAddItemAndRole_0x3004();
			KnifeCommonProto.Role r = new KnifeCommonProto.Role();
			r.roleID = (uint)roleId;
			r.roleGroup = 0;
			r.groupIndex = 0;
			r.level = 1;
			cs.addRoles.Add(r);
			ProtoManager.Instance.Send3004(cs);
		}

		public void RequireAddItem(int itemId, int count)
		{
			KnifeClientProto.CSAddItemAndRole_0x3004 cs = new KnifeClientProto.CSAddItemAndRole_0x3004();
			KnifeCommonProto.Item item = new KnifeCommonProto.Item();
			item.itemID = (uint)itemId;
			item.count = (uint)count;
			cs.addItems.Add(item);
			ProtoManager.Instance.Send3004(cs);
		}
		
		/// <summary>
		/// Needs playerData set and at least one role, since the index is drawn from 0 to Count-1.
		/// </summary>
		public uint GetRandomRoleId()
		{
			return playerData.roles[UnityEngine.Random.Range(0, playerData.roles.Count)].roleID;
		}

		/// <summary>
		/// Turns the server's slot list into a three-slot array, using 0 for missing slots, and
		/// applies it locally without sending it back.
		/// </summary>
		public void OnSetBattledRoleSuccess(KnifeClientProto.SCSetRoleGroup_0x3003 roleUp)
		{
			int[] battleRoleIds = new int[3];
			for (int i = 0; i < battleRoleIds.Length; i++)
			{
				KnifeClientProto.RoleGroup roleGroup = roleUp.roleIds.Find((KnifeClientProto.RoleGroup obj) => { return obj.index == i + 1; });
				if (roleGroup != null)
				{
					battleRoleIds[i] = (int)roleGroup.roleID;
				}
				else
				{
					battleRoleIds[i] = 0;
				}
			}
			
			SetBattledRoles((int)roleUp.group, battleRoleIds, false, null);
		}
		
		/// <summary>
		/// Slot i of the result holds the role in this group whose groupIndex is i+1, or 0 when the
		/// slot is empty. Example: group 1 on placeholder data gives {1001, 1002, 1004}.
		/// </summary>
		public int[] GetBattledRoles(int group)//pick card
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			int[] battleRoleIds = new int[3];
			
			for (int i = 0; i < battleRoleIds.Length; i++)
			{
				KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleGroup == group && obj.groupIndex == i + 1; });
				if (role != null)
				{
					battleRoleIds[i] = (int)role.roleID;
				}
				else
				{
					battleRoleIds[i] = 0;
				}
			}

			return battleRoleIds;
		}


		/// <summary>
		/// Works in two passes: it clears whichever roles hold slots 1 to 3 of the group, then
		/// places groupCards[i] in slot i+1. Ids the player does not own, such as 0, leave their
		/// slot empty. The server is told only when sendServer is true, and sc goes to Send3003.
		/// </summary>
		public void SetBattledRoles(int group, int[] groupCards, bool sendServer, Action<KnifeClientProto.SCSetRoleGroup_0x3003> sc)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			// reset all
			for (int i = 0; i < 3; i++)
			{
				KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleGroup == group && obj.groupIndex == i + 1; });
				if (role != null)
				{
					role.roleGroup = 0;
					role.groupIndex = 0;
				}
			}

			// set new one
			for (int i = 0; i < groupCards.Length; i++)
			{
				KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleID == groupCards[i]; });
				if (role != null)
				{
					role.roleGroup = (uint)group;
					// A role already sitting in another group is moved here, because its group and
					// index are overwritten.
					role.groupIndex = (uint)i + 1;
				}
			}
			
			// send to server
			if (sendServer)
			{
				KnifeClientProto.CSSetRoleGroup_0x3003 cs = new KnifeClientProto.CSSetRoleGroup_0x3003();
				cs.group = (uint)group;
				for (int i = 0; i < groupCards.Length; i++)
				{
					KnifeClientProto.RoleGroup roleGroup = new KnifeClientProto.RoleGroup();
					roleGroup.index = (uint)i+1;
					roleGroup.roleID = (uint)groupCards[i];
					cs.roleIds.Add(roleGroup);
				}
				
				ProtoManager.Instance.Send3003(cs,sc);	
			}
		}

		/// <summary>
		/// A role counts as unassigned only when its groupIndex is 0, whatever its group.
		/// </summary>
		public List<int> GetUnBattledRoles()
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			List<int> roleIds = new List<int>();
			
			for (int i = 0; i < playerData.roles.Count; i++)
			{
				if (playerData.roles[i].groupIndex == 0)
				{
					roleIds.Add((int)playerData.roles[i].roleID);
				}
			}
			
			return roleIds;
		}

		/// <summary>
		/// Needs the role to be owned, below level 10, and a requirement table for level+1. A
		/// fragmentCount other than -1 replaces the owned count for every non-coin requirement.
		/// Example: needing 50 coins and 20 fragments with fragmentCount 15 returns false even with
		/// enough coins.
		/// </summary>
		public bool CanUpgradeRole(int roleId, int fragmentCount = -1)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleID == roleId; });
			
			if (role == null) // you don't have this role!!!
				return false;

			if (role.level >= 10) // it can't be upgraded anymore!!!
				return false;
			
			Dictionary<int, int> itemDic = DataManager.S.GetRoleLevelUpItems(roleId, (int)role.level + 1);
			if (itemDic == null)
			{
				// Error
				return false;
			}
			
			foreach (KeyValuePair<int, int> kv in itemDic)
			{
				int count;
				if (fragmentCount != -1 && kv.Key != (int)ItemID.Coin)
					count = fragmentCount; // you have this fragment
				else
					count = GetItemCount(kv.Key);
				
				if (count < kv.Value)
					return false; // can not upgrade
			}
			
			// you are total agree with this level up
			
			return true;
		}

		/// <summary>
		/// Needs playerData set; it runs CanUpgradeRole once per owned role.
		/// </summary>
		public int GetCanUpgradeRoleCount()
		{
			int count = 0;
			for (int i = 0; i < playerData.roles.Count; i++)
			{
				if (CanUpgradeRole((int)playerData.roles[i].roleID))
				{
					count++;
				}
			}

			return count;
		}

		public int[] GetRoleAdNumProgress(int roleId)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			// The indexer requires roleId to be in the property list. Result is {current ad count
			// from the role's ad key, ads needed to unlock}.
			PropertySet.PlayerProperty playerProperty = DataManager._playerPropertyList[roleId];
			
			return new int[]{GetValueByKey(playerProperty.adKey), playerProperty.adUnlockNum};
		}
		
		public int[] GetRoleFragmentNumProgress(int roleId)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			PropertySet.PlayerProperty playerProperty = DataManager._playerPropertyList[roleId];
			
			// The role's fragment count is read as an item with the same id as the role.
			return new int[]{GetItemCount(roleId), playerProperty.fragmentUnlockNum};
		}

		/// <summary>
		/// Returns {owned, needed} for the first fragment-type entry in the table's enumeration
		/// order, or {0, 0} if there is none. An unowned role uses the level-2 table; a role at
		/// level 10 or above uses its current level's table.
		/// </summary>
		public int[] GetRoleLevelUpProgress(int roleId)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			int count = 0;
			int total = 0;
			
			KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleID == roleId; });
			
			if (role == null) // you don't have this role!!!
			{
				count = 0;
				// The table must exist here, because it is enumerated without a null check.
				Dictionary<int, int> itemDic = DataManager.S.GetRoleLevelUpItems(roleId, 2);
				foreach (KeyValuePair<int, int> kv in itemDic)
				{
					if (DataManager._itemPropertyList[kv.Key].type == (int)ItemType.fragment) // fragment
					{
						count = GetItemCount(kv.Key);
						total = kv.Value;
						break;
					}
				}
			}
			else
			{
				Dictionary<int, int> itemDic = DataManager.S.GetRoleLevelUpItems(roleId, (int)(role.level >= 10 ? role.level : role.level + 1));
				foreach (KeyValuePair<int, int> kv in itemDic)
				{
					if (DataManager._itemPropertyList[kv.Key].type == (int)ItemType.fragment) // fragment
					{
						count = GetItemCount(kv.Key);
						total = kv.Value;
						break;
					}
				}
			}
			
			return new int[]{count, total};
		}

		/// <summary>
		/// 999 is returned whenever no coin cost is found: the role is unowned, there is no table,
		/// or no item-type entry. Otherwise it is the amount of the first item-type entry for the
		/// next level, or for the current level at 10 and above.
		/// </summary>
		public int GetRoleLevelUpCoin(int roleId)
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			KnifeCommonProto.Role role = playerData.roles.Find((KnifeCommonProto.Role obj) => { return obj.roleID == roleId; });
			
			if (role == null) // you don't have this role!!!
			{
				return 999;
			}
			else
			{
				Dictionary<int, int> itemDic = DataManager.S.GetRoleLevelUpItems(roleId, (int)(role.level >= 10 ? role.level : role.level + 1));
				if (itemDic == null)
				{
					// Error
					return 999;
				}
				
				foreach (KeyValuePair<int, int> kv in itemDic)
				{
					if (DataManager._itemPropertyList[kv.Key].type == (int)ItemType.item)
					{
						return kv.Value;
					}
				}
			}

			return 999;
		}

		// ----------------------------------------- KeyValue

		private void OnSetKeyValuesSuccess(KnifeClientProto.SCNotifyKeyValues_0x3007 sc)
		{
			// Each pushed pair is stored first, so the kill-count check below reads the new value.
			for (int i = 0; i < sc.keyValues.Count; i++)
			{
				Debugger.Debuger._i("OnSetKeyValuesSuccess " + (KnifeKeyProto.Key)sc.keyValues[i].id + " value: " + sc.keyValues[i].value);
				SetKeyValue(sc.keyValues[i]);
				if (sc.keyValues[i].id == (uint)KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_NUM)
				{
					int state = RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_STATE);
					if (state == 0 || state == 1 || state == 2 || state == 3)
					{
						// Kill-task state 0, 1, 2 and 3 needs 3, 6, 12 and 18 kills. The event
						// suffix is 3*(state+1), so state 2 at 12 kills sends
						// "ga_finish_task_head_9".
						int length = state == 0 ? 3 : (state == 1 ? 6 : (state == 2 ? 12 : 18));
						if (RecordDatas.S.GetValueByKey(KnifeKeyProto.Key.KEY_KILL_PLAYER_TASK_KILL_NUM) == length)
						{
							PPManager.SendGA("ga_finish_task_head_" + 3 * (state + 1));
						}
					}
				}
			}
		}
	
		/// <summary>
		/// Sign-in days are stored as key ids 2 to 8. The count is how many exist in a row from id
		/// 2. Example: ids 2 and 3 present and 4 missing give 2; all seven give 7.
		/// </summary>
		public int GetTotalSignInCount()
		{
			for (int i = 1; i <= 7; i++)
			{
				// Key ids are uint, so i+1 is compared after conversion.
				KnifeCommonProto.KeyValue kv = playerData.keyValues.Find((KnifeCommonProto.KeyValue obj) => { return obj.id == i + 1; });
				if (kv == null)
					return i - 1;
			}

			return 7;
		}
		
		/// <summary>
		/// -1 表示已经全签到 不可签 或者 当天已经签到  不可签 或者 签到失败不可签
		/// </summary>
		/// <returns></returns>
		public int GetCurrentSignInCount()
		{
			int totalSignInCount = GetTotalSignInCount();
			
			if (totalSignInCount == 0) // first time
			{
				return 1;
			}
			else
			{
				// Key id total+1 is the most recent sign-in. Its startTime, truncated to midnight,
				// must be at least one whole day before the current time.
				KnifeCommonProto.KeyValue kv = playerData.keyValues.Find((KnifeCommonProto.KeyValue obj) => { return obj.id == totalSignInCount + 1; });
				if (kv != null)
				{
					DateTime startTime = ConstantSet.ORIGINTIME.AddSeconds(kv.startTime);
					DateTime homeStartTime = new DateTime(startTime.Year,startTime.Month,startTime.Day);
					
					// Example: signed in at 23:00 on day 1; at 00:30 on day 2 more than 24 h have
					// passed since day-1 midnight, so Days is 1 and the next day number is
					// returned.
					if ((GetCurrentTime() - homeStartTime).Days > 0 && totalSignInCount < 7)
					{
						return totalSignInCount + 1;
					}
				}
			}
			
			return -1;
		}

		// ----------------------------------------- Total Task
		
		public List<KnifeCommonProto.RandActivity> GetTotalTask()
		{
			return playerData.activity;
		}

		/// <summary>
		/// Counts tasks whose value has reached the mission target and whose downTime is 0. Tasks
		/// without mission data are skipped.
		/// </summary>
		public int GetRewardTaskCount()
		{
			if (playerData == null)
				SetVirtualPlayerData();
			
			int count = 0;
			for (int i = 0; i < playerData.activity.Count; i++)
			{
				PropertySet.MissionProperty missionProperty;
				DataManager._missionPropertyList.TryGetValue((int)playerData.activity[i].id, out missionProperty);
				if (missionProperty != null && playerData.activity[i].value >= missionProperty.targetCount && playerData.activity[i].downTime == 0)
				{
					count++;
				}
			}

			return count;
		}

		public KnifeCommonProto.RandActivity GetTotalTaskByPosition(int pos)
		{
			return playerData.activity.Find((KnifeCommonProto.RandActivity obj) => { return obj.pos == pos; });
		}
		
		public KnifeCommonProto.RandActivity GetTotalTaskById(int id)
		{
			return playerData.activity.Find((KnifeCommonProto.RandActivity obj) => { return obj.id == id; });
		}

		public void OnUpdateTaskSuccess(KnifeClientProto.SCResetActivity_0x3009 sc)
		{
			Debugger.Debuger._i("OnResetActivitySuccess---RecordData");
			UpdateTotalTask(sc.activity);
		}
		
		/// <summary>
		/// Matches on slot position. A match has its fields overwritten in place, and completion
		/// sends a GA event for box 101, 102 or 103. Without a match the task is appended only
		/// while there are fewer than 3.
		/// </summary>
		public void UpdateTotalTask(KnifeCommonProto.RandActivity newActivity)
		{
			KnifeCommonProto.RandActivity activity = playerData.activity.Find((KnifeCommonProto.RandActivity obj) => { return obj.pos == newActivity.pos; });
			if (activity != null)
			{
				Debugger.Debuger._i("reset old: " + activity.id + " new: " + newActivity.id + " pos: " + newActivity.pos);
				activity.id = newActivity.id;
				activity.pos = newActivity.pos;
				activity.downTime = newActivity.downTime;
				activity.value = newActivity.value;
				
				PropertySet.MissionProperty missionProperty;
				DataManager._missionPropertyList.TryGetValue((int)activity.id, out missionProperty);
				if (missionProperty != null && activity.value >= missionProperty.targetCount)
				{
					switch (missionProperty.rewardBoxId)
					{
						case 101:
							PPManager.SendGA("ga_finish_task_simple");
							break;
						case 102:
							PPManager.SendGA("ga_finish_task_normal");
							break;
						case 103:
							PPManager.SendGA("ga_finish_task_hard");
							break;
					}
					
				}
			}
			else
			{
				if (playerData.activity.Count < 3)
					playerData.activity.Add(newActivity);
			}
		}
		
		
		/// <summary>
		/// Missing keys read as 0. Callers throughout treat 0 as unset or not done.
		/// </summary>
		public int GetValueByKey(KnifeKeyProto.Key key)
		{
			KnifeCommonProto.KeyValue kv = playerData.keyValues.Find((KnifeCommonProto.KeyValue obj) => { return obj.id == (uint)key; });
			if (kv != null)
				return (int)kv.value;
			return 0;
		}
		
		public int GetValueByKey(int key)
		{
			KnifeCommonProto.KeyValue kv = playerData.keyValues.Find((KnifeCommonProto.KeyValue obj) => { return obj.id == key; });
			if (kv != null)
				return (int)kv.value;
			return 0;
		}

		/// <summary>
		/// Matches on id. A match has its fields copied over; otherwise the incoming object is
		/// appended.
		/// </summary>
		public void SetKeyValue(KnifeCommonProto.KeyValue kv)
		{
			KnifeCommonProto.KeyValue t = playerData.keyValues.Find((KnifeCommonProto.KeyValue obj) => { return obj.id == kv.id; });
			if (t != null)
			{
				t.endTime = kv.endTime;
				t.id = kv.id;
				t.startTime = kv.startTime;
				t.value = kv.value;
			}
			else
			{
				playerData.keyValues.Add(kv);
			}
		}

		/// <summary>
		/// Only the value is set. A new entry keeps default start and end times.
		/// </summary>
		public void SetKeyValue(KnifeKeyProto.Key key, int value)
		{
			KnifeCommonProto.KeyValue kv = playerData.keyValues.Find((KnifeCommonProto.KeyValue obj) => { return obj.id == (uint)key; });
			if (kv != null)
				kv.value = (uint)value;
			else
			{
				kv = new KnifeCommonProto.KeyValue();
				kv.id = (uint)key;
				kv.value = (uint)value;
				playerData.keyValues.Add(kv);
			}
		}
		
		/// <summary>
		/// The four listed mission types show eventCount; every other type shows targetCount.
		/// </summary>
		public int GetMissionShowCount(PropertySet.MissionProperty missionProperty)
		{
			switch (missionProperty.eventType)
			{
				case (int) EnumSet.MissionType.UNLOCK_ROLE_BY_ROLE_FRAGMENT: // 7 
				case (int) EnumSet.MissionType.WIN_BATTLE_WITH_SPECIFIC_ROLE_NUM: // 9 
				case (int) EnumSet.MissionType.WIN_CUP_BATTLE_WITH_SPECIFIC_ROLE_NUM: // 10 
				case (int) EnumSet.MissionType.WIN_BATTLE_WITH_ONE_OF_ROLES_NUM_IN_GLOBAL_FIXED_ROLE_TEAM: // 11 
					return missionProperty.eventCount;
			}

			return missionProperty.targetCount;
		}
		
		/// <summary>
		/// Order matters. Normal and sign-in rewards, and players who have reached the ad cap,
		/// always get 1. At game over, gold box 102 and diamond box 103 get 1 once their double
		/// counters reach their limits. Otherwise 102 and 103 use the configured multipliers and
		/// anything else gets 1.
		/// </summary>
		public int GetBoxCoff(PropertySet.ServerReward serverReward)
		{
			if (serverReward.rewardState == RewardState.NORMAL || serverReward.rewardState == RewardState.SIGNIN)
				return 1;
			
			// 看广告不翻倍
			if (GetValueByKey(KnifeKeyProto.Key.KEY_SEE_ADVER_NUM) >= ConstantSet.MAXADSNUM)
				return 1;
			
			// 金宝分享超过三次  结束广告不翻倍
			if (serverReward.boxId == 102 && serverReward.rewardState == RewardState.GAMEOVER)
			{
				if (GetValueByKey(KnifeKeyProto.Key.KEY_GOLD_BOX_DOUBLE_NUM_WHEN_BATTLE_END) >= ConstantSet.GOLDBOXADSNUM)
					return 1;
			}
			else if (serverReward.boxId == 103 && serverReward.rewardState == RewardState.GAMEOVER)
			{
				if (GetValueByKey(KnifeKeyProto.Key.KEY_DIAMONDS_BOX_DOUBLE_NUM_WHEN_BATTLE_END) >= ConstantSet.DIAMONDBOXADSNUM)
					return 1;
			}
			
			switch (serverReward.boxId)
			{
				case 101: // default
					return 1;
				case 102: // gold
					return ConstantSet.goldBoxCoff;
				case 103: // diamond
					return ConstantSet.diamondBoxCoff;
			}

			return 1;
		}
		
		/// <summary>
		/// States 0 and 1 map to box 101, states 2 and 3 to box 102, and any other state to -1.
		/// </summary>
		public int GetBoxIdByKillState(int state)
		{
			if (state == 0 || state == 1)
			{
				return 101;
			}
			else if (state == 2 || state == 3)
			{
				return 102;
			}

			return -1;
		}

		/// <summary>
		/// Scans from the end and returns the last entry in list order whose targetCup is at most
		/// cup, or null if cup is below all of them.
		/// </summary>
		public PropertySet.CupUnlockProperty GetCupSliderStart(int cup)
		{
			for (int i = DataManager._cupUnlockList.Count - 1; i >= 0; i--)
			{
				if (cup >= DataManager._cupUnlockList[i].targetCup)
				{
					return DataManager._cupUnlockList[i];
				}
			}

			return null;
		}
		
		/// <summary>
		/// Returns the first entry in list order whose targetCup is above cup, or null once cup
		/// reaches every threshold.
		/// </summary>
		public PropertySet.CupUnlockProperty GetCupSliderEnd(int cup)
		{
			for (int i = 0; i < DataManager._cupUnlockList.Count; i++)
			{
				if (cup < DataManager._cupUnlockList[i].targetCup)
				{
					return DataManager._cupUnlockList[i];
				}
			}

			return null;
		}

		public int GetMaxCupUnlock()
		{
			// Reads the last entry, so the list must not be empty.
			return DataManager._cupUnlockList[DataManager._cupUnlockList.Count - 1].targetCup;
		}

		public void SetSawGift(KnifeClientProto.SCGetSpecailModeGift_0x3022 sc)
		{
			sawModeGift = sc;
		}
		
		public KnifeClientProto.SCGetSpecailModeGift_0x3022 GetSawGift()
		{
			return sawModeGift;
		}
		
		public int GetSawWinTime()
		{
			return GetValueByKey(KnifeKeyProto.Key.KEY_ELECTRIC_SAW_WIN_TIMES);
		}
		
		/// <summary>
		/// The last gift's winTimes is the total; SetSawGift must have been called first, since
		/// sawModeGift is read directly.
		/// </summary>
		public int GetSawTotalTime()
		{
			return (int) sawModeGift.gifts[sawModeGift.gifts.Count - 1].winTimes;
		}
		
		/// <summary>
		/// Returns the first gift in list order that the win count has not passed and whose claim
		/// key is still 0. Null once every such gift is claimed or passed.
		/// </summary>
		public KnifeClientProto.SpecailModeGift GetCurrentGift()
		{
			for (int i = 0; i < sawModeGift.gifts.Count; i++)
			{
				if (GetSawWinTime() <= sawModeGift.gifts[i].winTimes && GetValueByKey((int)sawModeGift.gifts[i].keyId) == 0)
				{
					return sawModeGift.gifts[i];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Claimable only when wins equal the gift's winTimes exactly and its key is 0. A claimed
		/// key reads 1 in HasGetSawReward.
		/// </summary>
		public bool CanGetSawReward(KnifeClientProto.SpecailModeGift gift)
		{
			if (GetSawWinTime() == gift.winTimes && GetValueByKey((int)gift.keyId) == 0)
			{
				return true;
			}
			return false;
		}
		
		public bool HasGetSawReward(KnifeClientProto.SpecailModeGift gift)
		{
			if (GetValueByKey((int)gift.keyId) == 1)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// True when wins have reached the final gift's threshold and the final gift's key is 1.
		/// </summary>
		public bool GetTotalSawReward()
		{
			if (GetSawWinTime() >= GetSawTotalTime() && GetValueByKey((int)sawModeGift.gifts[sawModeGift.gifts.Count - 1].keyId) == 1)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Each value is read from the ES2 file at _path under the tag playId followed by "level",
		/// "award" or "zonebit", the same tags SavePlayerConfig writes.
		/// </summary>
		public void GetPlayerConfig(int playId,out int lv, out int award, out int zoneBit)
		{
			string rePath = _path;
			lv=ES2.Load<int>(rePath + "?tag=" + playId + "level");  //加载游戏数据
			award=ES2.Load<int>(rePath + "?tag=" + playId + "award");  //加载游戏数据
			zoneBit=ES2.Load<int>(rePath + "?tag=" + playId + "zonebit");  //加载游戏数据
		}

		public void SavePlayerConfig(int playId, int lv, int award, int zoneBit)
		{
			string rePath = _path;
			ES2.Save<int>(lv, rePath + "?tag=" + playId + "level");    //存储游戏数据
			ES2.Save<int>(award, rePath + "?tag=" + playId + "award");    //存储游戏数据
			ES2.Save<int>(zoneBit, rePath + "?tag=" + playId + "zonebit");    //存储游戏数据
		}

		public void SaveData(string name,float age,int height,bool marriage)
		{
			string rePath = _path;
			ES2.Save<string>(name, rePath + "?tag=name");    //存储游戏数据
			ES2.Save<float>(age, rePath + "?tag=age");    //存储游戏数据
			ES2.Save<int>(height, rePath + "?tag=height");    //存储游戏数据
			ES2.Save<bool>(marriage, rePath + "?tag=marriage");    //存储游戏数据
		}

		public void GetData()
		{
		}
		
		

		// ----------------------------------------- Local Player Data

		public string GetPlayerNick()
		{
			return PlayerPrefs.GetString("LocalSave_PlayerNick");
		}
		
		public void SetPlayerNick(string nick)
		{
			PlayerPrefs.SetString("LocalSave_PlayerNick", nick);
		}

		/// <summary>
		/// The labels are one PlayerPrefs string of ids, each ending in '|'. The id is appended
		/// only if its text is not already found in the string.
		/// </summary>
		public void AddNewRole(int roleId)//new role label
		{
			string newRoles = PlayerPrefs.GetString("LocalSave_NewRoles");
			if (!newRoles.Contains(roleId.ToString()))
			{
				newRoles = newRoles + roleId + "|";
				PlayerPrefs.SetString("LocalSave_NewRoles", newRoles);
			}
		}

		//new role label
		public bool IsNewRole(int roleId)
		{
			string newRoles = PlayerPrefs.GetString("LocalSave_NewRoles");
			return newRoles.Contains(roleId.ToString());
		}

		public void DeleteNewRole(int roleId)
		{
			string newRoles = PlayerPrefs.GetString("LocalSave_NewRoles");
			// Removes the "id|" entry, leaving the rest of the list.
			newRoles = newRoles.Replace(roleId + "|", string.Empty);
			PlayerPrefs.SetString("LocalSave_NewRoles", newRoles);
		}

		public int GetNewRoleCount()
		{
			string newRoles = PlayerPrefs.GetString("LocalSave_NewRoles");
			// Each id ends in '|', so splitting gives one more piece than there are ids:
			// "1001|1002|" yields 3 pieces and 2, and an empty string yields 0.
			return newRoles.Split('|').Length - 1;
		}

		public void ClearNewRoles()
		{
			PlayerPrefs.DeleteKey("LocalSave_NewRoles");
		}
		
		// ----------------------------------------- remove rubbish flag
		
		public bool HasRemoveCloud(GameMode gameMode)
		{
			// The key uses the enum's name. An unset key reads 0, so it is false.
			return PlayerPrefs.GetInt("remove_cloud_" + gameMode) == 1;
		}

		public void SetRemoveCloud(GameMode gameMode, int value)
		{
			PlayerPrefs.SetInt("remove_cloud_" + gameMode, value);
		}

		public void ClearRemoveCloud()
		{
			// Only the DianJu mode's flag is deleted.
			PlayerPrefs.DeleteKey("remove_cloud_" + GameMode.DianJu);
		}
	}
}
