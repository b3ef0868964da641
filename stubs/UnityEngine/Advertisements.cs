// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; a shown ad finishes, told next frame; only a
// test's call makes one fail.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool s_Initialized;
        static bool s_FailNext;

        public static bool isSupported { get { return true; } }

        public static void Initialize(string gameId, bool testMode)
        {
            s_Initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return s_Initialized;
        }

        // For tests only (the start and the game never call it): the next ad shown fails instead of finishing.
        public static void FailNextShowForTest()
        {
            s_FailNext = true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = s_Initialized && !s_FailNext ? ShowResult.Finished : ShowResult.Failed;
            s_FailNext = false;
            Host.AddOperation(new AsyncOperation
            {
                m_Step = op =>
                {
                    Host.servicesSeen.Add("ad: rewarded " + placementId + " " + result.ToString().ToLowerInvariant());
                    if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
                    return true;
                }
            });
        }
    }
}
