/*
 * Awards coin points when the skier, or the coin's own collider, enters this trigger. It reports
 * the pickup to SnowTerrain, then flies the coin toward a point near the top-left of the screen
 * before handing it back to its pool. A skier contact earns 10 points and the other accepted case
 * earns 5.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinTrigger : MonoBehaviour {
	
	public SnowTerrain snowTerrain;
	
	public GameObject scoreText;
	
	public ParticleSystem particleEffect;
	public AudioClip coinCollectSound;

	private UpdateScore updateScore;

	private void Start () {
		updateScore = scoreText.GetComponent<UpdateScore>();
	}
	
	public void OnTriggerEnter2D (Collider2D other) {
		if (other.gameObject.GetComponent<SkiManager>() != null || other == gameObject.GetComponent<Collider2D>()) {
			// UpdateScore tells pickups apart by these two exact amounts, so changing them also
			// changes what it counts.
			int collectedAmount = other.gameObject.GetComponent<SkiManager>() != null ? 10 : 5;
			
			snowTerrain.TriggerCoin(gameObject, other.gameObject);
			
			StartCoroutine(FloatToGUI(collectedAmount));
		}
	}

	private IEnumerator FloatToGUI (int amount) {

		particleEffect.Play();
		snowTerrain.PlaySound(coinCollectSound);

		int sliceIndex = snowTerrain.terrainCake.WorldXToTerrainX(gameObject.transform.position.x);
		// Frees the terrain slice under the coin so that slice no longer refers to it.
		snowTerrain.terrainCake.terrainSlices[sliceIndex].ownedElement = null;

		// With the collider off, the coin cannot trigger again while it is flying.
		GetComponent<Collider2D>().enabled = false;

		float timer = Time.time;
		float startTime = timer;

		// The goal is where a ray through 4% of the width and 90% of the height hits the collider
		// on the camera's first child.
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.04f, Screen.height * 0.9f, 0f));
		RaycastHit hit;
		Camera.main.transform.GetChild(0).gameObject.GetComponent<Collider>().Raycast(ray, out hit, 100f);
		

		Vector3 startPos = gameObject.transform.position;
		Vector3 goalPos = hit.point;
		Vector3 startCam = Camera.main.transform.position;

		updateScore.IncrementScore(amount);
		
		while (Time.time - startTime < 0.5f) {
			
			// Both ends of the flight move with the camera, so the coin keeps its screen path
			// while the view scrolls.
			Vector3 cameraOffset = Camera.main.transform.position - startCam;
			
			Vector3 startLerp = startPos + cameraOffset;
			Vector3 goalLerp = goalPos + cameraOffset;
			
			
			// The timer advances by deltaTime, so the flight lasts 0.5 s of scaled time.
			gameObject.transform.position = Vector3.Lerp(startLerp, goalLerp, Mathf.InverseLerp(startTime, startTime + 0.5f, timer));
			
			timer += Time.deltaTime;
			
			yield return 0;
		}
		
		GetComponent<Collider2D>().enabled = true;
		
		// The collider is turned back on before the reset, so a reused coin can be collected
		// again.
		gameObject.GetComponent<PoolItem>().Reset();
	}

	
}
