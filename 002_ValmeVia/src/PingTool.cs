using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Measures the ICMP round trip to a server. The ping runs off the main thread; Update hands each
/// result to its callback on the main thread.
/// </summary>
public class PingTool : MonoBehaviour
{
    public static PingTool S;

    /// <summary>
    /// A ping with no reply within this many milliseconds has failed.
    /// </summary>
    private const int TIME_OUT = 3000;

    // Finished pings waiting for Update; filled by the worker threads.
    private List<KeyValuePair<Action<int>, int>> _results = new List<KeyValuePair<Action<int>, int>>();

    void Awake()
    {
        S = this;
    }

    /// <summary>
    /// Calls onTime once with the round trip in milliseconds. A failed ping reports int.MaxValue,
    /// so the caller, which keeps the lowest time, never picks that server.
    /// </summary>
    public void CreatePing(string ip, Action<int> onTime)
    {
        Task.Run(() =>
        {
            int time = int.MaxValue;
            try
            {
                using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                {
                    System.Net.NetworkInformation.PingReply reply = ping.Send(ip, TIME_OUT);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        time = (int)reply.RoundtripTime;
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (_results)
            {
                _results.Add(new KeyValuePair<Action<int>, int>(onTime, time));
            }
        });
    }

    void Update()
    {
        List<KeyValuePair<Action<int>, int>> done;
        lock (_results)
        {
            if (_results.Count == 0)
            {
                return;
            }
            done = new List<KeyValuePair<Action<int>, int>>(_results);
            _results.Clear();
        }
        foreach (KeyValuePair<Action<int>, int> item in done)
        {
            item.Key(item.Value);
        }
    }
}
