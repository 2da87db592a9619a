/*
 * Covers the start of the game. Clicking Play shows the loading text and disables the panel image
 * before the Level scene becomes active. The menu sets 1280x720, hides the white overlay and signs
 * in the local user. The tutorial holds time at zero and its pages wrap both ways. Go resumes time
 * and starts the score at 500, and the error log stays empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void PlayLoadsTheLevel()
    {
        Session session = Play.Menu();
        session.Run("click Play");
        // This is checked before any Wait, so the loading state must appear in the same step as
        // the click.
        Assert.True(Play.Find("LoadingText").activeSelf);
        Assert.False(Play.Get<Image>("PlayPanel").enabled);
        session.Wait(0.1f);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MenuSetsTheResolutionClearsTheOverlayAndSignsIn()
    {
        Play.Menu().Wait(0.5f);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        Assert.False(Play.Find("WhiteScreen").activeSelf);
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void TutorialFreezesTimeAndItsPagesWrapBothWays()
    {
        Session session = Play.Level(go: false);
        float x = Play.Penguin.position.x;
        session.Wait(1);
        Assert.Equal(0, Time.timeScale);
        // With timeScale at 0, a second of waiting must not move the penguin at all.
        Assert.Equal(x, Play.Penguin.position.x);
        Assert.False(Play.Find("ScorePanel").activeSelf);
        Assert.False(Play.Find("Yeti").activeSelf);
        // Single throws unless exactly one tutorial page is active, so this also checks that pages
        // never overlap.
        string Page() => Engine.Objects.Single(o => o.name.StartsWith("TutorialPage") && o.activeSelf).name;
        Assert.Equal("TutorialPage1", Page());
        session.Run("click Previous");
        // Previous from the first page wraps to the last one, and TutorialPage3 shows there are
        // three pages.
        Assert.Equal("TutorialPage3", Page());
        session.Run("click Next");
        Assert.Equal("TutorialPage1", Page());
        session.Run("click Next");
        session.Run("click Next");
        // Three Next clicks step 1 to 2, 2 to 3, and 3 back to 1.
        session.Run("click Next");
        Assert.Equal("TutorialPage1", Page());
    }

    [Fact]
    public void GoStartsTheRun()
    {
        Session session = Play.Level();
        float x = Play.Penguin.position.x;
        session.Wait(2);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Play.Find("LevelStart").activeSelf);
        Assert.True(Play.Find("ScorePanel").activeSelf && Play.Find("Jump").activeSelf && Play.Find("Yeti").activeSelf);
        // The penguin must cover more than 5 units in the 2 s after Go.
        Assert.True(Play.Penguin.position.x > x + 5);
        Assert.Equal(500, Play.Score);
        Assert.Empty(Engine.Errors);
    }
}
