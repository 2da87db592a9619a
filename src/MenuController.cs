/*
 * Controls the level's music and scene changes. Awake selects the main loop and remembers the
 * volume set on the AudioSource, and Start fades it in from silence. The public methods switch
 * clips, fade out, pause, restart the level or return to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MenuController : MonoBehaviour {

	public AudioClip mainLoop;
	public AudioClip winMusic;

	public GameObject pauseDialog;

	private AudioSource audioSource;

	private float musicVolume;
	
	private void Awake () {
		audioSource = GetComponent<AudioSource>();
		audioSource.clip = mainLoop;
		// Fades always run between 0 and this stored volume, not the source's current volume.
		musicVolume = audioSource.volume;
	}

	private void Start () {
		FadeInMusic(1.5f);
	}

	public void SetMusicMainLoop () {
		audioSource.clip = mainLoop;
	}

	public void SetMusicWin () {
		audioSource.clip = winMusic;
	}

	public void SetLooping (bool doLoop) {
		audioSource.loop = doLoop;
	}

	public void FadeOutMusic (float fadeDuration) {
		StartCoroutine(TimeUtil.ChangeFloatOverTime(musicVolume, 0f, fadeDuration, ((float x) => audioSource.volume = x)));
		// StopMusic polls the shared timer restarted here, so the source stops only once the
		// fade's full duration has passed.
		TimeUtil.CheckTimer(fadeDuration, true);
		StartCoroutine(StopMusic(fadeDuration));
	}

	public void FadeInMusic (float fadeDuration) {
		audioSource.Play();
		StartCoroutine(TimeUtil.ChangeFloatOverTime(0f, musicVolume, fadeDuration, ((float x) => audioSource.volume = x)));
	}

	public IEnumerator StopMusic (float fadeDuration) {
		while (TimeUtil.CheckTimer(fadeDuration, false) == false) yield return 0;
		audioSource.Stop();
	}

	public void RestartLevel () {
		// The current scene is reloaded by name.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		Time.timeScale = 1f;
	}

	public void PauseGame () {
		pauseDialog.SetActive(true);
	}

	public void LoadMainMenu () {
		// Time scale is restored because the pause dialog, the end screen and the death sequence
		// all set it to 0.
		Time.timeScale = 1f;
		SceneManager.LoadScene(0);
	}

}
