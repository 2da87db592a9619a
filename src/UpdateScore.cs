/*
 * Keeps the score as the text of its Text component, starting at 500, and parses it back whenever
 * it is read or changed. A result below zero is clamped to 0 and starts the death sequence. After
 * 1.1 s of scaled time, that sequence freezes time and shows the dead dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpdateScore : MonoBehaviour {
	
	public GameObject deadDialog;


	[HideInInspector]
	public int collectedWithFinger;
	[HideInInspector]
	public int collectedWithPenguin;
	[HideInInspector]
	public int collectedRawAmount;
	[HideInInspector]
	public int collectedTotalAmount;


	private Text text;
	private bool deadDialogTriggered;


	private void Awake () {
		text = GetComponent<Text>();
		IncrementScore(500);
	}

	public void IncrementScore (int amount) {
		if (deadDialogTriggered) return;

		// The text must hold a plain integer, or int.Parse throws.
		int latestScore = int.Parse(text.text) + amount;
		
		if (latestScore < 0) {
			latestScore = 0;
			PerformKill();
		}
		
		text.text = latestScore.ToString();

		// Only the coin amounts 10 and 5 count as pickups; other amounts change the score alone.
		if (amount == 10) {
			collectedWithPenguin++;
			collectedRawAmount++;
			collectedTotalAmount += amount;
		}
		else if (amount == 5) {
			collectedWithFinger++;
			collectedRawAmount++;
			collectedTotalAmount += amount;
		}
	}

	public void SetScore (int amount) {
		text.text = amount.ToString();
	}

	public int GetScore () {
		return int.Parse(text.text);
	}

	public void PerformKill () {
		if (!deadDialogTriggered) {
			StartCoroutine(Kill());
		}
	}

	private IEnumerator Kill () {
		if (deadDialogTriggered) yield break;

		// While set, this flag blocks further score changes and repeat kills; it is cleared once
		// the dialog is shown.
		deadDialogTriggered = true;
		
		// WaitForSeconds uses scaled time, so a time scale already at 0 would hold the dialog
		// back.
		yield return new WaitForSeconds(1.1f);
		
		Time.timeScale = 0f;
		deadDialog.SetActive(true);
		
		deadDialogTriggered = false;
	}

}
