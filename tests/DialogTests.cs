/*
 * Drives the dead, win and pause dialogs through host commands given to session.Run, such as
 * clicking a button by name or setting the next ad's outcome, and checks texts, visible panels,
 * Time.timeScale, analytics events and the stored leaderboard best. OutOfCoins, shared by three
 * tests, ends a run by taking 700 off the score and waiting for the dialog. Each ad outcome is set
 * by a run command ahead of the WatchVideo click.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

public class DialogTests
{
    static Session OutOfCoins()
    {
        Session session = Play.Level();
        session.Wait(1);
        Play.Get<UpdateScore>("ScoreText").IncrementScore(-700);
        // 1.2 seconds is the wait these tests allow for the dead dialog to appear once the score
        // has run out.
        session.Wait(1.2f);
        return session;
    }

    [Fact]
    public void ScoreBelowZeroClampsAndOpensTheDeadDialog()
    {
        OutOfCoins();
        Assert.Equal(0, Play.Score);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Play.Find("DeadDialog").activeSelf);
        // Here the sentence is followed by a blank line and more text; after a continued run it
        // stands alone.
        Assert.StartsWith("You ran out of coins!\n\n", Play.Text("Message"));
        Assert.False(Play.Find("ScorePanel").activeSelf);
    }

    [Fact]
    public void YetiCatchOpensTheDeadDialog()
    {
        Session session = Play.Level();
        session.Wait(0.2f);
        Assert.Equal("30 m!", Play.Text("DistanceInfo"));
        Play.Get<SnowTerrain>("SnowTerrain").LowerYetiDistance(100);
        session.Wait(1.2f);
        Assert.True(Play.Find("DeadDialog").activeSelf);
        Assert.StartsWith("The Yeti caught you!", Play.Text("Message"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void FinishedVideoContinuesTheRunOnce()
    {
        Session session = OutOfCoins();
        session.Run("ad finished");
        session.Run("click WatchVideo");
        // Watching to the end leaves the score at 400 and time running again.
        Assert.Equal(400, Play.Score);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Play.Find("DeadDialog").activeSelf);
        Assert.True(Play.Find("ScorePanel").activeSelf && Play.Find("Jump").activeSelf);
        Play.Get<UpdateScore>("ScoreText").IncrementScore(-700);
        session.Wait(1.2f);
        Assert.Equal("You ran out of coins!", Play.Text("Message"));
        Assert.False(Play.Find("WatchVideo").activeSelf);
    }

    [Fact]
    public void SkippedFailedAndMissingVideosEachSaySo()
    {
        // Each tuple holds the ad outcome command, the start of the message and the videoResult
        // value sent to analytics.
        foreach ((string ad, string message, string result) in new[] { ("skipped", "You skipped the ad.", "VideoSkipped"), ("failed", "No video available", "VideoFailed"), ("none", "No video available", "AdsNotReady") })
        {
            Session session = OutOfCoins();
            session.Run("ad " + ad);
            session.Run("click WatchVideo");
            Assert.StartsWith(message, Play.Text("Message"));
            // Last() reads the parameters of the newest analytics event.
            Assert.Equal(result, Analytics.events.Last().Value["videoResult"]);
            Assert.False(Play.Find("WatchVideo").activeSelf);
            Assert.Equal(0, Time.timeScale);
        }
    }

    [Fact]
    public void WinScreenTotalsButtonsHighscoreAndContinue()
    {
        Session session = Play.Level();
        session.Wait(2);
        Play.Get<SnowTerrain>("SnowTerrain").LowerYetiDistance(100);
        session.Wait(1.2f);
        session.Run("click Finish");
        // Worked: a distance of 40 and a score of 250 give 4000 + 25000 = 29000.
        int total = Play.Get<UpdateDistance>("DistanceText").GetDistance() * 100 + Play.Score * 100;
        Assert.True(Play.Find("LevelWin").activeSelf);
        AudioSource music = Play.Get<AudioSource>("MenuController");
        Assert.True(music.isPlaying && music.clip.name == "WinMusic" && !music.loop);
        // Click returns a refusal string rather than clicking, since Continue is not enabled yet.
        Assert.Equal("button Continue is disabled", session.Click("Continue"));
        session.Wait(6);
        // Spaces are stripped so that a grouped figure such as 29 000 parses.
        Assert.Equal(total, int.Parse(Play.Text("TotalScore").Replace(" ", "")));
        session.Run("click Highscore");
        Assert.Equal(total, ((PlayGamesPlatform)Social.Active).best["LEADERBOARD_ID"]);
        session.Run("click Continue");
        session.Wait(0.1f);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.True(Play.Find("LevelStart").activeSelf);
    }

    [Fact]
    public void PauseFreezesAndHidesTheHudAndResumeRestoresBoth()
    {
        Session session = Play.Level();
        session.Wait(1);
        session.Run("click Pause");
        float x = Play.Penguin.position.x;
        session.Wait(0.5f);
        // No movement while paused: x is the same half a second later.
        Assert.Equal(x, Play.Penguin.position.x);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Play.Find("ScorePanel").activeSelf);
        session.Run("click Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.Find("ScorePanel").activeSelf);
        Assert.False(Play.Find("PauseDialog").activeSelf);
        session.Run("click Pause");
        session.Run("click Menu");
        session.Wait(0.1f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // Leaving through Menu still restores normal time in the main menu.
        Assert.Equal(1, Time.timeScale);
    }
}
