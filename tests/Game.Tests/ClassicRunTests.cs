/*
 * Follows one classic session from the first launch to the restarted menu. The tutorial comes
 * first, then a run that moves, kills, dies and writes its stats. A restart follows, where the
 * saved name and score must reappear. Each step depends on the state the one before left.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ClassicRunTests
{
    [Fact]
    public void FirstPlayOpensTheTutorialThenARunCollectsKillsDiesAndSavesTheStats()
    {
        using Play play = new Play();
        // On a first play the play button opens the tutorial instead of a run. Closing it starts
        // the run with the typed name and the jazz skin, and stores TutorialSeen as 1.
        play.Do("wait 1.5", "name Neo", "click GameManager.ClickedPlayButton");
        Assert.True(play.Game.tutorialScene.activeSelf);
        Assert.False(play.Player.gameObject.activeSelf);

        play.Do("click GameManager.CloseTutorial");
        Assert.Equal("Neo", play.Player.ninjaName);
        Assert.Equal("jazz", play.Player.equippedSkin.skinName);
        Assert.True(play.Game.inGameScene.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialSeen"));

        Vector3 start = play.Player.transform.position;
        // One second of full right stick must move the player more than five units.
        play.Do("stick 1 0", "wait 1", "stick 0 0");
        Assert.True(play.Player.transform.position.x > start.x + 5);

        Ninja rival = play.RivalInReach();
        play.Do("attack", "wait 1");
        Assert.True(rival.isDead || !rival.gameObject.activeSelf);
        Assert.Equal(1, play.Game.playerKillCount);
        Assert.True(play.Game.playerScore > 0);
        Assert.True(play.Player.swordSize > play.Game.minSwordSize);

        // A rival's strike ends the run: the game-over text shows first, and the dead scene three
        // seconds later.
        play.Do("wait 3");
        play.RivalStrikes();
        play.Do("wait 0.5");
        Assert.True(play.Player.isDead);
        Assert.True(play.Game.gameOverText.activeSelf);
        play.Do("wait 3");
        Assert.True(play.Game.deadScene.activeSelf);
        Assert.False(play.Player.gameObject.activeSelf);
        int score = play.Game.playerScore;
        Assert.Equal(1, play.Save.lastKill);
        Assert.Equal(score, play.Save.lastScore);
        Assert.Equal(score, play.Save.bestScoreClassic);
        // The waits before death add up to 5.5 seconds, so the saved survive time is at least 5.
        Assert.True(play.Save.lastSurviveTime >= 5);
        Assert.Equal(score.ToString(), play.Game.lastPlayerScoreTextClassic.text);

        // After a restart, the saved name and best score are shown on the dead scene again.
        play.Restart();
        play.Do("wait 1");
        Assert.True(play.Game.deadScene.activeSelf);
        Assert.Equal("Neo", play.Game.deadSceneInputField.text);
        Assert.Equal(score.ToString(), play.Game.bestPlayerScoreTextClassic.text);

        // An empty name falls back to "goons.io".
        play.Do("name ", "click GameManager.startGame");
        Assert.True(play.Player.gameObject.activeSelf);
        Assert.Equal("goons.io", play.Player.ninjaName);
    }
}
