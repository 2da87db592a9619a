/*
 * Carries the rocket, and the penguin parented to it, along the snow: each physics step it sits
 * one unit above the slice below, moves right 15 units per second, bobs up to 1.5 units and
 * pitches with the slope.
 */
using UnityEngine;

public class Rocket : MonoBehaviour {
    
    public SkiManager skiManager;
    public SnowTerrain snowTerrain;

    private void FixedUpdate () {

        int slicePointer = snowTerrain.terrainCake.WorldXToTerrainX(transform.position.x);
        TerrainSlice currentSlice = snowTerrain.terrainCake.terrainSlices[slicePointer];
        float terrainHeight = currentSlice.GetHeight () + 1;
        Vector3 position = transform.position;
        position.y = terrainHeight;

        position.x += 15 * Time.deltaTime;

        // Uses unscaled time, so the bob ignores timeScale.
        float progress = Mathf.PingPong (Time.unscaledTime, 1);
        progress = Mathf.SmoothStep (0, 1.5f, Mathf.InverseLerp(0, 1, progress));

        position.y += progress;
        transform.position = position;

        transform.rotation = Quaternion.Euler (0, -90, 0);
        transform.Rotate (new Vector3 (Mathf.Lerp (-40, 40, Mathf.InverseLerp (-1, 1, snowTerrain.terrainCake.GetSlope (slicePointer).y)),0,0));
    }
}
