// Stand-in for the Prime31 Twitter plugin and the Twitter service behind it. Statuses are kept in
// memory, and the user who logs in is the one in the setting TWITTER_USER. Every event is raised
// inside the call that causes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
    public static class TwitterManager
    {
        public static Action twitterInitializedEvent;
        public static Action<string> loginSucceededEvent;
        public static Action<string> loginFailedEvent;
        public static Action<object> requestDidFinishEvent;
        public static Action<string> requestDidFailEvent;
    }

    public static class TwitterAndroid
    {
        private static string user;

        /// <summary>Newest first.</summary>
        private static readonly List<Dictionary<string, object>> statuses = new List<Dictionary<string, object>>();

        /// <summary>
        /// The keys and callback scheme are ignored in this stub, while the real plugin needs them
        /// to sign its requests to Twitter.
        /// </summary>
        public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
        {
        }

        public static bool isLoggedIn()
        {
            return user != null;
        }

        public static void showLoginDialog(bool useExternalBrowserForAuth)
        {
            string name = Environment.GetEnvironmentVariable("TWITTER_USER");
            if (string.IsNullOrEmpty(name))
            {
                Raise(TwitterManager.loginFailedEvent, "no user logged in (TWITTER_USER is not set)");
                return;
            }
            user = name;
            Raise(TwitterManager.loginSucceededEvent, name);
        }

        public static void logout()
        {
            user = null;
        }

        public static void postStatusUpdate(string status)
        {
            postStatusUpdate(status, null);
        }

        public static void postStatusUpdate(string status, byte[] image)
        {
            if (user == null || string.IsNullOrEmpty(status))
            {
                Raise(TwitterManager.requestDidFailEvent, user == null ? "not logged in" : "a status needs a text");
                return;
            }

            Dictionary<string, object> posted = new Dictionary<string, object> { { "text", status }, { "user", user } };
            if (image != null)
            {
                posted["image_bytes"] = image.Length;
            }
            statuses.Insert(0, posted);
            Raise(TwitterManager.requestDidFinishEvent, posted);
        }

        /// <summary>Serves the home timeline, all statuses, and the user timeline, the user's own.</summary>
        public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
        {
            JsonArray result = new JsonArray();
            if (user != null && path == "/1.1/statuses/home_timeline.json")
            {
                result.AddRange(statuses);
            }
            else if (user != null && path == "/1.1/statuses/user_timeline.json")
            {
                result.AddRange(statuses.Where(x => (string)x["user"] == user));
            }
            else
            {
                Raise(TwitterManager.requestDidFailEvent, user == null ? "not logged in" : "unknown request " + path);
                return;
            }
            Raise(TwitterManager.requestDidFinishEvent, result);
        }

        private static void Raise<T>(Action<T> handler, T value)
        {
            if (handler != null)
            {
                handler(value);
            }
        }
    }

    /// <summary>A JSON array; its text is indented, one field a line.</summary>
    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return Utils.ToJson(this);
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(ToJson(obj));
        }

        internal static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, new JsonSerializerOptions { WriteIndented = true });
        }
    }
}
