// Stand-in for the Umeng analytics SDK: each call is recorded in order, with its argument, where the
// host and the tests read them. Nothing is sent anywhere.
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> events = new List<string>();
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => events.Add("StartWithAppKeyAndChannelId " + channelId);
        public static void onPause() => events.Add("onPause");
        public static void onResume() => events.Add("onResume");
        public static void onKillProcess() => events.Add("onKillProcess");
    }

    public static class GA
    {
        public static void StartLevel(string level) => Analytics.events.Add("StartLevel " + level);
        public static void FinishLevel(string level) => Analytics.events.Add("FinishLevel " + level);
        public static void FailLevel(string level) => Analytics.events.Add("FailLevel " + level);
    }
}
