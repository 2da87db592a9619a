using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the button's width from the length of its label, using the first child's Text when none is
/// assigned.
/// </summary>
public class ScaleButtonToText : MonoBehaviour {

	public Text text;

	public float minLetters = 3;
	public float maxLetters = 5;

	public float minWidth = 80;
	public float maxWidth = 120;

	private float nbCurrentLetters;

	private RectTransform rectTransform;

	private void Awake () {
		rectTransform = GetComponent<RectTransform>();

		if (text == null) {
			text = transform.GetChild(0).GetComponent<Text>();
		}
	}
	
	private void Update () {
		float nbLetters = text.text.Length;

		if (nbCurrentLetters != nbLetters) {
			nbCurrentLetters = nbLetters;
			// The width is interpolated and clamped by letter count. With the defaults, 4 letters
			// give 100, 2 letters give 80 and 7 give 120. It is recomputed only when the count
			// changes.
			rectTransform.sizeDelta = new Vector2(Mathf.Lerp(minWidth, maxWidth, Mathf.InverseLerp(minLetters, maxLetters, nbLetters)), rectTransform.sizeDelta.y);
		}
	}
}
