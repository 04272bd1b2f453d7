/*
 * Checks the menu screens: settings and orientation, the tutorial, the new-feature and rate
 * popups, the social buttons, screenshots and the back key. Each test drives the session with
 * clicks, rotations and waits, then reads which scene or button is active and what the session
 * logged as URLs, toasts, shares or analytics. Some steps restart the session to show that a
 * choice is kept. Timings in the waits set when each check runs against the game's animations.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SettingsFreeTheRotationAndLockTheChosenOrientation()
    {
        using Play play = new Play();
        play.Do("wait 1.5", "click GameManager.getSettingsScene");
        Assert.True(play.Game.settingsScene.activeSelf);
        Assert.False(play.Game.mainScene.activeSelf);
        // Opening settings allows rotation to portrait.
        Assert.True(Screen.autorotateToPortrait);

        play.Do("rotate portrait", "wait 0.1");
        Assert.Equal(GameManager.OrientationType.PORTRAIT, play.Game.orientationType);
        Assert.True(play.Game.UICanvasPortrait.activeSelf);
        Assert.False(play.Game.UICanvasLandscape.activeSelf);
        play.Do("rotate landscape", "wait 0.1");
        Assert.True(play.Game.UICanvasLandscape.activeSelf);
        // Closing settings while in portrait locks that orientation: landscape rotation turns off
        // and the choice is logged with value 1.
        play.Do("rotate portrait", "wait 0.1", "click GameManager.closeSettingsScene");
        Assert.True(play.Game.mainScene2.activeSelf);
        Assert.False(Screen.autorotateToLandscapeLeft);
        Assert.True(play.Said("analytics UI_Orientation_Select 1"));

        // With the tutorial marked as seen, the play button starts a run directly, and the camera
        // uses the portrait size.
        PlayerPrefs.SetInt("TutorialSeen", 1);
        play.Do("click GameManager.ClickedPlayButton", "wait 0.1");
        Assert.True(play.Game.inGameScene2.activeInHierarchy);
        Assert.Equal(play.Game.playerController.cameraSizePortrait, Camera.main.orthographicSize);
        Assert.True(play.Said("analytics UI_Orientation_Portrait"));
    }

    [Fact]
    public void TheTutorialCaptionFollowsTheVideoAndClosesToTheDeadScreen()
    {
        using Play play = Play.Played();
        play.Do("click GameManager.getTutorialScene false", "wait 0.5");
        Assert.True(play.Game.tutorialScene.activeSelf);
        Assert.False(play.Game.deadScene.activeSelf);
        // The caption shows the attack tip at 0.5 seconds, the blink tip at 3.7 seconds and the
        // attack tip again at 6.2 seconds.
        Assert.Equal("Use your sword to kill!", play.Game.tutorialText.text);
        play.Do("wait 3.2");
        Assert.Equal("Use your blink to run away!", play.Game.tutorialText.text);
        play.Do("wait 2.5");
        Assert.Equal("Use your sword to kill!", play.Game.tutorialText.text);

        Tutorial tips = play.Game.tutorialScene.GetComponent<Tutorial>();
        // The tutorial's buttons copy blinkText or attackText into the description.
        play.Do("click Tutorial.SetBlinkText");
        Assert.Equal(tips.blinkText, tips.description.text);
        play.Do("click Tutorial.SetAttackText");
        Assert.Equal(tips.attackText, tips.description.text);

        // Opened with false, the tutorial closes back to the dead scene and resets its caption to
        // the attack tip.
        play.Do("click GameManager.CloseTutorial", "wait 4");
        Assert.True(play.Game.deadScene.activeSelf);
        Assert.False(play.Game.tutorialScene.activeSelf);
        Assert.Equal("Use your sword to kill!", play.Game.tutorialText.text);

        // Reopening and waiting four seconds plays the tutorial video, and both captions show the
        // blink tip.
        play.Do("click GameManager.getTutorialScene false", "wait 4");
        Assert.True(play.Game.tutorialPlayer.gameObject.activeInHierarchy);
        Assert.Equal("Use your blink to run away!", play.Game.tutorialText.text);
        Assert.Equal("Use your blink to run away!", play.Game.tutorialText2.text);
    }

    [Fact]
    public void TheNewFeaturePopupShowsOnceAndTheRatePopupAfterAGoodRunFromTheThirdSession()
    {
        using Play play = Play.Played();
        // The new-feature popup shows on a played session and stays hidden after it is closed and
        // the session restarts.
        Assert.True(play.Game.newPopupPanel.activeSelf);
        play.Do("click GameManager.CloseNewPopup");
        Assert.False(play.Game.newPopupPanel.activeSelf);
        play.Restart().Do("wait 1.5");
        Assert.False(play.Game.newPopupPanel.activeSelf);

        play.Do("click GameManager.startGame");
        // A 400-point, 25-second run opens the rate popup in place of the dead scene; closing it
        // leaves a rate button on the dead scene.
        play.EndRun(400, 25f);
        Assert.True(play.Game.ratePopUp.activeSelf);
        Assert.False(play.Game.deadScene.activeSelf);
        play.Do("click GameManager.closeRatePopup");
        Assert.True(play.Game.rateButton.activeSelf);
        Assert.True(play.Game.deadScene.activeSelf);

        play.Do("click GameManager.startGame");
        // An identical next run shows no popup. Rating with 1 opens the store page, stores
        // GameRated as 1 and hides the button.
        play.EndRun(400, 25f);
        Assert.False(play.Game.ratePopUp.activeSelf);
        play.Do("click GameManager.rateGame 1");
        Assert.True(play.Said("open URL market://details?id=" + Application.identifier));
        Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));
        Assert.False(play.Game.rateButton.activeSelf);
    }

    [Fact]
    public void TheSocialButtonCyclesOpensEachPageAndUnlocksItsSkins()
    {
        using Play play = Play.Played();
        Assert.True(play.Game.facebookLikeButton.activeSelf);
        // The Facebook like tries the app link and the web page, unlocks the moose skin and moves
        // the button on to Twitter.
        play.Do("click GameManager.likeFacebook", "wait 1.5");
        Assert.True(play.Said("open URL fb://page/"));
        Assert.True(play.Said("open URL https://www.facebook.com/"));
        Assert.True(play.Game.twitterLikeButton.activeSelf);
        Assert.False(play.Game.facebookLikeButton.activeSelf);
        Assert.False(play.Game.skinsList.Find(s => s.skinName == "moose").isLocked);

        play.Lines.Clear();
        // With a pause and resume after the Twitter click, only the app link is logged and no web
        // page.
        play.Do("click GameManager.followTwitter", "pause", "resume", "wait 1.5");
        Assert.True(play.Said("open URL twitter://"));
        Assert.False(play.Said("https://www.twitter.com"));
        Assert.True(play.Game.youtubeButton.activeSelf);
        play.Do("click GameManager.SubscribeToYoutube", "wait 1.5");
        Assert.True(play.Game.instagramButton.activeSelf);
        // After YouTube the next button is Instagram, saved as id 3 and kept across a restart.
        Assert.Equal(3, play.Save.socialButtonNextId);

        play.Restart().Do("wait 1.5");
        Assert.True(play.Game.instagramButton.activeSelf);
        // Instagram opens its app link, wraps the button back to Facebook and unlocks the sheriff
        // skin.
        play.Do("click GameManager.FollowInstagram", "wait 1.5");
        Assert.True(play.Said("open URL instagram://"));
        Assert.True(play.Game.facebookLikeButton.activeSelf);
        Assert.False(play.Game.skinsList.Find(s => s.skinName == "sheriff").isLocked);

        play.Do("click GameManager.shareGame");
        Assert.True(play.Said("share sheet Share... Check out this game I have just found ! #goonsio http://play.google.com/store/apps/details?id=" + Application.identifier));
    }

    [Fact]
    public void AScreenshotFlashesFliesOutAndIsSharedWithTheLogoAfterTheRun()
    {
        using Play play = Play.Played();
        play.Do("click GameManager.startGame");
        play.Calm();
        play.Do("wait 4");
        // The screenshot button sits at x 25 during the run; after a shot the flash and the flying
        // image show, then hide within three seconds, and the button moves to 220.
        Assert.Equal(25f, play.Game.takeScreenshotButton.anchoredPosition.x);
        play.Do("click GameManager.takeScreenshot", "wait 0.05");
        Assert.True(play.Game.screenshotFlash.activeSelf);
        Assert.True(play.Game.tempScreenshotParent.gameObject.activeSelf);
        play.Do("wait 3");
        Assert.False(play.Game.screenshotFlash.activeSelf);
        Assert.False(play.Game.tempScreenshotParent.gameObject.activeSelf);
        Assert.Equal(220f, play.Game.takeScreenshotButton.anchoredPosition.x);

        play.EndRun(100, 10f);
        // After the run the popup shows the captured 1920-wide texture with the logo added.
        Assert.True(play.Game.screenShotPopUp.activeSelf);
        Texture2D shot = (Texture2D)play.Game.screenshotImage.texture;
        Assert.Equal(1920, shot.width);
        CaptureScreenshot capture = CaptureScreenshot.instance;
        // Just inside the icon padding the pixel is white, and past the icon's width at row 500
        // the camera background shows.
        Assert.Equal(Color.white, shot.GetPixel(capture.iconPaddingX + 1, capture.iconPaddingY + 1));
        Assert.Equal(Camera.main.backgroundColor, shot.GetPixel(capture.iconPaddingX + capture.iconTexture.width + 5, 500));

        play.Do("click GameManager.shareScreenShotFacebook", "click GameManager.shareScreenShotTwitter");
        Assert.True(play.Said("share facebook Hey! Look at that awesome screenshot"));
        // Both shares log the 1920x1080 image.
        Assert.True(play.Said("[image 1920x1080]"));
        Assert.True(play.Game.shareFilter.activeSelf);
        play.Do("click GameManager.closeScreenShotScreen", "wait 2");
        Assert.False(play.Game.screenShotPopUp.activeSelf);
        Assert.True(play.Game.deadScene.activeSelf);
        // Closing the popup releases the logo texture.
        Assert.True(capture.ScreenshotWithLogoTexture == null);
    }

    [Fact]
    public void TheFlashRisesToItsPeakThenFades()
    {
        using Play play = Play.Played();
        play.Do("click GameManager.startGame");
        play.Calm();
        play.Do("wait 0.1", "click GameManager.takeScreenshot");
        float peak = 0f, previous = 0f;
        bool rose = true;
        // Twelve frames of about 1/60 second sample the flash alpha. It must not drop before it
        // reaches 0.45, must peak at exactly 0.45 and must be falling by the end, then reach 0
        // after 0.6 seconds more.
        for (int i = 0; i < 12; i++)
        {
            play.Do("wait 0.0166");
            float a = play.Game.screenshotFlashImage.color.a;
            if (peak < 0.45f && a < previous) rose = false;
            peak = System.Math.Max(peak, a);
            previous = a;
        }
        Assert.True(rose);
        Assert.Equal(0.45f, peak);
        Assert.True(previous < 0.45f);
        play.Do("wait 0.6");
        Assert.Equal(0f, play.Game.screenshotFlashImage.color.a);
    }

    [Fact]
    public void APortraitScreenshotIsFittedIntoTheBackground()
    {
        using Play play = Play.Played();
        play.Do("click GameManager.getSettingsScene", "rotate portrait", "wait 0.1", "click GameManager.closeSettingsScene", "click GameManager.startGame");
        play.Calm();
        play.Do("wait 4", "click GameManager.takeScreenshot", "wait 3");
        play.EndRun(100, 10f);
        CaptureScreenshot capture = CaptureScreenshot.instance;
        Texture2D shot = capture.ScreenshotWithLogoTexture;
        Assert.Equal(capture.portraitBackground.width, shot.width);
        Assert.Equal(capture.portraitBackground.height, shot.height);
        // The portrait shot is scaled to the background's height, so its width is height * 1080 /
        // 1920; for example, 1920 gives 1080. It is centred, so a 1200-wide background leaves 60
        // on each side.
        int fitted = capture.portraitBackground.height * 1080 / 1920;
        int left = (capture.portraitBackground.width - fitted) / 2;
        Assert.Equal(Camera.main.backgroundColor.b, shot.GetPixel(left + fitted / 2, shot.height / 2).b, 2);
        // Margins wider than 2 pixels are checked for a blue channel of 0.
        if (left > 2) Assert.Equal(0f, shot.GetPixel(left / 2, shot.height / 2).b);
    }

    [Fact]
    public void TheBackKeyToastsThenQuitsOnASecondPressWithinTheCooldown()
    {
        using Play play = new Play();
        // The first back press shows a toast. A press 2.5 seconds later only toasts again, and a
        // press within 1 second after that quits.
        play.Do("wait 1", "key escape");
        Assert.True(play.Said("toast Press back again to exit"));
        play.Do("wait 2.5");
        play.Lines.Clear();
        play.Do("key escape");
        Assert.True(play.Said("toast"));
        Assert.False(Application.QuitRequested);
        play.Do("wait 1", "key escape");
        Assert.True(Application.QuitRequested);
    }
}
