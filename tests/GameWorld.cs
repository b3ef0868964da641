using System;
using System.IO;
using GameBase.Protocol;
using UnityEngine;
using Xunit;

// The scene objects the data jobs rest on, booted once as the KnifeVsKnife scene and GameManager.Start would:
// ProtoManager with ProtocolProxy and ProtocolConf, then DataManager, whose Start hands over to RecordDatas.
public class GameWorld
{
    public GameWorld()
    {
        Host.Reset();
        Host.dataPath = Path.Combine(Path.GetTempPath(), "valmevia-tests-" + Guid.NewGuid().ToString("N"));
        var network = new GameObject("ProtoManager");
        network.AddComponent<ProtocolConf>();
        network.AddComponent<ProtocolProxy>();
        network.AddComponent<ProtoManager>().Init();
        Assert.NotNull(DataManager.S);
        Host.Frame();
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameWorld> { }
