/*
 * Keeps the camera at a fixed offset from the followed object and eases its field of view between
 * maxZoom and minZoom from the object's height above the snow and its horizontal speed. The offset
 * is taken once in Start, so both objects must already be placed by then. RunShake adds a
 * Perlin-noise offset through shakeVector, which Update adds every frame.
 */
using UnityEngine;
using System.Collections;

public class CameraFollow : MonoBehaviour
{
    /// <summary>
    /// Make the camera follow a game object's movements with a set offset and easing.
    /// Dynamically scale down and up based on player movement and position.
    /// </summary>

    public float maxZoom;
    public float minZoom;
    public GameObject followObject;
    public SnowTerrain snowTerrain;

    private Vector3 offset;
    private Vector3 shakeVector = Vector3.zero;
    private Rigidbody2D followObjectRBD;
    private Camera cameraComponent;

    // Set the offset based on the initial position. Set the rigidbody2D from the game object.

    void Awake()
    {
        cameraComponent = GetComponent<Camera>();
    }

    void Start()
    {
        offset = transform.position - followObject.transform.position;
        followObjectRBD = followObject.GetComponent<Rigidbody2D>();
    }

    // Update the camera positon.

    void Update()
    { 
        transform.position = followObject.transform.position + offset + shakeVector;

        int terrainSliceIndex = snowTerrain.terrainCake.WorldXToTerrainX(transform.position.x);
        // Height is measured from the terrain slice under the camera's x, not the object's, plus a
        // small margin.
        float height = followObject.transform.position.y - snowTerrain.terrainCake.terrainSlices[terrainSliceIndex].GetHeight() + 0.1f;
        float forwardMovement = followObjectRBD.velocity.x;
        // While the body is kinematic its velocity is ignored and 10 is used, the top of the speed
        // range below.
        if(followObjectRBD.isKinematic)
            forwardMovement = 10f;
        
        float heightValue = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(3, 8, height));
        float forwardValue = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(3, 10f, forwardMovement));
        // Height 5.5 and speed 6.5 each give 0.5, and their sum of 1 hits the clamp, so the goal
        // is minZoom.
        float goalZoom = Mathf.Lerp(maxZoom, minZoom, Mathf.InverseLerp(0, 1, forwardValue + heightValue));

        // At a 0.25 s frame the view moves halfway to the goal, and a frame of 0.5 s or more jumps
        // straight to it.
        float newZoom = Mathf.Lerp(cameraComponent.fieldOfView, goalZoom, Mathf.InverseLerp(0f, 0.5f, Time.deltaTime));
        cameraComponent.fieldOfView = newZoom;
    }

    // Shake helper methods.

    public void RunShake(float duration = 0.36f)
    {
        StartCoroutine(Shake(duration));
    }

    IEnumerator Shake(float duration)
    {
        float startTime = Time.time;
       
        // This uses scaled time, so a shake does not end while timeScale is zero.
        while(startTime + duration > Time.time)
        {
            float shakeFloatA = Mathf.PerlinNoise(Time.time * 13f , 50f);
            float shakeFloatB = Mathf.PerlinNoise(298f , Time.time * 13f);
            float shakeFloatC = Mathf.PerlinNoise(3598f , Time.time * 13f + 632f);

            shakeFloatA = Mathf.Lerp(-1.65f, 1.65f, Mathf.InverseLerp(0, 1, shakeFloatA));
            shakeFloatB = Mathf.Lerp(-1.65f, 1.65f, Mathf.InverseLerp(0, 1, shakeFloatB));
            // Only x and y are remapped to ±1.65, so z keeps the raw noise value of about 0 to 1.
            shakeVector = new Vector3(shakeFloatA, shakeFloatB, shakeFloatC);

            yield return null;
        }

        shakeVector = Vector3.zero;
    }
}
