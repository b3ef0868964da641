// Login server messages (ids 0x0201-0x0203), protobuf-net contracts.
using ProtoBuf;

namespace KnifeLogin
{
    /// <summary>
    /// Paired by its 0x0201 suffix with SCGetUserIDByAccount_0x0201. The login ids 0x0201 to 0x0203
    /// lie apart from the town range 0x3000 to 0x3025.
    /// </summary>
    [ProtoContract]
    public class CSGetUserIDByAccount_0x0201 : IExtensible
    {
        [ProtoMember(1)] public string account { get; set; } = "";

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetUserIDByAccount_0x0201 : IExtensible
    {
        /// <summary>
        /// Reads 0 when the field is not sent, because protobuf-net leaves an absent uint at its
        /// default.
        /// </summary>
        [ProtoMember(1)] public uint userID { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// Declares no fields, so it encodes to zero bytes.
    /// </summary>
    [ProtoContract]
    public class CSGetTownServerInfo_0x0202 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetTownServerInfo_0x0202 : IExtensible
    {
        [ProtoMember(1)] public string server_ip { get; set; } = "";
        /// <summary>
        /// The port comes as a uint and the address as text, and an absent port reads 0.
        /// </summary>
        [ProtoMember(2)] public uint server_port { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    /// <summary>
    /// The suffix is spelled 0x203 with three hex digits, unlike 0x0201 and 0x0202, but the number
    /// is 0x0203 all the same.
    /// </summary>
    [ProtoContract]
    public class CSGetClinetVersion_0x203 : IExtensible
    {
        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }

    [ProtoContract]
    public class SCGetClinetVersion_0x203 : IExtensible
    {
        /// <summary>
        /// Starts as "", as do address and server_ip, so absent text never reads as null.
        /// </summary>
        [ProtoMember(1)] public string version { get; set; } = "";
        // 1 means the client must update before it may log in.
        [ProtoMember(2)] public uint needUpdate { get; set; }
        [ProtoMember(3)] public string address { get; set; } = "";
        // Seconds since ConstantSet.ORIGINTIME.
        [ProtoMember(4)] public uint serverTime { get; set; }

        private IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }
    }
}
