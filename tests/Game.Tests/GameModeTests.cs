/*
 * Checks the three game modes: switching between them, saving the choice, and the rules of capture
 * the flag and team mode. The mode buttons step through CLASSIC, HOLD_THE_FLAG and TEAM in both
 * directions with wrap-around. The selected index is saved and comes back after a restart. The
 * flag and team tests start runs in their mode and read flag ownership, team assignment, colours,
 * score totals and saved bests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameModeTests
{
    [Fact]
    public void ModesStepBothWaysWithWrapAroundAndTheSavedModeIsKept()
    {
        using Play play = new Play();
        play.Do("wait 1.5");
        GameManager gm = play.Game;
        Assert.Equal(GameManager.GameMode.CLASSIC, gm.gameMode);
        // Rival names are read before switching, so the test can check that the flag mode uses an
        // entirely new set of names.
        string[] names = gm.ninjas.Where(n => n != play.Player).Select(n => n.ninjaName).ToArray();

        play.Do("click GameManager.NextGameMode");
        // One step forward from CLASSIC is HOLD_THE_FLAG, and it is saved as index 1.
        Assert.Equal(GameManager.GameMode.HOLD_THE_FLAG, gm.gameMode);
        Assert.Equal("capture the flag", gm.gameModeText.text);
        Assert.Equal("capture the flag", gm.gameModeText2.text);
        Assert.Same(gm.playButtonCaptureTheFlagSprite, gm.defaultPlayButtonObject.GetComponent<Image>().sprite);
        Assert.True(gm.matchResultsFlagArea.activeSelf);
        Assert.False(gm.matchResultsClassicArea.activeSelf);
        Assert.Equal(1, play.Save.gameMode);
        Assert.Empty(gm.ninjas.Where(n => n != play.Player).Select(n => n.ninjaName).Intersect(names));

        play.Do("click GameManager.NextGameMode");
        Assert.Equal(GameManager.GameMode.TEAM, gm.gameMode);
        Assert.Equal("team mode", gm.gameModeText.text);
        Assert.True(gm.teamModeScoreboard.activeSelf);
        // In team mode, rivals with odd ids join team 1 and even ids join team 2; for example, id
        // 3 is on team 1 and id 4 on team 2.
        Assert.All(gm.ninjas.Where(n => n != play.Player), n => Assert.Equal(n.ninjaId % 2 == 1 ? 1 : 2, n.teamId));
        play.Do("click GameManager.NextGameMode");
        Assert.Equal(GameManager.GameMode.CLASSIC, gm.gameMode);
        Assert.Equal("classic mode", gm.gameModeText.text);
        // Stepping back wraps from CLASSIC to TEAM, two more steps reach CLASSIC, and one more
        // wraps to TEAM, which is saved as 2.
        play.Do("click GameManager.PrevGameMode");
        Assert.Equal(GameManager.GameMode.TEAM, gm.gameMode);
        play.Do("click GameManager.PrevGameMode", "click GameManager.PrevGameMode");
        Assert.Equal(GameManager.GameMode.CLASSIC, gm.gameMode);
        play.Do("click GameManager.PrevGameMode");
        Assert.Equal(2, play.Save.gameMode);

        play.Restart();
        // The saved mode and its label survive a restart.
        Assert.Equal(GameManager.GameMode.TEAM, play.Game.gameMode);
        Assert.Equal("team mode", play.Game.gameModeText.text);
    }

    [Fact]
    public void CaptureTheFlagHandsTheFlagToTheKillerAndSavesTheHoldTime()
    {
        using Play play = new Play();
        play.Do("wait 1.5", "click GameManager.NextGameMode", "wait 1.5");
        GameManager gm = play.Game;
        Ninja carrier = gm.ninjaWithFlag;
        Assert.True(carrier.hasFlag);
        // Exactly one fighter holds the flag before the run starts.
        Assert.Single(gm.ninjas, n => n.hasFlag);

        play.Do("name Neo").StartRun();
        play.Calm();
        carrier.transform.position = new Vector3(-40, 40, 1);
        play.Player.transform.position = new Vector3(30, -5, 1);
        // With the carrier about 83 units from the player, 1.05 seconds raise its score by 25 and
        // the target icon marks it.
        int carrierScore = carrier.score;
        play.Do("wait 1.05");
        Assert.True(gm.playerController.targetEnemyIcon.gameObject.activeSelf);
        Assert.Equal(carrierScore + 25, carrier.score);

        // Killing the carrier hands the flag to the player, and the player's flag text hides while
        // the player carries it.
        carrier.transform.position = play.Player.transform.position + new Vector3(1.6f, 0.3f, 0);
        play.Player.pController.lastDirection = Vector2.right;
        play.Do("wait 0.05", "attack", "wait 0.6");
        Assert.True(play.Player.hasFlag);
        Assert.False(carrier.hasFlag);
        Assert.Same(play.Player, gm.ninjaWithFlag);
        Assert.False(play.Player.flagText.gameObject.activeSelf);

        play.Do("wait 2");
        Assert.True(gm.playerFlagTime > 1.9f);
        // The rival that kills the player takes the flag, and the player's flag text shows again.
        Ninja killer = play.RivalStrikes();
        play.Do("wait 0.3");
        Assert.True(killer.hasFlag);
        Assert.False(play.Player.hasFlag);
        Assert.True(play.Player.flagText.gameObject.activeSelf);

        play.Do("wait 4");
        Assert.True(gm.deadScene.activeSelf);
        // The hold time is saved and shown in whole seconds, here 2 and "2s".
        Assert.Equal(2, play.Save.lastFlagHoldTime);
        Assert.Equal(2, play.Save.bestFlagHoldTime);
        Assert.Equal(1, play.Save.lastKillFlag);
        Assert.Equal("2s", gm.lastFlagHoldTimeText.text);
        Assert.Equal(gm.playerScore, play.Save.bestScoreFlag);
    }

    [Fact]
    public void TeamModeSplitsTheFightersAndTeammatesDoNotHurtEachOther()
    {
        using Play play = new Play();
        play.Do("wait 1.5", "click GameManager.NextGameMode", "click GameManager.NextGameMode", "wait 1.5", "name Neo").StartRun();
        GameManager gm = play.Game;
        Ninja player = play.Player;
        Assert.Equal(gm.playerTeamId, player.teamId);
        Assert.Equal(gm.team1NameList[gm.teamModeIndex], gm.team1Name.text);
        // Team colours are chosen by teamModeIndex from the list that matches each fighter's team.
        Color own = player.teamId == 1 ? gm.team1ColorList[gm.teamModeIndex] : gm.team2ColorList[gm.teamModeIndex];
        Assert.Equal(own, player.ninjaColor);
        Assert.All(gm.ninjas.Where(n => n.gameObject.activeSelf), n => Assert.Equal(n.teamId == 1 ? gm.team1ColorList[gm.teamModeIndex] : gm.team2ColorList[gm.teamModeIndex], n.ninjaColor));

        play.Calm();
        Ninja mate = gm.ninjas.First(n => n != player && n.teamId == player.teamId && n.gameObject.activeSelf);
        mate.transform.position = player.transform.position + new Vector3(1.6f, 0.3f, 0);
        player.pController.lastDirection = Vector2.right;
        // A swing at a teammate leaves it alive and counts no kill.
        play.Do("wait 0.05", "attack", "wait 1.2");
        Assert.False(mate.isDead);
        Assert.Equal(0, gm.playerKillCount);

        Ninja foe = gm.ninjas.First(n => n.teamId != player.teamId && n.gameObject.activeSelf);
        foe.transform.position = player.transform.position + new Vector3(1.6f, 0.3f, 0);
        play.Do("attack", "wait 0.6");
        Assert.True(foe.isDead);
        Assert.Equal(1, gm.playerKillCount);

        int t1 = gm.ninjas.Where(n => n.teamId == 1).Sum(n => n.score), t2 = gm.ninjas.Where(n => n.teamId != 1).Sum(n => n.score);
        Assert.Equal(t1.ToString(), gm.team1Score.text);
        // Team 2's label is its share of the combined score, rounded; for example, 30 and 70 give
        // "70%". The bar's fill is that percentage divided by 100.
        Assert.Equal(Mathf.RoundToInt(100f * t2 / (t1 + t2)) + "%", gm.team2PercentageText.text);
        Assert.Equal(gm.team2Percentage / 100f, gm.team2Bar.fillAmount);
        // The saved best percentage is at least the player's team share right now.
        Assert.True(play.Save.teamModeMaxPercentage >= (player.teamId == 1 ? gm.team1Percentage : gm.team2Percentage));
        Transform row = gm.leaderBoard.GetChild(0);
        Ninja top = gm.ninjas.OrderByDescending(n => n.score).First();
        // The top row's name text takes the colour of the highest scorer.
        Assert.Equal(top.ninjaColor, row.GetChild(1).GetComponent<Text>().color);

        // The striking rival is put on the other team, then four seconds pass before the
        // dead-scene checks.
        play.RivalStrikes().teamId = player.teamId == 1 ? 2 : 1;
        play.Do("wait 4");
        Assert.True(gm.deadScene.activeSelf);
        Assert.Equal(1, play.Save.lastKillTeam);
        Assert.Equal(gm.playerScore, play.Save.bestScoreTeam);
        Assert.True(gm.matchResultsTeamArea.activeSelf);
    }

    [Fact]
    public void TeamPercentagesAreZeroBeforeAnyScoreAndFollowTheTotalsAfter()
    {
        using Play play = new Play();
        play.Do("wait 1.5");
        GameManager gm = play.Game;
        // With every score at zero, both percentages stay 0 instead of dividing by a zero total.
        foreach (Ninja n in gm.ninjas) { n.score = 0; n.teamId = 1; }
        gm.CalculatePercentages();
        Assert.Equal(0, gm.team1Percentage);
        Assert.Equal(0, gm.team2Percentage);

        // Scores of 30 and 70 on the two teams give 30 and 70 percent of a total of 100.
        gm.ninjas[0].score = 30;
        gm.ninjas[1].score = 70;
        gm.ninjas[1].teamId = 2;
        gm.CalculatePercentages();
        Assert.Equal(30, gm.team1Percentage);
        Assert.Equal(70, gm.team2Percentage);
        Assert.Equal(100, gm.teamModeTotalScore);
    }
}
