/*
 * Scene singleton that maps protocol ids to message types and back, kept separately for
 * client-to-server and server-to-client messages. Awake builds the four dictionaries, claims
 * Instance and registers every known id. One id may be registered in one or both directions. The
 * static lookups read through Instance, so they can only run after Awake. Unknown ids give null
 * and unknown types give 0. The static header sizes are shared fields that ProtocolProxy
 * overwrites when it switches server mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GameBase.Protocol {
	// 这个类主要用来，配置协议资源
	public class ProtocolConf : MonoBehaviour {

		public static ProtocolConf	Instance {get;private set;}

		// 协议号和协议结构的对应关系
		private Dictionary<uint, Type> s2cServerProtocolDic;
		/// <summary>
		/// Reverse of s2cServerProtocolDic, used to find the id of a server-to-client type.
		/// </summary>
		private Dictionary<Type, uint> s2cServerProtocolDicReverse;

		/// <summary>
		/// Client-to-server ids mapped to message types; c2sServerProtocolDicReverse below holds
		/// the reverse.
		/// </summary>
		private Dictionary<uint, Type> c2sServerProtocolDic;
		private Dictionary<Type, uint> c2sServerProtocolDicReverse;


		// 客户端和服务器的协议格式
		public static int LOGIN_PACK_LEN = 2;
		/// <summary>
		/// Public static and writable, so these are shared by all code and can change at runtime;
		/// ProtocolProxy.IsLoginServer sets PACKGE_LEN to 2 and PROTOCOL_HEAD_LENGTH to 4.
		/// </summary>
		public static int PACKGE_LEN = 4; 
		public static int LOGIN_HEAD_LEN = 4;
		public static int PROTOCOL_HEAD_LENGTH = 8;
		
		void Awake(){
			// 协议
			s2cServerProtocolDic = new Dictionary<uint, Type>();
			s2cServerProtocolDicReverse = new Dictionary<Type, uint>();
			c2sServerProtocolDic = new Dictionary<uint, Type>();
			c2sServerProtocolDicReverse = new Dictionary<Type, uint>();

			// The dictionaries are already allocated before this check, so a second instance still
			// throws. Instance stays pointing at the first one.
			if (null != Instance)
				throw new Exception(" more than one ProtocolConf?");
			Instance = this;
            
			// Ids are hex, so they are not contiguous in decimal. 0x3009 is 12297 and 0x3010 is
			// 12304, with 0x300A to 0x300F left unregistered. Some ids exist in one direction
			// only: 0x3006, 0x3007 and 0x3011 are server-to-client only, and 0x3016 and 0x3020 are
			// client-to-server only.
			AddServerProtocolCS(0x0201, typeof(KnifeLogin.CSGetUserIDByAccount_0x0201));
			AddServerProtocolSC(0x0201, typeof(KnifeLogin.SCGetUserIDByAccount_0x0201));
			AddServerProtocolCS(0x0202, typeof(KnifeLogin.CSGetTownServerInfo_0x0202));
			AddServerProtocolSC(0x0202, typeof(KnifeLogin.SCGetTownServerInfo_0x0202));
			
			// 0x203 is the same value as 0x0203, written with fewer digits.
			AddServerProtocolCS(0x203, typeof(KnifeLogin.CSGetClinetVersion_0x203));
			AddServerProtocolSC(0x203, typeof(KnifeLogin.SCGetClinetVersion_0x203));
			
			// 镇上的协议
			AddServerProtocolCS(0x3000, typeof(KnifeClientProto.CSLoginTown_0x3000));
			AddServerProtocolSC(0x3000, typeof(KnifeClientProto.SCLoginTown_0x3000));
			AddServerProtocolCS(0x3001, typeof(KnifeClientProto.CSRoleLevelUp_0x3001));
			AddServerProtocolSC(0x3001, typeof(KnifeClientProto.SCRoleLevelUp_0x3001));
			AddServerProtocolCS(0x3002, typeof(KnifeClientProto.CSBattleEnd_0x3002));
			AddServerProtocolSC(0x3002, typeof(KnifeClientProto.SCBattleEnd_0x3002));
			AddServerProtocolCS(0x3003, typeof(KnifeClientProto.CSSetRoleGroup_0x3003));
			AddServerProtocolSC(0x3003, typeof(KnifeClientProto.SCSetRoleGroup_0x3003));
			
			AddServerProtocolCS(0x3004, typeof(KnifeClientProto.CSAddItemAndRole_0x3004));
			AddServerProtocolSC(0x3004, typeof(KnifeClientProto.SCAddItemAndRole_0x3004));
			AddServerProtocolCS(0x3005, typeof(KnifeClientProto.CSGetBattleGift_0x3005));
			AddServerProtocolSC(0x3005, typeof(KnifeClientProto.SCGetBattleGift_0x3005));
			AddServerProtocolSC(0x3006, typeof(KnifeClientProto.SCErrorNotify_0x3006));
			AddServerProtocolSC(0x3007, typeof(KnifeClientProto.SCNotifyKeyValues_0x3007));
			
			AddServerProtocolCS(0x3008, typeof(KnifeClientProto.CSSetActivity_0x3008));
			AddServerProtocolSC(0x3008, typeof(KnifeClientProto.SCSetActivity_0x3008));
			AddServerProtocolCS(0x3009, typeof(KnifeClientProto.CSResetActivity_0x3009));
			AddServerProtocolSC(0x3009, typeof(KnifeClientProto.SCResetActivity_0x3009));
			AddServerProtocolCS(0x3010, typeof(KnifeClientProto.CSGetActivityReward_0x3010));
			AddServerProtocolSC(0x3010, typeof(KnifeClientProto.SCGetActivityReward_0x3010));
			AddServerProtocolSC(0x3011, typeof(KnifeClientProto.SCNotifyAddRole_0x3011));


			AddServerProtocolCS(0x3013, typeof(KnifeClientProto.CSAddCountDownTaskRandReward_0x3013));
			AddServerProtocolSC(0x3013, typeof(KnifeClientProto.SCAddCountDownTaskRandReward_0x3013));

			//领取活动奖励
			AddServerProtocolCS(0x3014, typeof(KnifeClientProto.CSAddActivityReward_0x3014));
			AddServerProtocolSC(0x3014, typeof(KnifeClientProto.SCAddActivityReward_0x3014));

			//心跳
			AddServerProtocolCS(0x3015, typeof(KnifeClientProto.CSHeartBeat_0x3015));
			AddServerProtocolSC(0x3015, typeof(KnifeClientProto.SCHeartBeat_0x3015));

			AddServerProtocolCS(0x3016, typeof(KnifeClientProto.CSAddAdveNum_0x3016));      //看广告
			AddServerProtocolCS(0x3017, typeof(KnifeClientProto.CSUnlockPlayerByAdve_0x3017));      //解锁角色
			AddServerProtocolSC(0x3017, typeof(KnifeClientProto.SCUnlockPlayerByAdve_0x3017));      //解锁角色
			AddServerProtocolCS(0x3018, typeof(KnifeClientProto.CSGetGoldByAdve_0x3018));		//看广告领取金币
			AddServerProtocolSC(0x3018, typeof(KnifeClientProto.SCGetGoldByAdve_0x3018));

			AddServerProtocolCS(0x3019, typeof(KnifeClientProto.CSDeleteDeviceBindPlayer_0x3019));
			AddServerProtocolSC(0x3019, typeof(KnifeClientProto.SCDeleteDeviceBindPlayer_0x3019));


			AddServerProtocolCS(0x3020, typeof(KnifeClientProto.CSClientSetKeyValue_0x3020));

            AddServerProtocolCS(0x3021, typeof(KnifeClientProto.CSGetKillPlayerTaskReward_0x3021));
            AddServerProtocolSC(0x3021, typeof(KnifeClientProto.SCGetKillPlayerTaskReward_0x3021));

            AddServerProtocolCS(0x3022, typeof(KnifeClientProto.CSGetSpecailModeGift_0x3022));
            AddServerProtocolSC(0x3022, typeof(KnifeClientProto.SCGetSpecailModeGift_0x3022));

            AddServerProtocolCS(0x3023, typeof(KnifeClientProto.CSGetSpecailModeReward_0x3023));
            AddServerProtocolSC(0x3023, typeof(KnifeClientProto.SCGetSpecailModeReward_0x3023));

            AddServerProtocolCS(0x3024, typeof(KnifeClientProto.CSGetSpecailModeDoubleReward_0x3024));
            AddServerProtocolSC(0x3024, typeof(KnifeClientProto.SCGetSpecailModeDoubleReward_0x3024));

            AddServerProtocolCS(0x3025, typeof(KnifeClientProto.CSGetClientGameConfig_0x3025));
            AddServerProtocolSC(0x3025, typeof(KnifeClientProto.SCGetClientGameConfig_0x3025));
        }

		void Start () {

		}

        /// <summary>
        /// The indexer overwrites, so registering an id twice keeps the later type. If one type is
        /// given two ids, the reverse map keeps the last id. Negative ints wrap when cast to uint.
        /// </summary>
        private void AddServerProtocolCS(int protocolId, Type type)
        {
            uint id = (uint)protocolId;
			c2sServerProtocolDic[id] = type;
			c2sServerProtocolDicReverse[type] = id;
        }

        private void AddServerProtocolSC(int protocolId, Type type)
        {
            uint id = (uint)protocolId;
            s2cServerProtocolDic[id] = type;
            s2cServerProtocolDicReverse[type] = id;
        }

        /// <summary>
        /// Throws NullReferenceException if called before Awake has set Instance. An id that was
        /// never registered returns null.
        /// </summary>
        public static Type GetTypeByIDS2C(uint protocolId)
		{
			if (Instance.s2cServerProtocolDic.ContainsKey(protocolId))
				return Instance.s2cServerProtocolDic[protocolId];
			return null;
		}
		
		/// <summary>
		/// Returns 0 for an unregistered type. No registration uses 0, so callers can treat 0 as
		/// not found.
		/// </summary>
		public static uint GetIdByTypeS2C(Type t)
		{
			if (Instance.s2cServerProtocolDicReverse.ContainsKey(t))
				return Instance.s2cServerProtocolDicReverse[t];
			return 0;
		}

		/// <summary>
		/// Same lookup as GetTypeByIDS2C, but for client-to-server messages.
		/// </summary>
		public static Type GetServerTypeByIDC2S(uint protocolId)
		{
			if (Instance.c2sServerProtocolDic.ContainsKey(protocolId))
				return Instance.c2sServerProtocolDic[protocolId];
			return null;
		}

		public static uint GetServerIdByTypeC2S(Type t)
		{
			if (Instance.c2sServerProtocolDicReverse.ContainsKey(t))
				return Instance.c2sServerProtocolDicReverse[t];
			return 0;
		}
	}
}
