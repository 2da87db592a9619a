// Stand-in for Unity Ads (not the SDK): no network here, so no video is ever ready until the host
// says what the next one does; Show then hands that result to the callback.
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
        /// <summary>What the next video does; null while none is ready. Set by the host.</summary>
        public static ShowResult? nextResult;

        public static bool IsReady(string placementId) { return nextResult != null; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (nextResult == null) return;
            ShowResult result = nextResult.Value;
            nextResult = null;
            Engine.Out.WriteLine("Ad " + placementId + ": " + result);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
