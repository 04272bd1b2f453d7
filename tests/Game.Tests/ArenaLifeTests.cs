/*
 * Checks how slimes, the training dummy and killed rivals react to the player during a running
 * session. Each test finds a live object through the game's lists and moves it just in front of
 * the player, about 1.6 to 1.8 units along x. It then sends attack or wait commands and reads the
 * kill counters, the saved progress, sprite scales, skeleton colours and the number of active
 * pooled pieces. Piece counts are taken before and after an event, so pieces already on the field
 * cancel out.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaLifeTests
{

    /// <summary>
    /// Counts active objects in the pool named "Piece". Find returns null when no pool has that
    /// name, and the Count call would then throw.
    /// </summary>
    static int ActivePieces() { return PoolManager.Instance.pools.Find(p => p.name == "Piece").objects.Count(o => o.activeSelf); }

    [Fact]
    public void TheSwordKillsALittleSlimeAndWoundsABigOneUntilItSplits()
    {
        using Play play = Play.Running();
        // Takes the first active little slime; entries without that component or inactive ones are
        // skipped.
        LittleGreenPiece little = play.Game.greenPieces.Select(g => g.GetComponent<LittleGreenPiece>()).First(s => s != null && s.gameObject.activeSelf);
        little.transform.position = play.Player.transform.position + new Vector3(1.6f, 0.3f, 0);
        play.Do("attack", "wait 1.2");
        Assert.Equal(1, play.Game.playerSlimeKillCount);
        Assert.Equal(1, play.Save.slimeKillProgressCount);
        // With nothing else scored, a little slime kill leaves the score at exactly 50.
        Assert.Equal(50, play.Game.playerScore);
        Assert.False(little.gameObject.activeSelf);

        BigGreenPiece big = play.Game.greenPieces.Select(g => g.GetComponent<BigGreenPiece>()).First(s => s != null && s.gameObject.activeSelf);
        big.transform.position = play.Player.transform.position + new Vector3(1.8f, 0.3f, 0);
        play.Do("attack", "wait 0.05");
        // One hit halves the big slime's health bar and does not count as a kill yet.
        Assert.Equal(0.5f, big.healthSprite.localScale.x);
        Assert.Equal(1, play.Game.playerSlimeKillCount);
        // The wait separates the two swings, and the piece count is taken afterwards so only the
        // split shows up in the difference.
        play.Do("wait 1.2");
        int pieces = ActivePieces();
        big.transform.position = play.Player.transform.position + new Vector3(1.8f, 0.3f, 0);
        play.Do("attack", "wait 0.05");
        Assert.Equal(2, play.Game.playerSlimeKillCount);
        // The second hit kills the big slime and adds exactly three active pieces, for example 12
        // before and 15 after.
        Assert.Equal(pieces + 3, ActivePieces());
    }

    [Fact]
    public void AnIdleBigSlimeTurnsEveryHalfToTwoAndAHalfSeconds()
    {
        using Play play = Play.Running();
        BigGreenPiece big = play.Game.greenPieces.Select(g => g.GetComponent<BigGreenPiece>()).First(s => s != null && s.gameObject.activeSelf);
        // Only the big slime and the player stay active, with the player in a far corner, so
        // nothing but the slime's own timer changes its heading.
        foreach (GameObject other in play.Game.greenPieces) other.SetActive(other == big.gameObject);
        foreach (Ninja rival in play.Game.ninjas) rival.gameObject.SetActive(rival == play.Player);
        play.Player.transform.position = new Vector3(46, 46, 1);
        big.transform.position = new Vector3(0, 0, big.transform.position.z);
        Rigidbody2D body = big.GetComponent<Rigidbody2D>();
        int turns = 0;
        Vector2 heading = body.velocity;
        // Fifty samples 0.2 seconds apart cover ten seconds, and a heading change of more than one
        // degree counts as a turn. Turns every 0.5 to 2.5 seconds give 20 down to 4 turns in that
        // span.
        for (int i = 0; i < 50; i++)
        {
            play.Do("wait 0.2");
            if (Vector2.Angle(heading, body.velocity) > 1) turns++;
            heading = body.velocity;
        }
        Assert.InRange(turns, 4, 20);
    }

    [Fact]
    public void ASlimesTouchSlowsAFighterForAWhile()
    {
        using Play play = Play.Running();
        LittleGreenPiece slime = play.Game.greenPieces.Select(g => g.GetComponent<LittleGreenPiece>()).First(s => s != null && s.gameObject.activeSelf);
        foreach (GameObject other in play.Game.greenPieces) other.SetActive(other == slime.gameObject);
        // Putting the slime on the player forces contact at once.
        slime.transform.position = play.Player.transform.position;
        play.Do("wait 0.05");
        // Contact halves the move speed and fades the body skeleton's alpha to about 0.57 without
        // killing the slime.
        Assert.Equal(play.Game.initialMoveSpeed / 2, play.Player.movementSpeed);
        Assert.Equal(0.57f, play.Player.bodyAnimation.Skeleton.a, 2);
        Assert.Equal(0, play.Game.playerSlimeKillCount);
        // After 3.2 more seconds, speed and alpha are back to normal, so the slow ends within that
        // time.
        play.Do("wait 3.2");
        Assert.Equal(play.Game.initialMoveSpeed, play.Player.movementSpeed);
        Assert.Equal(1f, play.Player.bodyAnimation.Skeleton.a);
    }

    [Fact]
    public void ADummyHitBySwordCountsAndBurstsIntoPieces()
    {
        using Play play = Play.Running();
        WalkingTree dummy = AIManager.Instance.trees[0];
        dummy.transform.position = play.Player.transform.position + new Vector3(1.8f, 0.3f, 0);
        int pieces = ActivePieces();
        play.Do("attack", "wait 0.05");
        Assert.Equal(1, play.Game.playerHitDummyCount);
        Assert.Equal(1, play.Save.hitDummyProgressCount);
        // A hit adds 4 to 10 pieces and tints the dummy's head full red with zero green.
        Assert.InRange(ActivePieces() - pieces, 4, 10);
        Assert.Equal(1f, dummy.headAnimation.Skeleton.r);
        Assert.Equal(0f, dummy.headAnimation.Skeleton.g);
    }

    [Fact]
    public void AKilledRivalComesBackIntoPlayElsewhere()
    {
        using Play play = Play.Running();
        Ninja rival = play.RivalInReach();
        play.Do("attack", "wait 0.5");
        Assert.True(rival.isDead);
        play.Do("wait 2");
        Assert.True(rival.gameObject.activeSelf);
        Assert.False(rival.isDead);
        // Within two seconds the rival is active and alive again, more than 15 units from the
        // player.
        Assert.True(Vector2.Distance(rival.transform.position, play.Player.transform.position) > 15);
    }
}
