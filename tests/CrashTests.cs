/*
 * Checks what a crash, an explosion and a coin pickup do to the running penguin, each test
 * starting a fresh level with Play.Level and waiting two seconds first. Time moves through
 * session.Wait or single Engine.Frame calls of Session.FrameSeconds, and objects are put in the
 * penguin's way with Play.Place or Play.Touch. Results are read back through Play's score, body
 * and animation lookups, and Engine.Errors must stay empty after the coin shower's edge cases.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CrashTests
{
    [Fact]
    public void CrashWithoutPowerupCostsRollsSlowsAndShowersCoins()
    {
        Session session = Play.Level();
        session.Wait(2);
        int score = Play.Score;
        GameObject rock = Play.Place(ObjectType.Obstacle, Play.Penguin.position.x + 0.5f);
        float speed = 0;
        // speed holds the x velocity read just before the frame that hides the rock, so the ratio
        // checked below spans only the hit.
        for (int i = 0; i < 5 && rock.activeSelf; i++)
        {
            speed = Play.Body.velocity.x;
            Engine.Frame(Session.FrameSeconds);
        }
        Assert.False(rock.activeSelf);
        Assert.Equal(score - 200, Play.Score);
        // A kept speed of 75 to 85 percent: 10 before the hit allows 7.5 to 8.5 after.
        Assert.InRange(Play.Body.velocity.x / speed, 0.75f, 0.85f);
        session.Wait(0.7f);
        Assert.Equal("Penguin_Roll", Play.Playing);
        // Shower coins are active Coin_ objects with their collider off.
        Assert.True(Engine.Objects.Count(o => o.name.StartsWith("Coin_") && o.activeSelf && !o.GetComponent<Collider2D>().enabled) >= 20);
        // A powerup taken during the shower still lets its coins go back to the pool.
        Play.Ski.EnterPowerupState(PowerupState.Belly);
        session.Wait(3.1f);
        Assert.Equal(0, Engine.Objects.Count(o => o.name.StartsWith("Coin_") && o.activeSelf && !o.GetComponent<Collider2D>().enabled));
        // With every coin out on the slope, a shower has none to throw.
        while (Play.Ski.coinPool.Deploy() != null) { }
        Play.Ski.CoinShower();
        session.Wait(0.7f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ExplosionDentsTheSnowShakesAndPushes()
    {
        Session session = Play.Level();
        session.Wait(2);
        GameObject barrel = Play.Place(ObjectType.Explosive, Play.Penguin.position.x + 2);
        TerrainSlice slice = Play.Cake.terrainSlices[Play.Cake.WorldXToTerrainX(barrel.transform.position.x)];
        float height = slice.GetHeight(), speed = Play.Body.velocity.x;
        barrel.transform.GetChild(0).GetComponent<FractureObject>().SpawnPieces();
        Assert.True(Play.Body.velocity.x > speed + 1);
        Assert.Equal(300, Play.Score);
        // The slice's height stays put while its vertexB sinks by 0.7, checked to three decimals.
        Assert.Equal(height, slice.GetHeight());
        Assert.Equal(height - 0.7f, slice.vertexB.y, 3);
        session.Wait(0.1f);
        // The camera's lead over the penguin must differ from 8 at one decimal place, 8 being the
        // lead PenguinTests finds in steady flight.
        Assert.NotEqual(8f, Camera.main.transform.position.x - Play.Penguin.position.x, 1);
        // The sleigh rides into an explosive at no cost.
        session.Wait(0.5f);
        Play.Ski.EnterPowerupState(PowerupState.Sleigh);
        int score = Play.Score;
        GameObject second = Play.Touch(session, ObjectType.Explosive);
        Assert.False(second.activeSelf);
        Assert.Equal(score, Play.Score);
        Assert.Equal(PowerupState.Sleigh, Play.Ski.GetPowerupState());
    }

    [Fact]
    public void CoinTouchedByThePenguinGivesTenAndGoesBackToItsPool()
    {
        Session session = Play.Level();
        session.Wait(2);
        int score = Play.Score;
        GameObject coin = Play.Touch(session, ObjectType.Coin);
        Assert.Equal(score + 10, Play.Score);
        Assert.Equal(1, Play.Get<UpdateScore>("ScoreText").collectedWithPenguin);
        Assert.True(Play.ReturnsToPool(coin, 0.6f));
    }
}
