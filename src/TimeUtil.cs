using UnityEngine;
using System.Collections;

public class TimeUtil : MonoBehaviour
{
    /// <summary>
    /// Timing methods and effects.
    /// </summary>

	public static float timerStart = 0;

	// Wait for seconds using real time.
	
	public static IEnumerator WaitForRTSeconds (float time)
	{
		// Real time keeps counting even while Time.timeScale is 0.
		float start = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}

	// Continously check how long a timer has been running and return a boolean checking for whether the timer has been done and updetermined pending optional start paramter.
	
	public static bool CheckTimer(float duration, bool doInitialize)
	{				
        // One static start for all callers; initializing restarts every pending check.
        if(doInitialize)
            timerStart = Time.realtimeSinceStartup;
		
		// Strict comparison: still false at exactly the end.
		if(Time.realtimeSinceStartup > (timerStart + duration))
			return true;
		
		return false;
	}
    
	/// <summary>
	/// Change float value over time using real time. Run ChangeFloatOverTime(1, 0, 2, 100, delegate(float x){ float y = x; });
	/// </summary>
	public static IEnumerator ChangeFloatOverTime(float startValue, float endValue, float duration, System.Action<float> setParameter, int smoothness = 0, bool realtime = true)
	{
		float effectStart;
		float effectEnd;
		float value;

		// Real time by default, so fades and counters run while the game is paused.
		if(realtime)
			effectStart = Time.realtimeSinceStartup;
		else
			effectStart = Time.time;

		effectEnd = effectStart + duration;
		value = startValue;

		if(realtime)
		{
			while(Time.realtimeSinceStartup < effectEnd)
			{
				// Smoothness defaults to 0 here, which is linear, unlike SmoothStep's own default
				// of 1.
				value = Mathf.Lerp(startValue, endValue, SmoothStep(effectStart, effectEnd, Time.realtimeSinceStartup, smoothness));
				setParameter(value);
				yield return null;
			}
		}
		else
		{
			while(Time.time < effectEnd)
			{
				value = Mathf.Lerp(startValue, endValue, SmoothStep(effectStart, effectEnd, Time.time, smoothness));
				setParameter(value);
				yield return null;
			}
		}
		// Always ends on endValue, even when duration is 0 or less and the loop never runs.
		value = endValue;
		setParameter(value);
	}

    /// <summary>
    /// Returns the smooth step of the given to, from and value.
    /// </summary>

	public static float SmoothStep(float from, float to, float t, int smoothness = 1)
	{
		// InverseLerp clamps t to 0..1. At t 0.25, smoothness 1 gives 0.15625 and 2 gives about
		// 0.104.
		t = Mathf.InverseLerp(from, to, t);
		switch (smoothness)
		{
	        case 0: return t;
	        case 1: return t * t * (3f - 2f * t);
	        case 2: return t * t * t * (t * (6f * t - 15f) + 10f);
	        default: return t;
		}	
	}

	/// <summary>
	/// Sconds to minutes and seconds for HUD Manager whenever arguments are passed.
	/// </summary>

	public static string SecondsToMinutesAndSeconds(int seconds, bool abbreviatedText = false)
	{
		// 125 gives "2:05" abbreviated or "2m 5s" otherwise.
		int minutes = seconds / 60;
		int sec = seconds % 60;
		
		if(abbreviatedText)
			return minutes + ":" + sec.ToString("D2");
		else
			return minutes + "m " + sec + "s";
	}
}
