// Stand-in for Unity's runtime services: the clock, the log, Application, coroutine yields, Input, Screen.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Host drives the clock, mouse state and asynchronous operations through internal fields; the
    /// rest gives fixed answers for a Linux player.
    /// </summary>
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        internal static float s_Delta;
        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float deltaTime { get { return s_Delta; } }
        public static float fixedDeltaTime { get { return Host.frameTime; } }
        /// <summary>
        /// Same value as unscaledTime, where Unity's keeps advancing within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static int frameCount { get; internal set; }
    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static Logger logger { get; } = new Logger();

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogException(Exception exception)
        {
            if (logger.logEnabled) Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }

        static void Write(object message, LogType type)
        {
            if (logger.logEnabled) Application.Report(message == null ? "Null" : message.ToString(), Environment.StackTrace, type);
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        /// <summary>
        /// These four are fixed here, not read from the device or build.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0.0"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string persistentDataPath { get { return Host.dataPath; } }
        // The URLs the game asked to open; the host shows them.
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        // Run once a frame by the host until it reports done.
        internal Func<AsyncOperation, bool> m_Step;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_YieldFrame, m_Tick;
        internal bool m_Done;
    }

    public enum KeyCode { A = 97 }

    public static partial class Input
    {
        internal static bool s_Mouse, s_PrevMouse, s_NextMouse;
        internal static Vector3 s_MousePosition;
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        /// <summary>
        /// Only button 0 is tracked; others always read as up, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Mouse && !s_PrevMouse; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Mouse && s_PrevMouse; }
        // The host has no keyboard.
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fixed fields, where Unity's are read-only display properties.
        /// </summary>
        public static int width = 1334;
        public static int height = 750;
    }
}
