/*
 * Checks the skins screen and skin unlocking from end to end, starting from Play.Played so the
 * menus open on the dead screen. Each test sets save values through SaveManager or PlayerPrefs,
 * then restarts or plays a run so the game reads them. It then drives the screen's buttons with
 * click commands and inspects skin tiles found by name through Tile. A run is ended by having one
 * rival strike the player and waiting four seconds for the end-of-run screens. The ad-skin test
 * controls time by writing past timestamps under each skin's ad-time key.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SkinTests
{
    /// <summary>
    /// Searches only the first skins list; Find returns null when no tile has the name, so a
    /// misspelt name fails the test with a null reference.
    /// </summary>
    static SkinController Tile(Play play, string skin) { return play.Game.skinsList.Find(s => s.skinName == skin); }

    [Fact]
    public void TheSkinsScreenEquipsAnUnlockedSkinForTheNextRun()
    {
        using Play play = Play.Played();
        // The unlock and the added kills show up only after a restart, which puts the new marker
        // on the skins button; opening the screen clears the marker, and the last restart checks
        // that it stays cleared.
        SaveManager.Instance.SetSkinStatus("curl", false);
        SaveManager.Instance.AddTotalKillCount(12);
        play.Restart().Do("wait 1.5");
        Assert.True(play.Game.skinsButtonNewIcon.activeSelf);

        play.Do("click GameManager.getSkinsScene", "wait 0.2");
        Assert.True(play.Game.skinsScene.activeSelf);
        Assert.False(play.Game.deadScene.activeSelf);
        Assert.False(play.Game.skinsButtonNewIcon.activeSelf);
        SkinController spike = Tile(play, "spike");
        Assert.True(spike.lockedPanel.activeSelf);

        // Equipping curl saves the choice, moves the equipped mark in both tile lists and switches
        // the button's preview skin; closing the screen goes back to the dead screen.
        play.Do("click SkinController.curl.equipSkin", "click GameManager.closeSkinsScene", "wait 0.2");
        Assert.Equal("curl", play.Save.equippedSkinName);
        Assert.True(Tile(play, "curl").equippedArea.activeSelf);
        Assert.False(Tile(play, "jazz").equippedArea.activeSelf);
        Assert.False(play.Game.skinsList2.Find(s => s.skinName == "jazz").equippedArea.activeSelf);
        Assert.Equal("curl", play.Game.skinButtonAnimation.Skeleton.SkinName);
        Assert.True(play.Game.deadScene.activeSelf);

        // The next run's player takes curl's skin name, sword sprite and colour.
        play.Do("click GameManager.startGame");
        Assert.Equal("curl", play.Player.equippedSkin.skinName);
        Assert.Same(Tile(play, "curl").swordSprite, play.Player.swordSprite.sprite);
        Assert.Equal(Tile(play, "curl").skinColor, play.Player.ninjaColor);

        play.Restart().Do("wait 1.5");
        Assert.False(play.Game.skinsButtonNewIcon.activeSelf);
    }

    [Fact]
    public void ALockedTileShowsItsProgressAndSocialAndAdTilesRunTheirAction()
    {
        using Play play = Play.Played();
        // With 12 kills saved, the locked curl tile shows its progress toward 50.
        SaveManager.Instance.AddTotalKillCount(12);
        play.Do("click GameManager.getSkinsScene", "wait 0.2");
        SkinController curl = Tile(play, "curl");
        Assert.True(curl.lockedPanel.activeSelf);
        Assert.Equal("12 / 50", curl.progressText.text);
        Assert.True(Tile(play, "moose").facebookButton.activeSelf);

        // moose's action opens the Facebook page link and unlocks the skin within two seconds;
        // santa's action opens the ad panel at 0 of 3 watches.
        play.Do("click SkinController.moose.doSkinAction", "wait 2");
        Assert.True(play.Said("open URL fb://page/"));
        Assert.False(Tile(play, "moose").isLocked);
        play.Do("click SkinController.santa.doSkinAction");
        Assert.True(play.Game.watchSkinAdPanel.activeSelf);
        Assert.Equal("(0/3)", play.Game.skinAdWatchCountText.text);
    }

    [Fact]
    public void SkinsWhoseConditionTheSavesMeetUnlockAfterARunOneScreenAtATime()
    {
        using Play play = Play.Played();
        // These saved values meet the conditions of several skins, yet one end of a run shows a
        // single unlock screen. Each close unlocks the next skin and shows it, and quitting keeps
        // the rest for the next start.
        SaveManager.Instance.AddTotalKillCount(50);
        SaveManager.Instance.SetBestKill(3);
        SaveManager.Instance.SetBestKillClassic(5);
        play.Do("click GameManager.startGame", "wait 1");
        play.RivalStrikes();
        play.Do("wait 4");
        Assert.True(play.Game.skinUnlockedScreen.activeSelf);
        Assert.False(Tile(play, "curl").isLocked);
        Assert.False(play.Save.skinsStatus.Find(s => s.name == "curl").isLocked);
        Assert.True(Tile(play, "spike").isLocked);

        play.Do("click GameManager.closeSkinUnlockedScreen", "wait 0.1");
        Assert.False(Tile(play, "spike").isLocked);
        Assert.True(play.Game.skinUnlockedScreen.activeSelf);

        // Quit with a screen open: the next start shows the pending one.
        play.Restart().Do("wait 1.5");
        Assert.True(play.Game.skinUnlockedScreen.activeSelf);
        Assert.False(Tile(play, "squint").isLocked);
        play.Do("click GameManager.closeSkinUnlockedScreen", "wait 0.1");
        Assert.False(play.Game.skinUnlockedScreen.activeSelf);

        // Once every pending unlock has been shown, the end of another run opens no unlock screen.
        play.Do("click GameManager.startGame", "wait 1");
        play.RivalStrikes();
        play.Do("wait 4");
        Assert.False(play.Game.skinUnlockedScreen.activeSelf);
    }

    [Fact]
    public void CheckUnlockedSkinFollowsEachKindOfCondition()
    {
        using Play play = Play.Played();
        // Each value set below meets one kind of unlock condition, and the eight closes clear
        // every pending screen; the expected names follow skinsList order, because Where keeps
        // order, and include jazz, which this test does not unlock.
        SaveManager save = SaveManager.Instance;
        save.SetBestSlimeKillCount(5);
        save.SetTeamModeMaxPercentage(60);
        save.SetBestKillClassic(4);
        save.SetThreeKill(true);
        PlayerPrefs.SetInt("AdWatchCountsanta", 3);
        play.Do("click GameManager.startGame", "wait 1");
        play.RivalStrikes();
        play.Do("wait 4");
        for (int i = 0; i < 8; i++) play.Do("click GameManager.closeSkinUnlockedScreen", "wait 0.1");
        string[] unlocked = play.Game.skinsList.Where(s => !s.isLocked).Select(s => s.skinName).ToArray();
        Assert.Equal(new[] { "jazz", "punk", "calif", "ginger", "santa" }, unlocked);
    }

    [Fact]
    public void TheDefaultSkinsColourCyclesBothWaysAndDressesTheNextRun()
    {
        using Play play = Play.Played();
        // Stepping back from the first colour wraps to the last index, and two steps forward wrap
        // to 0 and then 1; with 8 colours, for example, the id goes 0, 7, 0, 1.
        play.Do("click GameManager.getSkinsScene", "wait 0.2", "click ColorSelector.getPrevColor");
        int last = play.Game.colorList.Count - 1;
        Assert.Equal(last, play.Save.defaultSkinColorId);
        play.Do("click ColorSelector.getNextColor", "click ColorSelector.getNextColor");
        Assert.Equal(1, play.Save.defaultSkinColorId);
        // Both the jazz tile's colour picker and the next run's player take colour 1.
        Assert.Equal(play.Game.colorList[1], Tile(play, "jazz").GetComponentInChildren<ColorSelector>().bodyColor.color);
        play.Do("click GameManager.closeSkinsScene", "click GameManager.startGame");
        Assert.Equal(play.Game.colorList[1], play.Player.ninjaColor);
    }

    [Fact]
    public void ATrialRunWearsTheSkinThenTheOwnSkinIsBackAndTheTrialSkinStaysLocked()
    {
        using Play play = Play.Played();
        // The trial panel leads into a run only after a delay, so the loop waits up to 40 seconds,
        // one second at a time, for the player to become active.
        play.Do("click GameManager.getSkinsScene", "wait 0.2", "click SkinController.hanzo.GetTrySkinPanel");
        Assert.True(play.Game.trySkinPanel.activeSelf);
        for (int i = 0; i < 40 && !play.Player.gameObject.activeSelf; i++) play.Do("wait 1");
        Assert.True(play.Player.gameObject.activeSelf);
        Assert.Equal("hanzo", play.Player.equippedSkin.skinName);
        Assert.True(play.Said("GD_TrySkin_Free_Used"));

        // After the trial run ends, the next run is back in jazz, and hanzo has not been unlocked.
        play.RivalStrikes();
        play.Do("wait 4", "click GameManager.startGame");
        Assert.Equal("jazz", play.Player.equippedSkin.skinName);
        Assert.True(Tile(play, "hanzo").isLocked);
        play.RivalStrikes();
        play.Do("wait 4");

        // The second roll lands on the ad card: a watched ad starts the trial run.
        play.Do("click GameManager.getSkinsScene", "wait 0.2", "click SkinController.hanzo.GetTrySkinPanel");
        // The same bounded wait as above; on this path the ad is logged as shown before the trial
        // run starts.
        for (int i = 0; i < 40 && !play.Player.gameObject.activeSelf; i++) play.Do("wait 1");
        Assert.True(play.Said("AD_TrySkin_Showed"));
        Assert.Equal("hanzo", play.Player.equippedSkin.skinName);
    }

    [Fact]
    public void AnAdSkinUnlocksOnTheWatchThatReachesItsCountWithACooldownBetween()
    {
        using Play play = Play.Played();
        // With no earlier watch, santa's action shows the ready panel. A watch then counts 1 of 3
        // and starts a cooldown, so the timer reads just under one hour right afterwards.
        play.Do("click GameManager.getSkinsScene", "wait 0.2", "click SkinController.santa.doSkinAction");
        Assert.True(play.Game.skinAdReadyPanel.activeSelf);
        play.Do("click GameManager.ShowOutOfFlowIncentivizedAd", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("AdWatchCountsanta"));
        Assert.Equal("(1/3)", play.Game.skinAdWatchCountText.text);
        Assert.True(play.Game.skinAdWaitingPanel.activeSelf);
        Assert.Equal("New video is coming in:", play.Game.skinAdWaitDescriptionText.text);
        Assert.Matches("^00:59:5\\d$", play.Game.skinAdCooldownText.text);

        // A second ad skin whose longer cooldown still runs when santa's last watch unlocks it.
        SkinController tribal = Tile(play, "tribal");
        // tribal becomes a 3-watch ad skin with a cooldown of 2, and its last watch is stamped 1.5
        // hours ago.
        tribal.adWatchCount = 3;
        tribal.adWatchCooldown = 2;
        play.Game.adSkinsList.Add(tribal);
        PlayerPrefs.SetString("tribalAdTime", DateTime.Now.AddHours(-1.5).ToBinary().ToString());
        for (int watch = 2; watch <= 3; watch++)
        {
            // Setting santa's last watch two hours back clears its cooldown, so each pass shows
            // the ready panel again; the third watch unlocks santa and closes the ad panel.
            PlayerPrefs.SetString("santaAdTime", DateTime.Now.AddHours(-2).ToBinary().ToString());
            play.Do("click GameManager.closeSkinAdPanel", "click SkinController.santa.doSkinAction");
            Assert.True(play.Game.skinAdReadyPanel.activeSelf);
            play.Do("click GameManager.ShowOutOfFlowIncentivizedAd", "wait 0.1");
        }
        Assert.False(Tile(play, "santa").isLocked);
        Assert.False(play.Game.watchSkinAdPanel.activeSelf);

        // With ads turned off in the host, the wait panel shows the no-video message instead of a
        // cooldown, and closing it hides the ad panel.
        play.Do("ads off", "click SkinController.santa.doSkinAction");
        Assert.Equal("There is no video :(\nCheck back soon!", play.Game.skinAdWaitDescriptionText.text);
        play.Do("click GameManager.closeSkinAdPanel");
        Assert.False(play.Game.watchSkinAdPanel.activeSelf);
    }
}
