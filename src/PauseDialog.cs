/*
 * Pauses the game while this dialog is active. Enabling it hides the listed in-game GUI elements
 * and stops time, and Continue undoes both and deactivates the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseDialog : MonoBehaviour {

	public List<GameObject> ingameGuiElements = new List<GameObject>();

	private void HideGui (bool hide = true) {
		foreach (GameObject element in ingameGuiElements) {
			element.SetActive(!hide);
		}
	}
	
	private void ShowGui () {
		HideGui(false);
	}

	public void OnEnable () {
		HideGui();
		Time.timeScale = 0f;
	}

	public void Continue () {
		ShowGui();
		gameObject.SetActive(false);
		Time.timeScale = 1f;
	}

}
