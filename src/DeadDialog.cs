using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class DeadDialog : MonoBehaviour
{
    /// <summary>
    /// Shows a game over dialog, which is suggest a rewarded ad, or completed if there was no ad found, or after the player chooses to skip the add or finishes it. 
    /// </summary>

    public UpdateScore updateScore;
    public MenuController menuController;
    public GameObject canvasLevelWin;
    public Yeti yeti;

    private Text text;
    public List<GameObject> ingameGuiElements = new List<GameObject>();

    private int nbContinuesUsed;

    // Report "LaunchedLevel", "Event"
    // Finds the text to display on the dialog.

    void Awake()
    {
        // The first child must hold the message Text.
        text = transform.GetChild(0).GetComponent<Text>();

        // Analytics: report the beginning of the level.
        string eventString = "LaunchedLevel";
        var eventDictionary = new Dictionary<string, object>();
        eventDictionary.Add("levelLaunched", 1);
        // Sent from Awake, not OnEnable, so once per dialog instance.
        Analytics.CustomEvent(eventString, eventDictionary);
    }

    private void HideGui(bool hide=true)
    {
        foreach (GameObject go in ingameGuiElements)
        {
            // Hidden while the dialog is up; ShowGui restores them after a continue.
            go.SetActive(!hide);
        }
    }

    private void ShowGui()
    {
        HideGui(false);
    }

    public void OnEnable()
    {
        // Runs each time the dialog is shown, so the message and offer are rebuilt on every death.
        HideGui();

        // Fade the music out.

        menuController.FadeOutMusic(0.75f);

        // Analytics: report "Killed" event.

        string killType = "NoCoins";

        // A zero or negative score reports NoCoins; any positive score reports Yeti.
        if(updateScore.GetScore() > 0)
            killType = "Yeti";

        string eventString = "Killed";
        var eventDictionary = new Dictionary<string, object>();
        eventDictionary.Add("killType", killType);
        Analytics.CustomEvent(eventString, eventDictionary);

        // Check continues.

        if(nbContinuesUsed >= 1)
        {
            // After one continue the offer is dropped: this element is hidden and the message has
            // no video prompt. Only a finished ad raises the count.
            transform.GetChild(1).GetChild(1).gameObject.SetActive(false);

            if(updateScore.GetScore() <= 0)
                text.text = "You ran out of coins!";
            else
                text.text = "The Yeti caught you!";
        }
        else
        {
            if(updateScore.GetScore() <= 0)
                text.text = "You ran out of coins!\n\n<color=yellow>Watch a short video\nto continue your run?</color>";
            else
                text.text = "The Yeti caught you!\n\n<color=yellow>Watch a short video\nto continue your run?</color>";
        }
    }

    // When called starts the ad if it has been finished loading.

    public void WatchVideo()
    {
        ShowRewardedAd();
    }

    // When called complete the level and switch music, and report "FinishLevel", "Video", "ChoseNotTowatch" events.

    public void FinishLevel()
    {
        // Analytics: report the "FinishLevel" event.
        string eventString = "FinishLevel";
        var eventDictionary = new Dictionary<string, object>();
        eventDictionary.Add("collectedRAWWithFinger", updateScore.collectedWithFinger);
        eventDictionary.Add("collectedRAWWithPenguin", updateScore.collectedWithPenguin);
        eventDictionary.Add("collectedRAWTotal", updateScore.collectedRawAmount);
        eventDictionary.Add("collectedVALUETotal", updateScore.collectedTotalAmount);
        Analytics.CustomEvent(eventString, eventDictionary);

        // A skipped, failed or not-ready ad leaves the count at 0, so those runs also report
        // ChoseNotToWatch here.
        if(nbContinuesUsed == 0)
        {
            // Analytics: report the "Video" event, chose not to watch.
            string videoResult = "ChoseNotToWatch";
            eventString = "Video";
            eventDictionary = new Dictionary<string, object>();
            eventDictionary.Add("videoResult", videoResult);
            Analytics.CustomEvent(eventString, eventDictionary);
        }

        menuController.SetMusicWin();
        menuController.SetLooping(false);
        menuController.FadeInMusic(0.5f);

        canvasLevelWin.SetActive(true);
        // Hiding this dialog ends it; canvasLevelWin takes over.
        this.gameObject.SetActive(false);
    }

    // Show the rewarded add(might not be ready) and handle the found scenario.

    void ShowRewardedAd()
    {
        // The placement name must match one set up for the game in Unity Ads.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions {resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            text.text = "No video available or\nno internet connection.\n\n<color=yellow>Still a nice run!</color>";
            // Same element hidden as after a continue, so the player can only finish.
            transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
            // Analytics: report the "Video" event "AdNotReady".
            string eventString = "Video";
            var eventDictionary = new Dictionary<string, object>();
            eventDictionary.Add("videoResult", "AdsNotReady");
            Analytics.CustomEvent(eventString, eventDictionary);
        }
    }

    /// <summary>
    /// Called by Unity Ads when the ad closes.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            // A continue resets the score to 400 and unpauses, then hides the dialog.
            updateScore.SetScore(400);
            Time.timeScale = 1f;
            ShowGui();
            menuController.SetMusicMainLoop();
            menuController.SetLooping(true);
            menuController.FadeInMusic(1f);
            yeti.SetDefaultDistance();
            // Counted before hiding, so the next OnEnable no longer offers a video.
            nbContinuesUsed++;

            // Analytics: report the "Video" event, played to completion.
            string eventString = "Video";
            var eventDictionary = new Dictionary<string, object>();
            eventDictionary.Add("videoResult", "WatchedToCompletion");
            Analytics.CustomEvent(eventString, eventDictionary);

            this.gameObject.SetActive(false);
        }
        else if (result == ShowResult.Skipped)
        {
            // Skipped and failed ads give no continue; the dialog stays up until FinishLevel.
            text.text = "You skipped the ad.\n\n<color=yellow>Still a nice run!</color>";
            transform.GetChild(1).GetChild(1).gameObject.SetActive(false);

            // Analytics: report the "Video" event, skipped.
            string eventString = "Video";
            var eventDictionary = new Dictionary<string, object>();
            eventDictionary.Add("videoResult", "VideoSkipped");
            Analytics.CustomEvent(eventString, eventDictionary);
        }
        else if (result == ShowResult.Failed)
        {
            text.text = "No video available or\nno internet connection.\n\n<color=yellow>Still a nice run!</color>";
            transform.GetChild(1).GetChild(1).gameObject.SetActive(false);

            // Analytics: report the "Video" event "VideoFailed".
            string eventString = "Video";
            var eventDictionary = new Dictionary<string, object>();
            eventDictionary.Add("videoResult", "VideoFailed");
            Analytics.CustomEvent(eventString, eventDictionary);
        }
    }
}
