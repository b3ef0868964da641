extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using GameBase.Protocol;
using KnifeClientProto;
using KnifeLogin;
using Observers;
using UnityEngine;
using Xunit;

// The client's network layer (ProtocolProxy, SocketThread, Facade) against the game-server stand-in on loopback.
public class NetworkTests : IDisposable
{
    readonly server::GameServer.Server _server;
    readonly ProtocolProxy _proxy;
    readonly List<object> _received = new List<object>();

    public NetworkTests()
    {
        Host.Reset();
        Host.paced = true;
        _server = new server::GameServer.Server(0, 0, Path.Combine(AppContext.BaseDirectory, "Resources", "ConfigFile"));
        _server.Start();
        var go = new GameObject("ProtoManager");
        go.AddComponent<ProtocolConf>();
        _proxy = go.AddComponent<ProtocolProxy>();
    }

    public void Dispose()
    {
        Host.Reset();
        Host.paced = false;
        _server.Stop();
    }

    void Observe(string name)
    {
        // The observer records every body and returns true for each notification.
        Facade.Instance.RegisterObserver(name, note => { _received.Add(note.Body); return true; });
    }

    T Request<T>(ProtoBuf.IExtensible request) where T : class
    {
        // Only messages that arrived after this request count, so an older reply of the same type
        // cannot satisfy it.
        int before = _received.Count;
        _proxy.SendProtocol(request);
        Assert.True(Host.RunUntil(() => _received.FindIndex(before, m => m is T) >= 0, 5f), "no " + typeof(T).Name);
        return (T)_received.Find(m => m is T && _received.IndexOf(m) >= before);
    }

    void Connect(string host, int port)
    {
        bool? connected = null;
        // Connect waits until the handler has been called, then requires that it reported success.
        _proxy.connectedHandler = ok => connected = ok;
        _proxy.Connect(host, port);
        Assert.True(Host.RunUntil(() => connected.HasValue, 5f));
        Assert.True(connected.Value);
    }

    [Fact]
    public void FramesSplitAcrossReadsOrSharingOneReadAreEachDeliveredWhole()
    {
        Observe("513");
        Observe(MessageID.ID_SC_LoginTown.ToString());
        Observe(MessageID.ID_SC_GetGoldByAdve.ToString());
        Observe(MessageID.ID_SC_NotifyKeyValues.ToString());
        Connect("127.0.0.1", _server.LoginPort);
        // SplitAt is set to 3 for the account lookup only and set back to 0 once the reply is in.
        _server.SplitAt = 3;
        var user = Request<SCGetUserIDByAccount_0x0201>(new CSGetUserIDByAccount_0x0201 { account = "splitter" });
        Assert.True(user.userID > 0);
        _server.SplitAt = 0;

        // The login connection is closed and IsLoginServer cleared before connecting to the town
        // port.
        _proxy.DisConnectSocket(true, true);
        _proxy.IsLoginServer = false;
        Connect("127.0.0.1", _server.TownPort);
        Request<SCLoginTown_0x3000>(new CSLoginTown_0x3000 { userID = user.userID, account = "splitter" });
        // One request, two replies in one write: the gold and the key values it changed.
        var gold = Request<SCGetGoldByAdve_0x3018>(new CSGetGoldByAdve_0x3018());
        Assert.Equal(10001u, gold.golds.itemID);
        Assert.True(Host.RunUntil(() => _received.Exists(m => m is SCNotifyKeyValues_0x3007), 5f));
        // Both replies from the single write were delivered, and the gold reply arrived only once.
        Assert.Single(_received.FindAll(m => m is SCGetGoldByAdve_0x3018));
    }
}
