// Data shared by the game server messages, protobuf-net contracts.
using ProtoBuf;

namespace KnifeCommonProto
{
    [ProtoContract]
    public class Item : IExtensible
    {
        [ProtoMember(1)] public uint itemID { get; set; }
        [ProtoMember(2)] public uint count { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class Role : IExtensible
    {
        [ProtoMember(1)] public uint roleID { get; set; }
        // Team group (0 = none) and slot 1..3 in it (0 = none).
        [ProtoMember(2)] public uint roleGroup { get; set; }
        [ProtoMember(3)] public uint groupIndex { get; set; }
        [ProtoMember(4)] public uint level { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class KeyValue : IExtensible
    {
        // A KnifeKeyProto.Key, or a raw key id (sign-in days 2..8, role ad keys, saw gift keys).
        [ProtoMember(1)] public uint id { get; set; }
        [ProtoMember(2)] public uint value { get; set; }
        // Seconds since ConstantSet.ORIGINTIME.
        [ProtoMember(3)] public uint startTime { get; set; }
        [ProtoMember(4)] public uint endTime { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class RandActivity : IExtensible
    {
        // A Mission table id; 0 = no task in this slot.
        [ProtoMember(1)] public uint id { get; set; }
        // Slot 1..3.
        [ProtoMember(2)] public uint pos { get; set; }
        // When set, the task is done and the slot gets its next task at this time (seconds since ORIGINTIME).
        [ProtoMember(3)] public uint downTime { get; set; }
        [ProtoMember(4)] public uint value { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }
}
