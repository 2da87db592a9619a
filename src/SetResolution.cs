/*
 * Switches to a fullscreen resolution 1280 wide at the device's landscape aspect ratio, then fades
 * a white image out and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetResolution : MonoBehaviour {

	private int nativeScreenWidth;
	private int nativeScreenHeight;

	private void Start () {

		nativeScreenWidth = Screen.width;
		nativeScreenHeight = Screen.height;

		// Swapping makes width the longer side, so the aspect is landscape even on a portrait
		// screen.
		if (nativeScreenHeight > nativeScreenWidth){
			int swap = nativeScreenWidth;
			nativeScreenWidth = nativeScreenHeight;
			nativeScreenHeight = swap;
		}

		int nextDivisibleWidth = 1280;
		// For example, 2340x1080 gives 1280 / 2.1667 = 590.77, which truncates to 590 and then
		// rounds up to the multiple of 4, 592.
		int nextDivisibleHeight = (int)(nextDivisibleWidth / ((float)nativeScreenWidth / nativeScreenHeight));

		for (;nextDivisibleWidth%4!=0;nextDivisibleWidth++){}
		for (;nextDivisibleHeight%4!=0;nextDivisibleHeight++){}

		nativeScreenWidth = nextDivisibleWidth;
		nativeScreenHeight = nextDivisibleHeight;

		StartCoroutine(SetResolutionWithWhiteScreen(nativeScreenWidth, nativeScreenHeight));

	}

	private IEnumerator SetResolutionWithWhiteScreen (int width, int height) {
		
		Image imageComponent = gameObject.GetComponent<Image>();

		// Waits one frame before and one after the resolution change before fading starts.
		yield return 0;
		Screen.SetResolution(width, height, true);
		yield return 0;
		Color newWhiteness = new Color(1f, 1f, 1f, 1f);
		float whiteness = 1f;
		// Alpha drops by 0.1 per frame, not per second, so the fade takes about ten frames.
		while (whiteness > 0.01f) {
			yield return 0;
			newWhiteness.a = whiteness;
			if (newWhiteness.a < 0) {
				newWhiteness.a = 0;
			}
			imageComponent.color = newWhiteness;
			whiteness -= 0.1f;
		}
		gameObject.SetActive(false);
	}

}
