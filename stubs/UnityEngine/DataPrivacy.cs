// Stand-in for Unity's analytics data-privacy service. The privacy page's address comes from the
// setting DATA_PRIVACY_URL, and the user's opt-out from DATA_PRIVACY_OPT_OUT ("true" or not).
using System;

namespace UnityEngine.Analytics
{
    public static class DataPrivacy
    {
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure)
        {
            string url = Environment.GetEnvironmentVariable("DATA_PRIVACY_URL");
            if (string.IsNullOrEmpty(url))
            {
                failure("the service gave no address (DATA_PRIVACY_URL is not set)");
            }
            else
            {
                success(url);
            }
        }

        public static void FetchOptOutStatus(Action<bool> optOutAction)
        {
            bool optOut = Environment.GetEnvironmentVariable("DATA_PRIVACY_OPT_OUT") == "true";
            Debug.Log(string.Format("Data privacy opt-out status: {0}", optOut));
            if (optOutAction != null)
            {
                optOutAction(optOut);
            }
        }
    }
}
