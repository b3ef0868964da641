using System.Collections.Generic;

using KnifeClientProto;
using ValmeVia.Framework.EnumSet;

/// <summary>
/// The game config sent by the server (0x3025), by GameConfigName id.
/// </summary>
public static class ConfigManager
{
    // Until the server's config arrives (single play) the round uses GameManager's own starting
    // values.
    private static Dictionary<GameConfigName, int> _configDict = new Dictionary<GameConfigName, int>
    {
        { GameConfigName.roundTime, 150 },
        { GameConfigName.pinMingTime, 60 },
        { GameConfigName.pinMingPercentDmg, 10 },
        { GameConfigName.zhongJiTime, 10 },
        { GameConfigName.zhongJiPercentDmg, 10 },
        { GameConfigName.dianJuTime, 150 },
    };

    /// <summary>
    /// The side the saw has reached in DianJu mode: 1 the AI side, -1 the player side, 0 neither.
    /// </summary>
    public static int dianjuSide = 0;

    /// <summary>
    /// Cups needed to unlock the DianJu mode.
    /// </summary>
    public static int DianJuNeedCup
    {
        get { return getValueByID(GameConfigName.dianJuUnlockCups); }
    }

    /// <summary>
    /// Flat saw damage per tick.
    /// </summary>
    public static int dianJuBaseDmg
    {
        get { return getValueByID(GameConfigName.dianJuBaseDmg); }
    }

    /// <summary>
    /// Saw damage per tick, in percent of max HP.
    /// </summary>
    public static int dianJuPercentDmg
    {
        get { return getValueByID(GameConfigName.dianJuPercentDmg); }
    }

    /// <summary>
    /// Each entry replaces the value of its id.
    /// </summary>
    public static void initData(List<GameConfig> configs)
    {
        foreach (GameConfig config in configs)
        {
            _configDict[(GameConfigName)config.id] = (int)config.value;
        }
    }

    /// <summary>
    /// 0 for an id that neither the server nor the starting values hold.
    /// </summary>
    public static int getValueByID(GameConfigName name)
    {
        int value;
        _configDict.TryGetValue(name, out value);
        return value;
    }
}
