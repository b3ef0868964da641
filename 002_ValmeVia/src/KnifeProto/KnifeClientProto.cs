// Game (town) server messages (ids 0x3000-0x3025), protobuf-net contracts.
using System.Collections.Generic;
using ProtoBuf;
using KnifeCommonProto;

namespace KnifeClientProto
{
    // Notification names of the server messages: SocketThread sends each under ((MessageID)id).ToString().
    public enum MessageID
    {
        /// <summary>
        /// Values are written in hex and jump from 0x3009 to 0x3010, so 0x300A to 0x300F name no
        /// message. An id with no member here, such as 0x3016, turns into its decimal digits under
        /// ToString, so (MessageID)0x3016 prints as 12310.
        /// </summary>
        ID_SC_LoginTown = 0x3000,
        ID_SC_RoleLevelUp = 0x3001,
        ID_SC_BattleEnd = 0x3002,
        ID_SC_SetRoleGroup = 0x3003,
        ID_SC_AddItemAndRole = 0x3004,
        ID_SC_GetBattleGift = 0x3005,
        ID_SC_ErrorNotify = 0x3006,
        ID_SC_NotifyKeyValues = 0x3007,
        ID_SC_SetActivity = 0x3008,
        ID_SC_ResetActivity = 0x3009,
        /// <summary>
        /// 0x3010 is 12304 in decimal, seven above 0x3009 (12297), even though its hex digits read
        /// as the next number.
        /// </summary>
        ID_SC_GetActivityReward = 0x3010,
        ID_SC_NotifyAddRole = 0x3011,
        ID_SC_AddCountDownTaskRandReward = 0x3013,
        ID_SC_AddActivityReward = 0x3014,
        ID_SC_HeartBeat = 0x3015,
        ID_SC_GetGoldByAdve = 0x3018,
        ID_SC_DeleteDeviceBindPlayer = 0x3019,
        ID_SC_GetKillPlayerTaskReward = 0x3021,
        ID_SC_GetSpecailModeGift = 0x3022,
        ID_SC_GetSpecailModeReward = 0x3023,
        ID_SC_GetSpecailModeDoubleReward = 0x3024,
        /// <summary>
        /// Members need distinct values, because two names on one value would leave ToString free
        /// to return either of them for that id.
        /// </summary>
        ID_SC_GetClientGameConfig = 0x3025,
    }

    // One team slot: index 1..3 and the role in it (0 = empty).
    [ProtoContract]
    public class RoleGroup : IExtensible
    {
        /// <summary>
        /// ProtoMember numbers are the tags written on the wire, so each must stay as it is for
        /// data already sent or stored. Renaming or reordering the properties changes nothing on
        /// the wire.
        /// </summary>
        [ProtoMember(1)] public uint index { get; set; }
        /// <summary>
        /// A field that is not sent leaves 0, so a slot sent without roleID reads as empty.
        /// </summary>
        [ProtoMember(2)] public uint roleID { get; set; }

        /// <summary>
        /// Holds fields whose tags this class does not declare, so protobuf-net keeps them through
        /// a read and a later write instead of dropping them. GetExtensionObject hands this out and
        /// creates it only when createIfMissing is true.
        /// </summary>
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    // A special mode gift: claimable once the mode's win count reaches winTimes; its key keyId is 1 once claimed.
    [ProtoContract]
    public class SpecailModeGift : IExtensible
    {
        [ProtoMember(1)] public uint id { get; set; }
        [ProtoMember(2)] public uint boxId { get; set; }
        /// <summary>
        /// Compared against the mode's win count, so a winTimes of 0 is already reached before any
        /// win.
        /// </summary>
        [ProtoMember(3)] public uint winTimes { get; set; }
        /// <summary>
        /// Key ids are the KnifeKeyProto.Key values, the ids of KnifeCommonProto.KeyValue entries,
        /// so the claimed state is looked up among the player's key values.
        /// </summary>
        [ProtoMember(4)] public uint keyId { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    // One game setting; id is a ValmeVia.Framework.EnumSet.GameConfigName.
    [ProtoContract]
    public class GameConfig : IExtensible
    {
        [ProtoMember(1)] public uint id { get; set; }
        /// <summary>
        /// Settings are whole numbers from 0 up, and one sent without a value reads 0, the same as
        /// a setting that is 0.
        /// </summary>
        [ProtoMember(2)] public uint value { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Paired by its 0x3000 suffix with SCLoginTown_0x3000, whose fields are unrelated to these, so
    /// neither can be read as the other.
    /// </summary>
    [ProtoContract]
    public class CSLoginTown_0x3000 : IExtensible
    {
        [ProtoMember(1)] public uint userID { get; set; }
        /// <summary>
        /// Starts as "", so a message without an account reads back as an empty string rather than
        /// null.
        /// </summary>
        [ProtoMember(2)] public string account { get; set; } = "";
        [ProtoMember(3)] public uint dayEndTime { get; set; }
        /// <summary>
        /// dayEndTime and weekEndTime are sent again, as tags 1 and 2, in CSHeartBeat_0x3015, so a
        /// change to their meaning touches both messages.
        /// </summary>
        [ProtoMember(4)] public uint weekEndTime { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// All four lists take their element types from KnifeCommonProto, and the counts above are
    /// uints, so they never go below 0.
    /// </summary>
    [ProtoContract]
    public class SCLoginTown_0x3000 : IExtensible
    {
        [ProtoMember(1)] public string nick { get; set; } = "";
        [ProtoMember(2)] public uint capNum { get; set; }
        [ProtoMember(3)] public uint conWins { get; set; }
        /// <summary>
        /// SCBattleEnd_0x3002 carries conWins and conFails too, as tags 5 and 6, so both messages
        /// carry these counts.
        /// </summary>
        [ProtoMember(4)] public uint conFails { get; set; }
        /// <summary>
        /// These are get-only lists with an initializer, so they are never null. protobuf-net adds
        /// each element it reads to the existing list, so reading into an object that already holds
        /// elements appends to them instead of replacing them.
        /// </summary>
        [ProtoMember(5)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(6)] public List<Role> roles { get; } = new List<Role>();
        /// <summary>
        /// Each entry's id matches a KnifeKeyProto.Key value.
        /// </summary>
        [ProtoMember(7)] public List<KeyValue> keyValues { get; } = new List<KeyValue>();
        [ProtoMember(8)] public List<RandActivity> activity { get; } = new List<RandActivity>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Names the role by roleID only. SCRoleLevelUp_0x3001 returns the same id along with its level
    /// and a list of items.
    /// </summary>
    [ProtoContract]
    public class CSRoleLevelUp_0x3001 : IExtensible
    {
        [ProtoMember(1)] public uint roleID { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCRoleLevelUp_0x3001 : IExtensible
    {
        [ProtoMember(1)] public uint roleID { get; set; }
        [ProtoMember(2)] public uint level { get; set; }
        /// <summary>
        /// Empty when no items were sent, never null.
        /// </summary>
        [ProtoMember(3)] public List<Item> delItems { get; } = new List<Item>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Eleven figures sit at tags 1 to 11, so a new figure needs tag 12 or above. Reusing a tag
    /// would make old data read into the wrong property.
    /// </summary>
    [ProtoContract]
    public class CSBattleEnd_0x3002 : IExtensible
    {
        [ProtoMember(1)] public uint AICupNum { get; set; }
        [ProtoMember(2)] public bool win { get; set; }
        [ProtoMember(3)] public uint adveNum { get; set; }
        [ProtoMember(4)] public uint killRoleNum { get; set; }
        [ProtoMember(5)] public uint headShot { get; set; }
        [ProtoMember(6)] public uint gameMode { get; set; }
        [ProtoMember(7)] public uint comboNums { get; set; }
        [ProtoMember(8)] public uint aliveRoleNum { get; set; }
        [ProtoMember(9)] public uint comboGolds { get; set; }
        [ProtoMember(10)] public uint conComboNums { get; set; }
        /// <summary>
        /// draw is a separate bool beside win at tag 2, and each reads false when not sent.
        /// </summary>
        [ProtoMember(11)] public bool draw { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCBattleEnd_0x3002 : IExtensible
    {
        /// <summary>
        /// As in the request, every count here is a uint, and boxType, cup, conWins and conFails
        /// read 0 when not sent.
        /// </summary>
        [ProtoMember(1)] public uint boxType { get; set; }
        /// <summary>
        /// Roles sit at tag 2 and items at tag 3, unlike the items-then-roles order of most replies
        /// here.
        /// </summary>
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();
        [ProtoMember(3)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(4)] public uint cup { get; set; }
        [ProtoMember(5)] public uint conWins { get; set; }
        [ProtoMember(6)] public uint conFails { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Carries a group number and its slots as RoleGroup entries. SCSetRoleGroup_0x3003 declares
    /// the same two fields under the same tags, so the bytes of either read correctly as the other.
    /// </summary>
    [ProtoContract]
    public class CSSetRoleGroup_0x3003 : IExtensible
    {
        [ProtoMember(1)] public uint group { get; set; }
        /// <summary>
        /// Slots keep the order they were added in, and a slot index outside 1..3 is sent as it is.
        /// </summary>
        [ProtoMember(2)] public List<RoleGroup> roleIds { get; } = new List<RoleGroup>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCSetRoleGroup_0x3003 : IExtensible
    {
        [ProtoMember(1)] public uint group { get; set; }
        [ProtoMember(2)] public List<RoleGroup> roleIds { get; } = new List<RoleGroup>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Uses the same tags and types as SCAddItemAndRole_0x3004, so the bytes of one read as the
    /// other.
    /// </summary>
    [ProtoContract]
    public class CSAddItemAndRole_0x3004 : IExtensible
    {
        /// <summary>
        /// Roles come first here, at tag 1, with items at tag 2.
        /// </summary>
        [ProtoMember(1)] public List<Role> addRoles { get; } = new List<Role>();
        [ProtoMember(2)] public List<Item> addItems { get; } = new List<Item>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCAddItemAndRole_0x3004 : IExtensible
    {
        [ProtoMember(1)] public List<Role> addRoles { get; } = new List<Role>();
        [ProtoMember(2)] public List<Item> addItems { get; } = new List<Item>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// coeff is also the only field, at tag 1, of the 0x3013, 0x3014 and 0x3024 requests, so those
    /// four encode alike for equal values.
    /// </summary>
    [ProtoContract]
    public class CSGetBattleGift_0x3005 : IExtensible
    {
        [ProtoMember(1)] public uint coeff { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetBattleGift_0x3005 : IExtensible
    {
        /// <summary>
        /// Items sit at tag 1 and roles at tag 2, the layout shared by the replies for 0x3008,
        /// 0x3010, 0x3011, 0x3013, 0x3014, 0x3021, 0x3023 and 0x3024. SCAddItemAndRole_0x3004 puts
        /// roles first, so its bytes do not read as this type.
        /// </summary>
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// This id has only this SC class. Both fields read 0 when not sent, so an error code of 0 and
    /// a missing code look the same.
    /// </summary>
    [ProtoContract]
    public class SCErrorNotify_0x3006 : IExtensible
    {
        [ProtoMember(1)] public uint cmd { get; set; }
        [ProtoMember(2)] public uint dwErrorCode { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCNotifyKeyValues_0x3007 : IExtensible
    {
        /// <summary>
        /// Being a list, it can carry any number of key values, including none, and entries with
        /// the same id stay as separate elements.
        /// </summary>
        [ProtoMember(1)] public List<KeyValue> keyValues { get; } = new List<KeyValue>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSSetActivity_0x3008 : IExtensible
    {
        [ProtoMember(1)] public uint id { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCSetActivity_0x3008 : IExtensible
    {
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSResetActivity_0x3009 : IExtensible
    {
        /// <summary>
        /// pos is a uint at tag 1, like the one in CSGetActivityReward_0x3010, so those two
        /// requests encode alike for the same value.
        /// </summary>
        [ProtoMember(1)] public uint pos { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCResetActivity_0x3009 : IExtensible
    {
        /// <summary>
        /// This is a single message, not a list. Unlike the list properties it has no initializer,
        /// so it stays null when the field is absent.
        /// </summary>
        [ProtoMember(1)] public RandActivity activity { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSGetActivityReward_0x3010 : IExtensible
    {
        [ProtoMember(1)] public uint pos { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetActivityReward_0x3010 : IExtensible
    {
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCNotifyAddRole_0x3011 : IExtensible
    {
        /// <summary>
        /// There is no CS class for this id, and the reply uses the common items-then-roles layout.
        /// </summary>
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSAddCountDownTaskRandReward_0x3013 : IExtensible
    {
        [ProtoMember(1)] public uint coeff { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCAddCountDownTaskRandReward_0x3013 : IExtensible
    {
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSAddActivityReward_0x3014 : IExtensible
    {
        [ProtoMember(1)] public uint coeff { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCAddActivityReward_0x3014 : IExtensible
    {
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSHeartBeat_0x3015 : IExtensible
    {
        [ProtoMember(1)] public uint dayEndTime { get; set; }
        [ProtoMember(2)] public uint weekEndTime { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCHeartBeat_0x3015 : IExtensible
    {
        [ProtoMember(1)] public uint time { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSAddAdveNum_0x3016 : IExtensible
    {
        [ProtoMember(1)] public uint addNum { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSUnlockPlayerByAdve_0x3017 : IExtensible
    {
        [ProtoMember(1)] public uint roleID { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Declares no fields, so it encodes to zero bytes, and any field that does arrive is held in
    /// the extension data.
    /// </summary>
    [ProtoContract]
    public class SCUnlockPlayerByAdve_0x3017 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Encodes to zero bytes, like the other field-less classes here.
    /// </summary>
    [ProtoContract]
    public class CSGetGoldByAdve_0x3018 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetGoldByAdve_0x3018 : IExtensible
    {
        /// <summary>
        /// A single Item with no initializer, so golds is null when the field is absent rather than
        /// an empty Item.
        /// </summary>
        [ProtoMember(1)] public Item golds { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSDeleteDeviceBindPlayer_0x3019 : IExtensible
    {
        /// <summary>
        /// Starts as "", so an absent account reads as an empty string.
        /// </summary>
        [ProtoMember(1)] public string account { get; set; } = "";

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCDeleteDeviceBindPlayer_0x3019 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSClientSetKeyValue_0x3020 : IExtensible
    {
        /// <summary>
        /// key and value are both uints at tags 1 and 2, the same tags and types as GameConfig's id
        /// and value, so their bytes read alike.
        /// </summary>
        [ProtoMember(1)] public uint key { get; set; }
        [ProtoMember(2)] public uint value { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCClientSetKeyValue_0x3020 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSGetKillPlayerTaskReward_0x3021 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetKillPlayerTaskReward_0x3021 : IExtensible
    {
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSGetSpecailModeGift_0x3022 : IExtensible
    {
        /// <summary>
        /// modeID here and modeId in CSGetSpecailModeReward_0x3023 differ only in case.
        /// protobuf-net matches fields by tag, so the spelling never reaches the wire.
        /// </summary>
        [ProtoMember(1)] public uint modeID { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetSpecailModeGift_0x3022 : IExtensible
    {
        /// <summary>
        /// Holds one entry per gift, in the order sent, and an empty list reads the same as an
        /// absent field.
        /// </summary>
        [ProtoMember(1)] public List<SpecailModeGift> gifts { get; } = new List<SpecailModeGift>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSGetSpecailModeReward_0x3023 : IExtensible
    {
        [ProtoMember(1)] public uint modeId { get; set; }
        [ProtoMember(2)] public uint id { get; set; }
        /// <summary>
        /// adveNum is also tag 3 of CSBattleEnd_0x3002, where it sits among the battle figures.
        /// </summary>
        [ProtoMember(3)] public uint adveNum { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetSpecailModeReward_0x3023 : IExtensible
    {
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSGetSpecailModeDoubleReward_0x3024 : IExtensible
    {
        [ProtoMember(1)] public uint coeff { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetSpecailModeDoubleReward_0x3024 : IExtensible
    {
        [ProtoMember(1)] public List<Item> items { get; } = new List<Item>();
        [ProtoMember(2)] public List<Role> roles { get; } = new List<Role>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class CSGetClientGameConfig_0x3025 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetClientGameConfig_0x3025 : IExtensible
    {
        /// <summary>
        /// Being a list, it keeps every GameConfig as sent, including two with the same id, and
        /// choosing between them is left to the reader.
        /// </summary>
        [ProtoMember(1)] public List<GameConfig> configs { get; } = new List<GameConfig>();

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }
}
