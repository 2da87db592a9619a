/*
 * Briefly shows a distance in metres, growing its font and then hiding it again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DistanceInfo : MonoBehaviour
{
    /// <summary>
    /// Display distance when yeti spawns.
    /// </summary>

    private Text text;
    private Shadow shadow;

    void Awake()
    {
        text = GetComponent<Text>();
        shadow = GetComponent<Shadow>();
        shadow.enabled = false;
        text.enabled = false;
        text.fontSize = 30;
    }

    public void ShowDistanceInfo(int distance)
    {
        StartCoroutine(HideText(distance));
    }

    IEnumerator HideText(int distance)
    {
        text.text = distance + " m!";
        shadow.enabled = true;
        text.enabled = true;

        // The font growth runs on real time, but the wait below uses scaled time. The size is
        // reset to 20, not to the 30 set in Awake.
        StartCoroutine(TimeUtil.ChangeFloatOverTime(20f, 70f, 0.4f, delegate(float x){
            text.fontSize = (int) x;
        }));

        yield return new WaitForSeconds(0.9f);

        shadow.enabled = false;
        text.enabled = false;
        text.fontSize = 20;
    }
}
