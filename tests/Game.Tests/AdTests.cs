/*
 * Exercises the revive offer and the ad flow through scripted sessions. Each test starts a session
 * and sends text commands such as waits, clicks and ad toggles. It then ends a run with a chosen
 * score and time, and checks which popup or screen is active and which lines the session recorded.
 * Every assertion reads the state left by the commands just before it, so the order of steps
 * matters. Per these assertions, a run ending at 600 or more points can offer the revive popup,
 * and a run ending at 499 cannot.
 */
using UnityEngine;
using Xunit;

public class AdTests
{
    [Fact]
    public void AWatchedAdRevivesTheRunWithItsStatsAndARevivedRunOffersNoSecondRevive()
    {
        using Play play = Play.Running();
        play.Do("ads off", "wait 0.1", "ads on", "wait 0.1");
        play.RivalInReach();
        play.Do("attack", "wait 1");
        // The sword size is captured after the kill, so the revive can be checked to restore
        // exactly this size rather than a starting size.
        float sword = play.Player.swordSize;
        // Ending at 600 points and 12 seconds passes the revive threshold, so the popup replaces
        // the dead scene and echoes the score and the single kill.
        play.EndRun(600, 12f);
        Assert.True(play.Game.getPreviousLevelPopup.activeSelf);
        Assert.Equal("600", play.Game.reviveScoreText.text);
        Assert.Equal("1", play.Game.reviveKillText.text);
        Assert.False(play.Game.deadScene.activeSelf);

        // Watching the ad brings the player back with score, kill count and sword carried over,
        // and the die time can only stay at 12 or grow.
        play.Do("click GameManager.ShowIncentivizedAd", "wait 0.1");
        Assert.True(play.Player.gameObject.activeSelf);
        Assert.False(play.Game.getPreviousLevelPopup.activeSelf);
        Assert.Equal(600, play.Game.playerScore);
        Assert.Equal(600, play.Player.score);
        Assert.Equal(1, play.Game.playerKillCount);
        Assert.True(play.Game.playerDieTime >= 12f);
        Assert.Equal(sword, play.Player.swordSize);

        // A second ending in the same run does not offer the revive again and goes straight to the
        // dead scene.
        play.EndRun(700, 14f);
        Assert.False(play.Game.getPreviousLevelPopup.activeSelf);
        Assert.True(play.Game.deadScene.activeSelf);
    }

    [Fact]
    public void ARunUnderFiveHundredOffersNoRevive()
    {
        using Play play = Play.Running();
        // 499 sits one point under the 600 used elsewhere and pins the low side of the boundary.
        play.EndRun(499);
        Assert.False(play.Game.getPreviousLevelPopup.activeSelf);
        Assert.True(play.Game.deadScene.activeSelf);
    }

    [Fact]
    public void RefusingTheReviveOrAnUnfinishedAdGoesToTheDeadScreenWithoutAnInterstitial()
    {
        using Play play = Play.Running();
        play.EndRun(600, 40f);
        play.Do("click GameManager.CloseGetPreviousLevelPopup", "wait 1.5");
        Assert.True(play.Said("ad interstitial"));
        Assert.False(play.Game.getPreviousLevelPopup.activeSelf);
        Assert.True(play.Game.deadScene.activeSelf);

        // Clearing the recorded lines keeps earlier output from satisfying the Said checks that
        // follow.
        play.Lines.Clear();
        play.Do("click GameManager.startGame");
        // Of the two restarted runs ending at 600, only the second offers the revive, so the offer
        // is not made on every qualifying run.
        play.EndRun(600, 40f);
        Assert.False(play.Game.getPreviousLevelPopup.activeSelf);
        play.Do("click GameManager.startGame");
        play.EndRun(600, 40f);
        Assert.True(play.Game.getPreviousLevelPopup.activeSelf);
        play.Lines.Clear();
        // With no ads available the revive click cannot finish an ad: the player stays inactive,
        // the dead scene shows and no interstitial line is logged.
        FyberPlugin.AdNetwork.HasAds = false;
        play.Do("click GameManager.ShowIncentivizedAd", "wait 1.5");
        Assert.False(play.Said("ad interstitial"));
        Assert.False(play.Player.gameObject.activeSelf);
        Assert.True(play.Game.deadScene.activeSelf);
    }

    [Fact]
    public void ALongRunEndsWithAnInterstitialThatMayAskForNotificationsFromTheThirdPlay()
    {
        using Play play = Play.Running();
        // A 31-second run ends with an interstitial on the first play, while the notification
        // prompt has not started yet.
        play.EndRun(100, 31f);
        Assert.True(play.Said("ad interstitial interstitial shown"));
        Assert.False(play.Said("push init"));
        // Runs two and three repeat the same ending; by the third play the push prompt has started
        // and its shown flag is stored as 1.
        for (int run = 2; run <= 3; run++)
        {
            play.Do("click GameManager.startGame");
            play.EndRun(100, 31f);
        }
        Assert.True(play.Said("push init"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsNotificationPermissionShown"));
    }

    [Fact]
    public void InPortraitTheBannerHidesTheTitleAndSlidesTheScoreboardDownAndARemovedAdClosesTheRevive()
    {
        using Play play = new Play();
        // Portrait is chosen in settings before the run, so the banner layout applies from the
        // start.
        play.Do("wait 1.5", "click GameManager.getSettingsScene", "rotate portrait", "wait 0.1", "click GameManager.closeSettingsScene").StartRun();
        play.Do("wait 1");
        Assert.True(play.Said("ad banner banner shown"));
        Assert.False(play.Game.portraitDeadSceneTitle.activeSelf);
        // A non-positive y shows the second scoreboard moved down to make room for the banner.
        Assert.True(play.Game.scoreboard2.GetComponent<RectTransform>().anchoredPosition.y <= 0);

        play.EndRun(600);
        Assert.True(play.Game.getPreviousLevelPopup.activeSelf);
        // Turning ads off while the revive popup is open closes the popup within a second.
        play.Do("ads off", "wait 1");
        Assert.False(play.Game.getPreviousLevelPopup.activeSelf);
    }
}
