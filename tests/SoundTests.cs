/*
 * Checks the sound and score-panel behaviour of a level started through Play. It covers how the
 * menu music volume rises during the tutorial and then fades and stops once the score is pushed
 * below zero, how the sound manager reuses its five voices, and how the score pill widens as the
 * score gains digits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
    [Fact]
    public void MusicFadesInThenFadesOutAndStopsAtDeath()
    {
        Session session = Play.Level(go: false);
        AudioSource music = Play.Get<AudioSource>("MenuController");
        Assert.True(music.isPlaying);
        Assert.InRange(music.volume, 0.05f, 0.5f);
        session.Wait(1.5f);
        Assert.Equal(0.8f, music.volume, 3);
        session.Run("click Go");
        // The score starts at 500 (see GoStartsTheRun), so -700 leaves -200. The test expects the
        // music to keep playing more quietly 1.3 s later and to be silent a second after that.
        Play.Get<UpdateScore>("ScoreText").IncrementScore(-700);
        session.Wait(1.3f);
        Assert.True(music.isPlaying && music.volume < 0.8f);
        session.Wait(1);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void EffectsTakeTheOldestOfFiveVoices()
    {
        Session session = Play.Level();
        for (int i = 0; i < 6; i++)
        {
            // Only a name is set on each clip, because the assertion below tells the voices apart
            // by clip name.
            Play.Get<SoundManager>("SoundManager").PlaySound(new AudioClip { name = "effect" + i });
            session.Wait(0.05f);
        }
        // The first goes to the fifth voice, the next four to the others, the sixth to the oldest.
        Assert.Equal(new[] { "effect1", "effect2", "effect3", "effect4", "effect5" }, Play.Find("SoundManager").GetComponents<AudioSource>().Select(a => a.clip.name));
    }

    [Fact]
    public void ScorePillWidensWithTheDigits()
    {
        Session session = Play.Level();
        RectTransform pill = (RectTransform)Play.Find("ScorePanel").transform;
        session.Wait(0.05f);
        // At the start the score is 500, three digits, which gives a width of 80.
        Assert.Equal(80f, pill.sizeDelta.x);
        Play.Get<UpdateScore>("ScoreText").IncrementScore(600);
        session.Wait(0.05f);
        // The score is now 500 + 600 = 1100, four digits, which gives a width of 100.
        Assert.Equal(100f, pill.sizeDelta.x);
    }
}
