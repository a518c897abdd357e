/*
 * Puts Twitter login, posting and timeline reads behind one abstract class, with an Android
 * version built on the TwitterAndroid plugin and a version that does nothing. The Android version
 * must be initialized first, which subscribes its handlers to the TwitterManager events. Each call
 * stores its callbacks in shared fields that those handlers invoke, so a newer call replaces the
 * callbacks of an older one. The doingRequest flag allows only one post or timeline request at a
 * time. It is cleared when the plugin reports that the request finished or failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Prime31;

public abstract class SheTwitterAbstract
{
    #region Keys

    protected const string CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
    protected const string CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";

    #endregion

    public abstract bool IsLoggedIn { get; }

    public abstract void Initialize();

    public abstract void StartListening();
    public abstract void StopListening();

    public abstract void Login(Action onFinish, Action onFail);
    public abstract void Logout();

    public abstract void GetHomeTimelinePosts(Action<string[]> result);
    public abstract void GetUserTimelinePosts(Action<string[]> result);

    public abstract void Post(string message, Action<object> onFinish, Action onFail);
    public abstract void Post(string message, Action<object> onFinish, Action onFail, string pathToImage);
}

public class SheTwitterAndroid : SheTwitterAbstract
{
    /// <summary>
    /// Prevents subscribing twice, which would run each handler twice per event.
    /// </summary>
    private bool listening;

    private bool doingRequest;

    private string _currentUserScreenName;
    private string currentUserScreenName
    {
        get
        {
            if ( string.IsNullOrEmpty(_currentUserScreenName) )
            {
                if (IsLoggedIn)
                {
                    _currentUserScreenName = string.Empty;
                }
                else
                {
                    _currentUserScreenName = string.Empty;
                }
                    
            }

            return _currentUserScreenName;
        }

        set
        {
            _currentUserScreenName = value;
        }
    }

    public override bool IsLoggedIn
    {
        get
        {
            // In the editor the plugin is not queried and the user counts as logged in.
            if (Application.isEditor)
            {
                return true;
            }
            return TwitterAndroid.isLoggedIn();
        }
    }

    public Action onTwitterInitializedEvent;
    public Action onLoginSucceeded;
    public Action onLoginFailed;
    public Action<object> onRequestDidFinishEvent;
    public Action onRequestDidFailEvent;

    public SheTwitterAndroid()
    {
        if (Application.platform != RuntimePlatform.Android) return;

    }

    public override void Initialize()
    {
        TwitterAndroid.init(CONSUMER_KEY, CONSUMER_SECRET, "twitterplugin");
        StartListening();
    }

    #region Listeners

    public override void StartListening()
    {
        if (listening) return;

        TwitterManager.twitterInitializedEvent += OnTwitterInitializedEvent;
        TwitterManager.loginSucceededEvent += OnLoginSucceeded;
        TwitterManager.loginFailedEvent += OnLoginFailed;
        TwitterManager.requestDidFinishEvent += OnRequestDidFinishEvent;
        TwitterManager.requestDidFailEvent += OnRequestDidFailEvent;

        listening = true;
    }

    public override void StopListening()
    {
        if (!listening) return;

        TwitterManager.twitterInitializedEvent -= OnTwitterInitializedEvent;
        TwitterManager.loginSucceededEvent -= OnLoginSucceeded;
        TwitterManager.loginFailedEvent -= OnLoginFailed;
        TwitterManager.requestDidFinishEvent -= OnRequestDidFinishEvent;
        TwitterManager.requestDidFailEvent -= OnRequestDidFailEvent;

        listening = false;
    }

    #endregion

    public override void Login(Action onFinish, Action onFail)
    {
        // Does nothing when already logged in, so neither callback runs. Otherwise the outcome
        // arrives through OnLoginSucceeded or OnLoginFailed.
        if (!IsLoggedIn)
        {
            onLoginSucceeded = onFinish;
            onLoginFailed = onFail;

            TwitterAndroid.showLoginDialog(false);
        }
    }

    public override void Logout()
    {
        if (IsLoggedIn)
        {
            TwitterAndroid.logout();
        }
    }

    public override void Post(string message, Action<object> onFinish, Action onFail)
    {
        // A post made while another request is running, or while logged out, is dropped. In the
        // logged-out case PostOrLogin opens the login dialog, and the caller must post again
        // afterwards.
        if (doingRequest) return;

        if (PostOrLogin())
        {
            this.onRequestDidFinishEvent = onFinish;
            this.onRequestDidFailEvent = onFail;

            doingRequest = true;

            TwitterAndroid.postStatusUpdate(message);
        }
    }

    public override void Post(string message, Action<object> onFinish, Action onFail, string pathToImage)
    {
        if (doingRequest) return;

        if (PostOrLogin())
        {
            this.onRequestDidFinishEvent = onFinish;
            this.onRequestDidFailEvent = onFail;

            // The file is read before doingRequest is set, so an exception from reading it leaves
            // the flag clear.
            byte[] imageData = File.ReadAllBytes(pathToImage);

            doingRequest = true;
            TwitterAndroid.postStatusUpdate(message, imageData);
        }
    }

    #region Get

    public override void GetHomeTimelinePosts(Action<string[]> result)
    {
        // When a request is already running or the user is logged out, result is never called.
        if (doingRequest || !IsLoggedIn) return;

        this.onRequestDidFinishEvent = (obj) => { result(OnGetHomeTimelinePosts(obj)); };
        this.onRequestDidFailEvent = OnGetHomeTimelinePostsFailed;

        doingRequest = true;
        performRequest("get", "/1.1/statuses/home_timeline.json", null);
    }

    public override void GetUserTimelinePosts(Action<string[]> result)
    {
        if (doingRequest || !IsLoggedIn) return;

        // Uses the same parser as the home timeline. The screen_name parameter is the name stored
        // by OnLoginSucceeded, or empty if none was stored.
        this.onRequestDidFinishEvent = (obj) => { result(OnGetHomeTimelinePosts(obj)); };
        this.onRequestDidFailEvent = OnGetHomeTimelinePostsFailed;

        var postParams = new Dictionary<string, string>(1);
        postParams.Add("screen_name", currentUserScreenName);

        doingRequest = true;
        performRequest("get", "/1.1/statuses/user_timeline.json", postParams);
    }

    #endregion

    /// <summary>
    /// Passes straight through to the plugin. parameters may be null, as in the home timeline call.
    /// </summary>
    public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
    {
        TwitterAndroid.performRequest(methodType, path, parameters);
    }

    /// <summary>
    /// Expects a JsonArray and works on its text form line by line. It keeps lines that contain the
    /// text-key marker and takes what lies between the last occurrence of that marker and the
    /// line's last quote, stopping after 10 results. Example: a line reading "text": "hi there",
    /// yields hi there. Splitting on each newline character can leave empty entries, and these
    /// simply fail the check.
    /// </summary>
    private string[] OnGetHomeTimelinePosts(object obj)
    {
        JsonArray jsonObj = obj as JsonArray;

        string tweets = jsonObj.ToString();
        string[] splitTweets = tweets.Split(System.Environment.NewLine.ToCharArray());

        List<string> returnString = new List<string>();
        const int NUMBER_OF_PREVIOUS_POSTS = 10;

        for (int i = 0; i < splitTweets.Length && returnString.Count < NUMBER_OF_PREVIOUS_POSTS; ++i)
        {
            const string searchWord = "\"text\": \"";
            if (splitTweets[i].Contains(searchWord))
            { 
                int firstIndex = splitTweets[i].LastIndexOf(searchWord) + searchWord.Length;
                int lastIndex = splitTweets[i].LastIndexOf("\"") - firstIndex;

                returnString.Add(splitTweets[i].Substring(firstIndex, lastIndex));
            }
        }

        return returnString.ToArray();
    }

    private void OnGetHomeTimelinePostsFailed()
    {
        // do nothing
    }

    /// <summary>
    /// Returns true only if already logged in. Otherwise it starts a login with empty callbacks,
    /// which replace any stored login callbacks.
    /// </summary>
    private bool PostOrLogin()
    {
        if (IsLoggedIn) return true;

        // If user is not logged in, log in
        Login(() => { }, () => { });
        return false;
    }

    #region Listener Functions
    void OnTwitterInitializedEvent()
    {
        if (onTwitterInitializedEvent != null)
        {
            onTwitterInitializedEvent();
        }
    }

    void OnLoginSucceeded(string username)
    {
        currentUserScreenName = username;

        if ( onLoginSucceeded != null )
        {
            onLoginSucceeded();
        }
    }

    void OnLoginFailed(string error)
    {
        if ( onLoginFailed != null)
        {
            onLoginFailed();
        }
    }

    /// <summary>
    /// doingRequest is cleared after the callback, so the next request is accepted.
    /// </summary>
    void OnRequestDidFailEvent(string error)
    {
        if ( onRequestDidFailEvent != null )
        {
            onRequestDidFailEvent();
        }

        doingRequest = false;
    }

    void OnRequestDidFinishEvent(object result)
    {
        if (result == null) return;

        Utils.logObject(result);

        if ( onRequestDidFinishEvent != null )
        {
            onRequestDidFinishEvent(result);
        }

        // Cleared only after the callback returns, so a callback that starts a new request is
        // turned away by the doingRequest check.
        doingRequest = false;
    }

    #endregion
}

/// <summary>
/// Implements every member as doing nothing and reports the user as logged in, so callers'
/// callbacks never run.
/// </summary>
public class SheTwitterDefault : SheTwitterAbstract
{
    public const int NUMBER_OF_PREVIOUS_POSTS = 10;

    public override bool IsLoggedIn { get { return true; } }

    public SheTwitterDefault() { }
    public override void Initialize() { }

    public override void StartListening() { }
    public override void StopListening() { }

    public override void Login(Action onFinish, Action onFail) { }
    public override void Logout() { }

    public override void Post(string message, Action<object> onFinish, Action onFail) { }
    public override void Post(string message, Action<object> onFinish, Action onFail, string pathToImage) { }

    public override void GetHomeTimelinePosts(Action<string[]> result) { }
    public override void GetUserTimelinePosts(Action<string[]> result) { }
}
