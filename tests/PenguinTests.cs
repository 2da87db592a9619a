/*
 * Checks the penguin's camera zoom, speed caps, run and slide animations, jumps and powerups by
 * setting the body's velocity or position directly and then advancing time with session.Wait or
 * Engine.Frame. Each test starts its own level through Play.Level and reads results back through
 * Play.Body, Play.Penguin, Play.Ski and Play.Playing.
 */
using UnityEngine;
using Xunit;

public class PenguinTests
{
    [Fact]
    public void ZoomWidensWithHeightAndWithSpeed()
    {
        Session session = Play.Level();
        Camera camera = Play.Get<Camera>("Main Camera");
        // Falling from high above the snow at the floor speed of 2: height alone widens the view.
        session.Wait(0.3f);
        Assert.Equal(2f, Play.Body.velocity.x, 3);
        Assert.InRange(camera.fieldOfView, 61f, 70f);
        session.Wait(1);
        // The velocity is set again before each of 120 frames, so speed and fall stay fixed at a
        // magnitude of about 13.9 while the camera follows.
        for (int i = 0; i < 120; i++)
        {
            Play.Body.velocity = new Vector2(12, -7);
            Engine.Frame(Session.FrameSeconds);
        }
        Assert.InRange(camera.fieldOfView, 69f, 70f);
        // The camera then sits 8 ahead of the penguin in x, to two decimals.
        Assert.Equal(8f, camera.transform.position.x - Play.Penguin.position.x, 2);
    }

    [Fact]
    public void SpeedIsCappedByPowerup()
    {
        Session session = Play.Level();
        session.Wait(2);
        foreach ((PowerupState state, float cap) in new[] { (PowerupState.None, 15f), (PowerupState.Belly, 21f), (PowerupState.Board, 27f), (PowerupState.Sleigh, 30f) })
        {
            // Leaving first means each state is entered from none rather than from the previous
            // one.
            Play.Ski.LeavePowerupState();
            Play.Ski.EnterPowerupState(state);
            Play.Body.velocity = new Vector2(100, 0);
            session.Wait(0.05f);
            // The allowed band is cap − 3 to cap + 0.3, so Belly's 21 accepts 18 to 21.3 after a
            // push to 100.
            Assert.InRange(Play.Body.velocity.magnitude, cap - 3, cap + 0.3f);
        }
    }

    [Fact]
    public void RunsBelowSevenAndSlidesAbove()
    {
        Session session = Play.Level();
        session.Wait(1.5f);
        // Frames run one at a time until the penguin is down, so the speed set next acts on the
        // ground.
        while (Play.Ski.isAirborne)
        {
            Engine.Frame(Session.FrameSeconds);
        }
        Play.Body.velocity = new Vector2(3, 0);
        session.Wait(0.05f);
        Assert.Equal("Penguin_Run", Play.Playing);
        // A magnitude of about 14.4, above seven, gives the slide.
        Play.Body.velocity = new Vector2(12, -8);
        session.Wait(0.05f);
        Assert.Equal("Penguin_Slide_Butt", Play.Playing);
    }

    [Fact]
    public void JumpsNearTheSnow()
    {
        Session session = Play.Level();
        session.Wait(2);
        session.Run("click Jump");
        session.Wait(0.05f);
        Assert.True(Play.Body.velocity.y > 0);
        Assert.Equal("Penguin_Jump", Play.Playing);
    }

    [Fact]
    public void JumpPressedTooHighIsRetriedATenthLater()
    {
        Session session = Play.Level();
        session.Wait(2);
        // Falling from 2.3 above the snow: too high now, near enough a tenth of a second later.
        Play.Penguin.position = new Vector3(Play.Penguin.position.x, Play.SnowAt(Play.Penguin.position.x) + 2.3f, 0);
        Play.Body.velocity = new Vector2(8, -12);
        session.Run("click Jump");
        // Right after the click the fall goes on: no jump is taken at 2.3 above the snow.
        Assert.True(Play.Body.velocity.y < 0);
        session.Wait(0.15f);
        Assert.True(Play.Body.velocity.y > 0);
    }

    [Fact]
    public void IconTouchedByThePenguinStartsItsPowerupUntilItsTime()
    {
        Session session = Play.Level();
        session.Wait(2);
        GameObject icon = Play.Touch(session, ObjectType.Powerup_Icon_Board);
        Assert.Equal(PowerupState.Board, Play.Ski.GetPowerupState());
        Assert.True(Play.Find("Board").activeSelf);
        // The icon is hidden and no longer counted as deployed in its pool.
        Assert.False(icon.activeSelf || icon.GetComponent<PoolItem>().deployed);
        session.Wait(10.1f);
        Assert.Equal(PowerupState.None, Play.Ski.GetPowerupState());
        Assert.False(Play.Find("Board").activeSelf);
    }

    [Fact]
    public void RocketRidesTheSnowAndSpeedStaysPerStep()
    {
        Session session = Play.Level();
        session.Wait(1);
        Play.Ski.EnterPowerupState(PowerupState.Rocket);
        session.Wait(3);
        Assert.Equal("Rocket", Play.Penguin.parent.name);
        Assert.InRange(Play.Ski.speed, 10f, 20f);
        Assert.InRange(Play.Penguin.position.y - Play.SnowAt(Play.Penguin.position.x), 0f, 2.5f);
        // 3 + 12.1 seconds into the rocket it has ended: the penguin is unparented and the rocket
        // hidden.
        session.Wait(12.1f);
        Assert.Null(Play.Penguin.parent);
        Assert.False(Play.Find("Rocket").activeSelf);
    }
}
