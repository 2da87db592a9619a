/*
 * Draws strokes with Play.Stroke through pooled items placed ahead of the running penguin. It
 * checks the score, the count of items collected with a finger, the powerup meter and the return
 * of items to their pool. It also tests DrawStroke directly: which samples it accepts, the gap it
 * reports, its smoothing and the raw points it keeps.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StrokeTests
{
    /// <summary>
    /// This is the meter under test, read as the image fill in the range 0 to 1.
    /// </summary>
    static float Fill { get { return Play.Get<Image>("PowerupFill").fillAmount; } }

    // Strokes go through items set above the snow, clear of what the terrain placed.

    [Fact]
    public void StrokeThroughACoinGivesFive()
    {
        Session session = Play.Level();
        session.Wait(1);
        // The coin sits 15 units ahead of the penguin and 4 above the snow, so the stroke reaches
        // it before the penguin does.
        GameObject coin = Play.Place(ObjectType.Coin, Play.Penguin.position.x + 15, 4);
        Play.Stroke(session, coin.transform.position);
        // The coin adds 5 to the starting 500.
        Assert.Equal(505, Play.Score);
        Assert.Equal(1, Play.Get<UpdateScore>("ScoreText").collectedWithFinger);
        Assert.True(Play.ReturnsToPool(coin, 0.6f));
    }

    [Fact]
    public void StrokeSmashesAnObstacleForAFifthOfTheMeterAndAnExplosiveEmptiesIt()
    {
        Session session = Play.Level();
        session.Wait(1);
        GameObject rock = Play.Place(ObjectType.Obstacle, Play.Penguin.position.x + 15, 4);
        // The stroke is aimed at the first child's position rather than the item's root.
        Play.Stroke(session, rock.transform.GetChild(0).position);
        Assert.False(rock.activeSelf);
        // One smashed obstacle fills the meter from 0 to 0.2, and the score is left unchanged.
        Assert.Equal(0.2f, Fill, 3);
        Assert.Equal(500, Play.Score);
        GameObject barrel = Play.Place(ObjectType.Explosive, Play.Penguin.position.x + 18, 4);
        Play.Stroke(session, barrel.transform.GetChild(0).position);
        Assert.False(barrel.activeSelf);
        // The explosive takes the meter from 0.2 back to 0.
        Assert.Equal(0f, Fill);
    }

    [Fact]
    public void ALateFarSampleIsRefused()
    {
        Session session = Play.Level();
        DrawStroke stroke = new DrawStroke(1f, 0.2f);
        Assert.True(stroke.AddPosition(Vector2.zero));
        session.Wait(0.1f);
        // Trace: a sample 3 units away after 0.1 s is kept, and one 0.5 units further after 0.3 s
        // is kept.
        Assert.True(stroke.AddPosition(new Vector2(3, 0)));
        session.Wait(0.3f);
        Assert.True(stroke.AddPosition(new Vector2(3.5f, 0)));
        session.Wait(0.3f);
        // A jump of 6.5 units after another 0.3 s is refused.
        Assert.False(stroke.AddPosition(new Vector2(10, 0)));
        // The largest gap is the 3 units between the first two kept points, so the refused sample
        // plays no part.
        Assert.Equal(3f, stroke.GetMaximumGap());
        // Two smoothing passes give 9 points from the recorded 3 and leave those 3 as they were.
        Assert.Equal(9, stroke.GetSmoothedPositions(2).Count);
        // The raw list still holds only the three accepted samples, unchanged by the smoothing
        // call.
        Assert.Equal(new[] { Vector2.zero, new Vector2(3, 0), new Vector2(3.5f, 0) }, stroke.GetPositions());
    }
}
