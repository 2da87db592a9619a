/*
 * Runs the end-of-level screen. On enable it works out the distance and coin scores and sends them
 * as an analytics event. It then hides every element, fades the panel in and eases game time down
 * to zero, and plays a timed sequence of trophy, ribbon, stars and score pops. The continue and
 * highscore buttons appear and become clickable only when that sequence ends. PostHighscore hands
 * the total to ShowLeaderboard on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;


public class LevelWin : MonoBehaviour {

	public Sprite goldSprite;
	public Sprite silverSprite;
	public Sprite bronzeSprite;

	public GameObject buttonContinue;
	public GameObject buttonHighscore;
	
	public RectTransform trophyImage;
	public RectTransform ribbon;
	public Text ribbonText;

	public List<RectTransform> starParents = new List<RectTransform>();
	/// <summary>
	/// Filled in OnEnable with the first child of each star parent; each parent swings while its
	/// child spins and grows.
	/// </summary>
	private List<RectTransform> starChilds = new List<RectTransform>();
	
	public ScaleAndPopText timeScore;
	public ScaleAndPopText toppleScore;
	public ScaleAndPopText bonusPenalty;
	public ScaleAndPopText totalScore;

	public UpdateScore updateScore;
	public UpdateDistance updateDistance;

	private CanvasGroup canvasGroup;
	
	private float opacity;
	private int scoreTime;
	private int scoreTopple;
	private int scoreTotal;
		
	
	private void Awake () {
		canvasGroup = GetComponent <CanvasGroup>();
		
	}

	
	void OnEnable () {
		foreach (RectTransform parent in starParents) {
			starChilds.Add(parent.transform.GetChild(0).GetComponent<RectTransform>());
		}
		
		// Both parts are multiplied by 100, so 37 m and a score of 520 give 3700 + 52000 = 55700.
		scoreTime = updateDistance.GetDistance() * 100;
		scoreTopple = updateScore.GetScore() * 100;

		scoreTotal = scoreTime + scoreTopple;
		
		if (scoreTotal < 0) {
			scoreTotal = 0;
		}



		// log highscores
		string eventName = "Highscores";
		var highscores = new Dictionary<string,object>(){
				{"ScoreDistance", scoreTime},
				{"ScoreCoins", scoreTopple},
				{"ScoreTotal", scoreTotal}
		};
		// Sends the three values under one custom analytics event named Highscores.
		Analytics.CustomEvent(eventName, highscores);
		
		
		
		
		// The trophy is set to the gold sprite whatever the score.
		trophyImage.gameObject.GetComponent<Image>().sprite = goldSprite;
		
		
		
		// opacity is never assigned here, so the panel starts fully transparent.
		canvasGroup.alpha = opacity;
		trophyImage.localScale = new Vector3(0,0,0);
		ribbon.localScale = new Vector3(0,0,0);
		ribbonText.color = new Color(1f,1f,0,0);
		
		buttonContinue.GetComponent<CanvasGroup>().alpha = 0;
		// Buttons stay disabled until FinishLevel, so they cannot be pressed mid-animation.
		buttonContinue.GetComponent<Button>().enabled = false;
		
		buttonHighscore.GetComponent<CanvasGroup>().alpha = 0;
		buttonHighscore.GetComponent<Button>().enabled = false;

		for (int i = 0; i < starChilds.Count; i++) {
			starChilds[i].localScale = new Vector3(0,0,0);
			// Each star starts at zero scale with a fixed yellow tint.
			starChilds[i].gameObject.GetComponent<Image>().color = new Color(0.98f,0.96f,0.24f);
		}
		
		
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.8f, ((float x) => canvasGroup.alpha = x)));
		// Time.timeScale eases from 1 to 0 over the same 0.8, freezing gameplay behind the panel.
		StartCoroutine(TimeUtil.ChangeFloatOverTime(1f, 0f, 0.8f, ((float x) => Time.timeScale = x)));

		StartCoroutine(SequenceTrophy());
	}
	
	
	/// <summary>
	/// Each step restarts the shared TimeUtil timer with true, then polls it with false once per
	/// frame until it reports the duration elapsed. The waits add up to 4.35 s: 0.8 + 0.3 + 0.25 +
	/// 0.1 + 0.1 + 0.6 + 0.7 + 0.7 + 0.8.
	/// </summary>
	private IEnumerator SequenceTrophy () {
		
		TimeUtil.CheckTimer(0.8f, true);
		while (TimeUtil.CheckTimer(0.8f, false) == false) yield return 0;
		// The stars animate in parallel with the trophy steps below.
		StartCoroutine(GrowStars());
		
		TimeUtil.CheckTimer(0.3f, true);
		while (TimeUtil.CheckTimer(0.3f, false) == false) yield return 0;
		
		// The trophy spins in from -220 degrees and overshoots to 1.7 scale, then settles back to
		// 1.
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1.7f, 0.25f, ((float x) => trophyImage.localScale = new Vector3(x, x, x))));
		StartCoroutine(TimeUtil.ChangeFloatOverTime(-220f, 0f, 0.25f, ((float x) => trophyImage.rotation = Quaternion.Euler(0f, 0f, x))));
		
		TimeUtil.CheckTimer(0.25f, true);
		while (TimeUtil.CheckTimer(0.25f, false) == false) yield return 0;
		
		StartCoroutine(TimeUtil.ChangeFloatOverTime(1.7f, 1f, 0.15f, ((float x) => trophyImage.localScale = new Vector3(x, x, x))));
		
		TimeUtil.CheckTimer(0.1f, true);
		while (TimeUtil.CheckTimer(0.1f, false) == false) yield return 0;
		
		// The ribbon stretches horizontally to 1.2, then eases back to 1 while its text fades in.
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1.2f, 0.1f, ((float x) => ribbon.localScale = new Vector3(x, 1f, 1f))));
		
		TimeUtil.CheckTimer(0.1f, true);
		while (TimeUtil.CheckTimer(0.1f, false) == false) yield return 0;
		
		StartCoroutine(TimeUtil.ChangeFloatOverTime(1.2f, 1f, 0.1f, ((float x) => ribbon.localScale = new Vector3(x, 1f, 1f))));
		
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.3f, ((float x) => ribbonText.color = new Color(1f,1f,0,x))));
		
		TimeUtil.CheckTimer(0.6f, true);
		while (TimeUtil.CheckTimer(0.6f, false) == false) yield return 0;
		
		// The three scores pop one after another, 0.7 s apart.
		timeScore.Scale(scoreTime);
		
		TimeUtil.CheckTimer(0.7f, true);
		while (TimeUtil.CheckTimer(0.7f, false) == false) yield return 0;
		
		toppleScore.Scale(scoreTopple);
		
		TimeUtil.CheckTimer(0.7f, true);
		while (TimeUtil.CheckTimer(0.7f, false) == false) yield return 0;
		
		totalScore.Scale(scoreTotal);
		
		TimeUtil.CheckTimer(0.8f, true);
		while (TimeUtil.CheckTimer(0.8f, false) == false) yield return 0;

		FinishLevel();
	}
	
	
	
	
	public void FinishLevel () {
		buttonContinue.GetComponent<CanvasGroup>().alpha = 1;
		buttonContinue.GetComponent<Button>().enabled = true;
		
		buttonHighscore.GetComponent<CanvasGroup>().alpha = 1;
		buttonHighscore.GetComponent<Button>().enabled = true;
	}


	public void PostHighscore () {
		// This needs a ShowLeaderboard component on the same GameObject.
		GetComponent<ShowLeaderboard>().DisplayLeaderboard(scoreTotal);
	}



	/// <summary>
	/// Animates three rows of two stars, pairing indices 0 with 3, 1 with 4 and 2 with 5, so
	/// starParents needs at least six entries. Within a pair the parents rotate in opposite
	/// directions. Each later row starts 0.25 s after the previous one, with smaller swings and
	/// shorter times: 200/2000 over 0.6 s, then 175/1500 over 0.5 s, then 150/1000 over 0.4 s.
	/// </summary>
	private IEnumerator GrowStars () {

		// top row

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 200f, 0.6f, ((float x) => starParents[0].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		StartCoroutine(TimeUtil.ChangeFloatOverTime(2000f, 0f, 0.6f, ((float x) => starChilds[0].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.4f, ((float x) => starChilds[0].localScale = new Vector3(x, x, x)), 1));

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, -200f, 0.6f, ((float x) => starParents[3].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		StartCoroutine(TimeUtil.ChangeFloatOverTime(2000f, 0f, 0.6f, ((float x) => starChilds[3].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.4f, ((float x) => starChilds[3].localScale = new Vector3(x, x, x)), 1));
		
		// The rows keep their own start, so the shared timer that SequenceTrophy waits on is left
		// alone.
		float rowStart = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup <= rowStart + 0.25f) yield return 0;
		
		
		
		// mid row

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 175f, 0.5f, ((float x) => starParents[1].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		StartCoroutine(TimeUtil.ChangeFloatOverTime(1500f, 0f, 0.5f, ((float x) => starChilds[1].rotation = Quaternion.Euler(0f, 0f, x)), 1));

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.3f, ((float x) => starChilds[1].localScale = new Vector3(x, x, x)), 1));

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, -175f, 0.5f, ((float x) => starParents[4].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		StartCoroutine(TimeUtil.ChangeFloatOverTime(1500f, 0f, 0.5f, ((float x) => starChilds[4].rotation = Quaternion.Euler(0f, 0f, x)), 1));

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.3f, ((float x) => starChilds[4].localScale = new Vector3(x, x, x)), 1));
		
		rowStart = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup <= rowStart + 0.25f) yield return 0;



		// bottom row

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 150f, 0.4f, ((float x) => starParents[2].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		StartCoroutine(TimeUtil.ChangeFloatOverTime(1000f, 0f, 0.4f, ((float x) => starChilds[2].rotation = Quaternion.Euler(0f, 0f, x)), 1));

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.2f, ((float x) => starChilds[2].localScale = new Vector3(x, x, x)), 1));

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, -150f, 0.4f, ((float x) => starParents[5].rotation = Quaternion.Euler(0f, 0f, x)), 1));
		StartCoroutine(TimeUtil.ChangeFloatOverTime(1000f, 0f, 0.4f, ((float x) => starChilds[5].rotation = Quaternion.Euler(0f, 0f, x)), 1));

		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, 1f, 0.2f, ((float x) => starChilds[5].localScale = new Vector3(x, x, x)), 1));

	}
	
	
}
