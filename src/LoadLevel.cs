/*
 * Hides the button's parent image and the button itself, shows the loading text, then loads the
 * scene at the given build index, which is 1 by default.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class LoadLevel : MonoBehaviour {

	public GameObject button;
	public GameObject loadingText;

	public void Load (int levelNumber = 1) {
		button.transform.parent.gameObject.GetComponent<UnityEngine.UI.Image>().enabled = false;
		button.SetActive(false);
		loadingText.SetActive(true);
		SceneManager.LoadScene(levelNumber);
	}

}
