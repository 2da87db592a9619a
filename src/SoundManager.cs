/*
 * Plays clips on five fixed audio sources, each time reusing the source whose last start is
 * oldest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Total audro sources for sound effects.
	/// </summary>

	public AudioSource sourceA;
	private float startTimeA;

	public AudioSource sourceB;
	private float startTimeB;

	public AudioSource sourceC;
	private float startTimeC;

	public AudioSource sourceD;
	private float startTimeD;

	public AudioSource sourceE;
	/// <summary>
	/// Because E starts at -1, the first clip goes to E. After that, ties at 0 go to A, then B, C
	/// and D.
	/// </summary>
	private float startTimeE = -1;

	/// <summary>
	/// Run through the audio sources and play sound based on whichever one is free.
	/// </summary>
	public void PlaySound(AudioClip clip)
	{
		float leastTime = -999f;
		int sourceUsed = 0;

		// leastTime starts at -999, so this is always true and A is the first candidate.
		if(startTimeA < leastTime || leastTime == -999f)
			leastTime = startTimeA;
		// The comparison is strict, so a source only wins when its start time is strictly earlier,
		// and on a tie the earlier letter is kept.
		if(startTimeB < leastTime)
		{
			leastTime = startTimeB;
			sourceUsed = 1;
		}
		if(startTimeC < leastTime)
		{
			leastTime = startTimeC;
			sourceUsed = 2;
		}
		if(startTimeD < leastTime)
		{
			leastTime = startTimeD;
			sourceUsed = 3;
		}
		if(startTimeE < leastTime)
		{
			leastTime = startTimeE;
			sourceUsed = 4;
		}

		if(sourceUsed == 0)
		{
			sourceA.clip = clip;
			sourceA.Play();
			startTimeA = Time.time;
			leastTime = startTimeA;
		}
		else if(sourceUsed == 1)
		{
			sourceB.clip = clip;
			sourceB.Play();
			startTimeB = Time.time;
		}
		else if(sourceUsed == 2)
		{
            sourceC.clip = clip;
            sourceC.Play();
            startTimeC = Time.time;
		}
		else if(sourceUsed == 3)
		{
			sourceD.clip = clip;
			sourceD.Play();
			startTimeD = Time.time;
		}
		else if(sourceUsed == 4)
		{          
			sourceE.clip = clip;
			sourceE.Play();
			startTimeE = Time.time;
		}
	}

	// Stop the sound after the given duration.
    IEnumerator StopSound (AudioSource source, float duration)
    {
		// The wait uses scaled time.
		yield return new WaitForSeconds(duration);
        source.Stop();
    }
}
