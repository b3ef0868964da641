/*
 * Checks that Debuger's three log levels reach Application.logMessageReceived with the matching
 * LogType, and that nothing arrives while _logSwitch is off.
 */
using System.Collections.Generic;
using Debugger;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DebuggerTests
{
    [Fact]
    public void LogsReachTheConsoleWithTheirTypeOnlyWhileTheSwitchIsOn()
    {
        var seen = new List<KeyValuePair<string, LogType>>();
        Application.LogCallback handler = (text, stack, type) => seen.Add(new KeyValuePair<string, LogType>(text, type));
        Application.logMessageReceived += handler;
        try
        {
            Debuger._i("info");
            Debuger._w("warn");
            Debuger._e("error");
            // The switch is static and shared, so the finally block turns it back on even if a
            // call throws.
            Debuger._logSwitch = false;
            Debuger._i("hidden");
            Debuger._e("hidden");
        }
        finally
        {
            Debuger._logSwitch = true;
            Application.logMessageReceived -= handler;
        }
        Assert.Equal(new[]
        {
            new KeyValuePair<string, LogType>("info", LogType.Log),
            new KeyValuePair<string, LogType>("warn", LogType.Warning),
            new KeyValuePair<string, LogType>("error", LogType.Error),
        }, seen);
    }
}
