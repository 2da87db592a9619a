/*
 * Shows the skier's horizontal travel since Start as whole meters, where two world units make one
 * meter.
 */
using UnityEngine;
using UnityEngine.UI;


public class UpdateDistance : MonoBehaviour {

	public SkiManager skiManager;
	public SnowTerrain snowTerrain;

	public Image powerupFill;

	private float distanceOffset;
	private float distanceMultiplier = 0.5f;
	
	private Text text;
	private int currentDistance;


	private void Awake () {
		text = GetComponent<Text>();
	}

	private void Start () {
		distanceOffset = skiManager.gameObject.transform.position.x;
	}
	
	private void Update () {

		// For example, moving 37.2 units gives 18.6, which rounds to 19 m.
		int meters = Mathf.RoundToInt((skiManager.gameObject.transform.position.x - distanceOffset) * distanceMultiplier);

		// The text is rewritten only when the rounded value changes.
		if (meters != currentDistance) {
			text.text = meters + " m";
			currentDistance = meters;
		}
	}

	/// <summary>
	/// Returns the last displayed value, not a fresh reading.
	/// </summary>
	public int GetDistance () {

		return currentDistance;

	}
}
