/*
 * Tests posting and timeline reading on SheTwitterAndroid, with TWITTER_USER set and each test
 * starting logged out after Initialize. Post records which of its callbacks ran. HomeTimeline
 * returns whatever its callback received, which is only set if that callback runs before the call
 * returns.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class TwitterTests : IDisposable
{
    readonly SheTwitterAndroid twitter = new SheTwitterAndroid();
    readonly List<string> said = new List<string>();

    public TwitterTests()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("TWITTER_USER", "sam");
        twitter.Initialize();
        twitter.Logout();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("TWITTER_USER", null);
    }

    void Post(string text)
    {
        twitter.Post(text, result => said.Add("posted " + text), () => said.Add("failed " + text));
    }

    string[] HomeTimeline()
    {
        string[] posts = null;
        twitter.GetHomeTimelinePosts(x => posts = x);
        return posts;
    }

    [Fact]
    public void PostsComeBackFromTheTimelinesNewestFirst()
    {
        twitter.Login(() => said.Add("login"), () => said.Add("login failed"));
        Post("first");
        Post("second");
        // An empty text is refused through the failure callback.
        Post(string.Empty);
        Assert.Equal(new[] { "login", "posted first", "posted second", "failed " }, said);

        // The home timeline lists the newest first, so the two posts come back reversed.
        Assert.Equal(new[] { "second", "first" }, HomeTimeline()[0..2]);
        string[] userPosts = null;
        twitter.GetUserTimelinePosts(x => userPosts = x);
        Assert.Equal("second", userPosts[0]);
    }

    [Fact]
    public void LoginFailsWithoutAUser()
    {
        Environment.SetEnvironmentVariable("TWITTER_USER", null);
        twitter.Login(() => said.Add("login"), () => said.Add("login failed"));
        Assert.Equal(new[] { "login failed" }, said);
    }

    [Fact]
    public void PostIsDroppedWhileLoggedOutOrWhileARequestIsInFlight()
    {
        Post("logged out");
        Assert.True(twitter.IsLoggedIn);
        Assert.Empty(said);

        // The outer success callback posts again while the outer request is still open; that inner
        // post is dropped, so said stays empty.
        twitter.Post("outer", result => Post("inner"), () => { });
        Assert.Equal("outer", HomeTimeline()[0]);
        Assert.Empty(said);
        Assert.DoesNotContain("logged out", HomeTimeline());
    }

    [Fact]
    public void PostIsDroppedWhileATimelineRequestIsPending()
    {
        twitter.Login(() => { }, () => { });
        Post("first");
        Action<object> deliver = Prime31.TwitterManager.requestDidFinishEvent;
        object pending = null;
        // Holds back the first result so the timeline request stays pending while the second post
        // is tried; delivering it afterwards completes the timeline.
        Prime31.TwitterManager.requestDidFinishEvent = result => pending = pending ?? result;
        string[] posts = null;
        twitter.GetHomeTimelinePosts(x => posts = x);
        Post("second");
        Prime31.TwitterManager.requestDidFinishEvent = deliver;
        deliver(pending);

        Assert.Equal(new[] { "posted first" }, said);
        Assert.Equal("first", posts[0]);
    }

    [Fact]
    public void TimelineKeepsTenTexts()
    {
        twitter.Login(() => { }, () => { });
        for (int i = 0; i < 12; i++)
        {
            Post("post " + i);
        }
        // Twelve posts leave only the ten newest, with post 11 first.
        Assert.Equal(10, HomeTimeline().Length);
        Assert.Equal("post 11", HomeTimeline()[0]);
    }
}
