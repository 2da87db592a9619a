using UnityEngine;

public class PowerupTrigger : MonoBehaviour {

	public PowerupState powerupState;
	public SnowTerrain snowTerrain;

	private void OnTriggerEnter2D (Collider2D other) {
		// Only the penguin picks the icon up; it frees its slice and goes back to its pool.
		if (other.gameObject.GetComponent<SkiManager>() != null) {
			other.gameObject.GetComponent<SkiManager>().EnterPowerupState(powerupState);

			snowTerrain.TriggerCoin(gameObject, other.gameObject);

			gameObject.GetComponent<PoolItem>().Reset();
		}
	}
}
