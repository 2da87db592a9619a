/*
 * Counts a number up from zero while scaling the text to double size, then snaps it back to normal
 * size.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScaleAndPopText : MonoBehaviour
{
	/// <summary>
	/// Set coin counter.
	/// </summary>

	private Text text;
	private RectTransform rect;

	void Awake ()
	{
		text = GetComponent<Text>();
		rect = GetComponent<RectTransform>();
	}

	void Start()
	{
		text.text = string.Empty;
	}


	/// <summary>
	/// Scale the up and down
	/// </summary>

	public void Scale(float goalValue)
	{
		StartCoroutine(PerformScaling(goalValue));
	}

	IEnumerator PerformScaling(float goalValue)
	{
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0, goalValue, 0.45f, delegate(float x){ text.text = ((int) x).ToString("# ##0"); }));
        
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0, 2, 0.45f, delegate(float x){ rect.localScale = new Vector3(x, x, x); }));

		// The timer is the static one in TimeUtil, so any other caller that restarts it changes
		// how long this wait lasts.
		TimeUtil.CheckTimer(0.45f,true);
		while(!TimeUtil.CheckTimer(0.45f, false))
			yield return null;

		StartCoroutine(TimeUtil.ChangeFloatOverTime(2, 1, 0.02f, delegate(float x){ rect.localScale = new Vector3(x, x, x); }));
	}
}
