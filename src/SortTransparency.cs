using UnityEngine;

public class SortTransparency : MonoBehaviour
{
    /// <summary>
    /// Use for foreground trees and terrain objects to be transparent based on their distance from the main camera indirectly(Camera(-10) > Foreground(-999)).
    /// </summary>

	private SpriteRenderer spriteRenderer;

	public Sprite foreground;
    public Sprite midground;
    public Sprite background;

	public float zMin = 4f;
	public float zMax = 8f;

	public float sortMin = -10f;
	public float sortMax = -999f;

    // Get the sprite renderer.

	void Awake ()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	// Set the sprite sorting order based on the distance it has from mainCamera and making it less transparent.

	public void SetSpriteSortingOrder()
	{
        // Clamped outside zMin..zMax. With the defaults, z 4 gives -10, z 8 gives -999 and z 6
        // gives -504.
        spriteRenderer.sortingOrder = Mathf.RoundToInt(Mathf.Lerp(sortMin, sortMax, Mathf.InverseLerp(zMin, zMax, transform.position.z)));

        // Sprite bands use their own fixed limits, not zMin and zMax.
        if(transform.position.z < 5.3f)
            spriteRenderer.sprite = foreground;
        else if(transform.position.z > 6.3f)
            spriteRenderer.sprite = background; 
        else
            spriteRenderer.sprite = midground;
	}
}
