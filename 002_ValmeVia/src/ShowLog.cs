/*
 * On-screen log viewer that listens to Unity's log event between Start and OnDestroy and records
 * each message. For errors and exceptions, it pushes text into a static list that OnGUI draws in
 * red, newest on top.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Log查看器，冒泡显示Log消息，用于手机查看日志
/// </summary>
public class ShowLog : MonoBehaviour
{
    static List<string> mLines = new List<string>();
    void Start()
    {
        Application.logMessageReceived += HandleLog;
    }
    void OnDestroy()
    {
        Application.logMessageReceived -= HandleLog;
    }
    void OnApplicationPause(bool pause) {
        Debug.Log("--OnApplicationPause--"+pause);
    }
    void _Update()
    {
    }

    static List<string> mWriteTxt = new List<string>();

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        mWriteTxt.Add(logString);
        if(type == LogType.Error || type == LogType.Exception)
        {
            // The stack trace is added before the message, so the message appears above it when
            // drawn; messages containing either fixed marker skip the trace.
            if(!logString.Contains(" ai等级:")&&!logString.Contains(" 玩家等级:")) Log(stackTrace);
            Log(logString);
        }
    }
    public static void Log(params object[] objs)
    {
        string text = string.Empty;
        for (int i = 0; i < objs.Length; i++)
        {
            if (i == 0)
                text += objs[i].ToString();
            else
                text += ", " + objs[i].ToString();
        }
        if (!Application.isPlaying) return;
        // Checking before adding caps the list at 21 lines by dropping the oldest.
        if (mLines.Count > 20)
            mLines.RemoveAt(0);
        mLines.Add(text);
    }
    void OnGUI(){
        GUI.color = Color.red;
        for(int i = mLines.Count - 1;i >= 0;i--){
            GUILayout.Label(mLines[i]);
        }
    }
}
