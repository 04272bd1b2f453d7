/*
 * Checks the arena's scoring and movement rules during a running session: kill streaks, sword
 * growth, blink, the arena walls, rival targeting and the leaderboard. Each test sets positions,
 * scores or headings directly on the fighters, then advances time with wait commands before
 * reading game, save and UI state. Sizes and scores are fixed beforehand so the expected values
 * can be worked out exactly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArenaRulesTests
{
    [Fact]
    public void TwoKillsInOneSwingScoreTheStreakBonusAndShowTheBanner()
    {
        using Play play = Play.Running();
        Ninja first = play.RivalInReach();
        // The second rival is placed relative to the first so one swing reaches both, and both
        // swords are set to 2 so the score math is fixed.
        Ninja second = play.RivalInReach(1.5f, -0.4f, first);
        first.swordSize = second.swordSize = 2f;

        play.Do("attack");
        // Polls in 0.02-second steps, up to 30 times, until both kills register, so the strike
        // below lands while the streak banner is still moving.
        for (int i = 0; i < 30 && play.Game.playerKillCount < 2; i++) play.Do("wait 0.02");
        // A rival behind strikes while the banner still drops: it stays parked above the screen.
        play.RivalStrikes(-1);
        play.Do("wait 0.6");

        Assert.Equal(2, play.Game.playerKillCount);
        // 2 * 0.5 * 50 for the first; the second scores on the swing's running total plus 20.
        Assert.Equal(50 + 120, play.Game.playerScore);
        // Worked through: the first kill gives 50, the swing's total after the second kill is 100,
        // and adding 20 gives 120, so the score is 170.
        Assert.True(play.Save.hasTwoKill);
        Assert.Equal("Double Kill +20", play.Game.multiKillText.text);
        Assert.Equal(2, play.Save.totalKillCount);
        Assert.True(play.Player.isDead);
        Assert.Equal(120f, play.Game.multiKill.GetComponent<RectTransform>().anchoredPosition.y);
    }

    [Fact]
    public void AKillAfterTheWindowStartsANewStreak()
    {
        using Play play = Play.Running();
        play.RivalInReach();
        // Four seconds pass before the next kill. That puts it outside the streak window, so it
        // scores only size * 0.5 * 50, for example 2 * 0.5 * 50 = 50, and sets no double-kill
        // flag.
        play.Do("attack", "wait 4");
        int afterFirst = play.Game.playerScore;
        Ninja rival = play.RivalInReach();
        float size = rival.swordSize;
        play.Do("attack", "wait 0.6");
        Assert.Equal(afterFirst + (int)(size * 0.5f * 50), play.Game.playerScore);
        Assert.False(play.Save.hasTwoKill);
    }

    [Fact]
    public void TheSwordGrowsWithPiecesUpToItsCap()
    {
        using Play play = Play.Running();
        Vector3 at = play.Player.transform.position;
        // A pooled piece spawned on the player is collected at once.
        PoolManager.Instance.Spawn("Piece", at, Quaternion.identity);
        play.Do("wait 0.1");
        Assert.Equal(1, play.Game.playerCollectPieceCount);
        Assert.Equal(1, play.Save.collectPieceProgressCount);
        // One piece grows a size-2 sword by 0.00125 and adds one point.
        Assert.Equal(2.00125f, play.Player.swordSize, 5);
        Assert.Equal(1, play.Game.playerScore);

        // A huge growth is clamped to maxSwordSize on both the fighter and the game's copy of the
        // size.
        play.Player.growSword(1000f);
        Assert.Equal(play.Game.maxSwordSize, play.Player.swordSize);
        Assert.Equal(play.Game.maxSwordSize, play.Game.playerSwordSize);
    }

    [Fact]
    public void ABlinkDashesAlongTheHeadingStopsAtTheArenaEdgeAndRefills()
    {
        using Play play = Play.Running();
        play.Calm();
        play.Player.transform.position = new Vector3(0, 0, 1);
        play.Player.pController.lastDirection = Vector2.right;
        // A blink from the origin heading right lands about 9 to 9.3 units along x.
        play.Do("wait 0.05", "blink", "wait 0.5");
        Assert.InRange(play.Player.transform.position.x, 9f, 9.31f);
        Assert.False(play.Player.canBlink);

        play.Do("wait 1");
        float fill = play.Game.playerController.blinkCooldownImage.fillAmount;
        // One second after the dash, the cooldown image is 40 to 70 percent filled, and two
        // seconds later blink is ready again.
        Assert.InRange(fill, 0.4f, 0.7f);
        play.Do("wait 2");
        Assert.True(play.Player.canBlink);

        // From x = 44 the same dash would reach about 53, but the wall stops it near 46.
        play.Player.transform.position = new Vector3(44f, 0, 1);
        play.Do("wait 0.05", "blink", "wait 0.5");
        Assert.InRange(play.Player.transform.position.x, 46.0f, 46.4f);
    }

    [Fact]
    public void TheArenaWallsStopThePlayerInTheCorner()
    {
        using Play play = Play.Running();
        // Fifteen seconds of diagonal stick pin the player in the corner near (46, 46), the same
        // limit the blink hits.
        play.Do("stick 1 1", "wait 15");
        Vector3 at = play.Player.transform.position;
        Assert.InRange(at.x, 46f, 46.4f);
        Assert.InRange(at.y, 46f, 46.4f);
    }

    [Fact]
    public void ARivalTargetsItsNearestEnemyAndNoneBeyondAHundredUnits()
    {
        using Play play = Play.Running();
        Ninja first = play.Game.ninjas[0], second = play.Game.ninjas[1];
        second.transform.position = first.transform.position + new Vector3(3, 0, 0);
        // After 2.2 seconds the rival has picked the fighter 3 units away as its target.
        play.Do("wait 2.2");
        Assert.Same(first, second.nearestNinja);

        foreach (Ninja other in play.Game.ninjas) other.gameObject.SetActive(other == second || other == play.Player);
        // Only these two stay active, at opposite corners about 130 units apart, which is beyond
        // the 100-unit limit, so no target is kept.
        second.transform.position = new Vector3(46, 46, 1);
        play.Player.transform.position = new Vector3(-46, -46, 1);
        play.Do("wait 0.2");
        Assert.Null(second.nearestNinja);
    }

    [Fact]
    public void TheLeaderboardListsTheTopThreeInOrderAndThePlayersOwnRank()
    {
        using Play play = Play.Running();
        var rivals = play.Game.ninjas.Where(n => n != play.Player).ToList();
        // Rivals score 100, 110 and so on, so rivals[26] tops the board at 360. The player's 105
        // beats only the rival at 100, which makes the player 27th.
        for (int i = 0; i < rivals.Count; i++) rivals[i].score = 100 + i * 10;
        play.Player.score = play.Game.playerScore = 105;
        play.Do("wait 0.05");

        Transform board = play.Game.leaderBoard;
        // Joins a row's rank text and score text with a space.
        string Row(int i) { return board.GetChild(i).GetChild(2).GetChild(0).GetComponent<Text>().text + " " + board.GetChild(i).GetChild(1).GetComponent<Text>().text; }
        Assert.Equal("1. " + rivals[26].ninjaName + " 360", Row(0));
        Assert.Equal("2. " + rivals[25].ninjaName + " 350", Row(1));
        Assert.Equal("3. " + rivals[24].ninjaName + " 340", Row(2));
        Assert.Equal("27. Neo 105", Row(3));
        // A fourth row shows the player's own rank while the player is outside the top three.
        Assert.True(board.GetChild(3).GetChild(0).gameObject.activeSelf);

        // At 1000 the player leads, and the fourth row shows rivals[24] pushed down to rank 4.
        play.Player.score = play.Game.playerScore = 1000;
        play.Do("wait 0.05");
        Assert.Equal("1. Neo 1000", Row(0));
        Assert.Equal("4. " + rivals[24].ninjaName + " 340", Row(3));
        Assert.True(play.Player.firstRankCursor.activeSelf);
    }
}
