/*
 * Drives the game's outside services through Play and checks the host's output lines and the
 * events GameAnalytics records. It covers leaderboard sign-in and posts, achievements, analytics
 * and Facebook app links, push notifications, network-change events and session counting. Said
 * searches every line collected since the last clear, so the Lines.Clear calls before a phase keep
 * earlier output from passing later asserts. Restart starts a new Host on the same data folder,
 * which is how values kept in PlayerPrefs between starts are checked.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void TheLeaderboardSignsInPostsTheBestsAndTheSignInIsKeptForTheNextStart()
    {
        using Play play = new Play();
        // Ends a run the same way EndRun does: the player is moved away and the rivals are held,
        // the score is set, and one rival's swing ends the run; four seconds lets the end of the
        // run and the best-score save happen.
        play.Do("wait 1.5", "name Neo").StartRun();
        play.Calm();
        play.Player.score = play.Game.playerScore = 120;
        play.RivalStrikes();
        play.Do("wait 4");
        Assert.Equal(120, play.Save.bestScore);
        // The best score is saved, but nothing is posted before a sign-in.
        Assert.False(play.Said("leaderboard post"));

        // Opening the leaderboard signs in, posts the saved best of 120, shows the board and
        // reports the button press to analytics.
        play.Do("click GameManager.getLeaderboard");
        Assert.True(play.Said("signed in"));
        Assert.True(play.Said("leaderboard post YOUR_SCORE_LEADERBOARD_ID 120"));
        Assert.True(play.Said("leaderboard shown: "));
        Assert.True(play.Said("analytics UI_Button_Leaderboard"));

        // Lines is cleared so the post checked below can only come from this second run.
        play.Lines.Clear();
        play.Do("click GameManager.startGame");
        play.Calm();
        play.Player.score = play.Game.playerScore = 150;
        play.RivalStrikes();
        play.Do("wait 4");
        // Once signed in, the end of a run posts its score without any click; no kill-count post
        // shows up for this run.
        Assert.True(play.Said("leaderboard post YOUR_SCORE_LEADERBOARD_ID 150"));
        Assert.False(play.Said("leaderboard post YOUR_KILL_COUNT_LEADERBOARD_ID"));

        // Progress reported while signed in is logged as a success and is listed at 100 when the
        // achievements are shown.
        SocialPlatformsManager.instance.ReportProgress("first_blood", 100f);
        play.Do("click SocialPlatformsManager.ShowAchievements");
        Assert.True(play.Said("achievements shown: first_blood=100"));
        Assert.True(play.Said("log achivement progress : SUCCESS"));

        // By the time the pause and resume pair has run, the sign-in flag is 1 in PlayerPrefs, and
        // the next start signs in without a click.
        play.Do("pause", "resume");
        Assert.Equal(1, PlayerPrefs.GetInt("Logedin"));
        play.Restart().Do("wait 0.1");
        Assert.True(play.Said("signed in"));
    }

    [Fact]
    public void WithoutSignInNothingIsPostedAndAchievementsAskToSignInFirst()
    {
        using Play play = new Play();
        play.Do("wait 0.5");
        // Before any sign-in, both the highscore and the progress are dropped without output;
        // asking for achievements then signs in first and shows the list.
        SocialPlatformsManager.instance.SendHighscore(500);
        SocialPlatformsManager.instance.ReportProgress("first_blood", 100f);
        Assert.False(play.Said("leaderboard post"));
        Assert.False(play.Said("achievement progress"));
        play.Do("click SocialPlatformsManager.ShowAchievements");
        Assert.True(play.Said("signed in"));
        Assert.True(play.Said("achievements shown"));
    }

    [Fact]
    public void TheRunsEventsReachGameAnalyticsAndFacebookLinksAreFollowed()
    {
        using Play play = new Play();
        // Analytics is initialised and Facebook activated during the start itself, before any
        // command runs.
        Assert.True(GameAnalytics.Initialized);
        Assert.True(play.Said("facebook activate app"));
        play.Do("wait 1.5", "name Neo").StartRun();
        play.Calm();
        play.Game.playerDieTime = 5f;
        play.RivalStrikes();
        play.Do("wait 4");
        // A run ended at 5 seconds with a score of 0 reports these button, orientation and score
        // events; the two timing events carry changing values, so only their prefixes are checked.
        foreach (string e in new[] { "UI_Button_play", "UI_Button_play_classic_mode", "UI_Orientation_Landscape", "GD_Kills 0", "GD_Score_classic_mode 0" })
            Assert.Contains(e, GameAnalytics.Events);
        Assert.Contains(GameAnalytics.Events, e => e.StartsWith("GD_playSessionTime "));
        Assert.Contains(GameAnalytics.Events, e => e.StartsWith("GD_BestSurviveTime "));

        // With an app-link URL set, a pause and resume activates Facebook again and reports the
        // deep link and its callback.
        Assert.DoesNotContain("FromDeepLink", GameAnalytics.Events);
        Facebook.Unity.FB.AppLinkUrl = "https://example.com/arena?from=friend";
        play.Lines.Clear();
        play.Do("pause", "resume");
        Assert.True(play.Said("facebook activate app"));
        Assert.Contains("FromDeepLink", GameAnalytics.Events);
        Assert.Contains("GetLinkCallback", GameAnalytics.Events);

        // LogEvent on the FacebookAnalytic component writes the event name and its value to the
        // host output.
        play.Host.Find<FacebookAnalytic>().First().LogEvent("level_up", 2f);
        Assert.True(play.Said("facebook event level_up 2"));
    }

    [Fact]
    public void APushReachesTheReceivedHandlerAndOpeningItSendsTheEvent()
    {
        using Play play = new Play();
        // On this first start the push reaches no handler; with PlayCount 2 stored, the next start
        // logs the push setup with its app id.
        play.Do("notify Early");
        Assert.False(play.Said("HandleNotificationReceived"));
        PlayerPrefs.SetInt("PlayCount", 2);
        play.Restart().Do("wait 0.1");
        Assert.True(play.Said("push init YOUR_ONESIGNAL_APP_ID"));

        play.Do("notify Hello");
        Assert.True(play.Said("log GameControllerExample:HandleNotificationReceived: Hello"));
        Assert.True(play.Said("additionalData: {\"source\":\"host\"}"));
        Assert.DoesNotContain("ApplicationOpenedWithNotification", GameAnalytics.Events);

        // A push that arrives while paused counts as the app being opened from it, which sends the
        // opened event after the resume.
        play.Do("pause", "notify Tap me", "resume");
        Assert.Contains("ApplicationOpenedWithNotification", GameAnalytics.Events);

        // With the permission prompt marked as shown, a fresh start still handles an incoming
        // push.
        PlayerPrefs.SetInt("IsNotificationPermissionShown", 1);
        play.Restart().Do("wait 0.1", "notify Again");
        Assert.True(play.Said("log GameControllerExample:HandleNotificationReceived: Again"));
    }

    [Fact]
    public void ANetworkChangeIsRaisedOnceAndTheTryButtonsFollowIt()
    {
        using Play play = new Play();
        play.Do("wait 1.5");
        // Counts how often the static network event is raised; every change of state raises it
        // once.
        int raised = 0;
        GameManager.OnMobileNetworkChanged += online => raised++;
        SkinController curl = play.Game.skinsList.Find(s => s.skinName == "curl");
        Assert.True(curl.tryButton.activeSelf);

        // Going offline raises the event once and hides the try buttons of curl and jazz; going
        // back online raises it a second time and shows curl's button again.
        play.Do("network off", "wait 1");
        Assert.Equal(1, raised);
        Assert.False(play.Game.hasInternetConnection);
        Assert.False(curl.tryButton.activeSelf);
        Assert.False(play.Game.skinsList.Find(s => s.skinName == "jazz").tryButton.activeSelf);

        play.Do("network on", "wait 1");
        Assert.Equal(2, raised);
        Assert.True(curl.tryButton.activeSelf);
    }

    [Fact]
    public void EachStartCountsASession()
    {
        using Play play = new Play();
        // SessionCount grows by one on each start, and its value is also stored in PlayerPrefs,
        // which is how it carries over to the restart.
        play.Do("wait 0.1");
        Assert.Equal(1, Utils.instance.SessionCount);
        play.Restart().Do("wait 0.1");
        Assert.Equal(2, Utils.instance.SessionCount);
        Assert.Equal(2, PlayerPrefs.GetInt("SessionCount"));
    }
}
