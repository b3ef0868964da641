// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; a shown ad finishes, told next frame.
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

        public static bool isSupported { get { return true; } }

        public static void Initialize(string gameId, bool testMode)
        {
            s_Initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return s_Initialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            // The result is Finished whenever Initialize has run, whatever the placement, and
            // never Skipped; Unity Ads reports the player's real outcome.
            ShowResult result = s_Initialized ? ShowResult.Finished : ShowResult.Failed;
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
