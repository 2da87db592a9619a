/*
 * Drives one scrolling snow terrain layer. Awake builds a TerrainCake and empty meshes, and Start
 * fills the cake with resolution slices and builds the full meshes. Each FixedUpdate then appends
 * slices ahead of the camera, eases foreground slice heights toward their goals, places distance
 * signs, and rewrites mesh vertices and the edge collider. On the foreground layer, mouse drags
 * become strokes that break FractureObject items and collect coins along the path. These strokes
 * feed a powerup counter, which TerrainCake reads when deciding whether to spawn a powerup icon.
 * Background layers skip input, height animation and the collider, and refresh only their side and
 * top meshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SnowTerrain : MonoBehaviour
{

    public GameObject sideTerrain;
    public GameObject topTerrain;
    /// <summary>
    /// Number of slices built at start and kept in the cake; TerrainCake also sizes its collider
    /// point array to it.
    /// </summary>
    public int resolution = 1000;
    /// <summary>
    /// World width of one slice, so slice index i sits at x = i * resolutionToUnits.
    /// </summary>
    public float resolutionToUnits = 0.1f;
    public float terrainDepth = 1f;
    public bool isForeground = true;

    /// <summary>
    /// Compared in FixedUpdate with the gap between the last slice's x and the camera's x; the
    /// shortfall, truncated to an int, is the number of slices added.
    /// </summary>
    public float bufferDistance = 12f;
    public int gapInterpolationDistance = 4;
    public int strokeSmoothingIterations = 3;

    public float transitionZoneSize = 2f;
    public float spatialThreshold = 1f;
    public float temporalThreshold = 0.2f;

    public GameObject tempSphere;
    public GameObject particles;
    public GameObject poolManager;
    public ObjectPool distancePool;
    public GameObject explosionPrefab;
    public GameObject hitRedPrefab;
    public GameObject hitBluePrefab;
    public SkiManager skiManager;
    public UpdateScore updateScore;
    public Yeti yetiScript;
    public Image powerupFill;
    public SoundManager soundManager;

    [HideInInspector]
    public TerrainCake terrainCake;

    /// <summary>
    /// Counts fractured non-explosive objects since the last reset; the fill bar is full at 5, and
    /// TerrainCake spawns a powerup icon once it reaches 5.
    /// </summary>
    private int powerupCount = 0;

    private GameObject currentParticleSystem;
    private DrawStroke currentDrawStroke;

    private MeshFilter meshFilterSide;
    private MeshFilter meshFilterTop;
    private MeshFilter meshFilterCollider;

    private Mesh meshSide;
    private Mesh meshTop;
    private Mesh meshCollider;

    private EdgeCollider2D edgeCollider;
    private Collider planeCollider;

    /// <summary>
    /// Rounded world x values that already received a distance sign, so several slices rounding to
    /// the same value place only one sign.
    /// </summary>
    private List<int> signsPlaced = new List<int>();

    void Awake()
    {
        // The template stays inactive; each stroke instantiates a copy and activates it once the
        // stroke has a valid point.
        particles.SetActive(false);

        // Built in Awake so the cake exists before Start fills it through CreateTerrain.
        terrainCake = new TerrainCake(resolution, resolutionToUnits, terrainDepth, poolManager);

        meshFilterSide = sideTerrain.GetComponent<MeshFilter>();
        meshFilterSide.mesh = meshSide = new Mesh();

        meshFilterTop = topTerrain.GetComponent<MeshFilter>();
        meshFilterTop.mesh = meshTop = new Mesh();

        edgeCollider = topTerrain.GetComponent<EdgeCollider2D>();
    }

    void Start()
    {
        // The drawing plane is the first child of the main camera, so it moves with the view.
        planeCollider = Camera.main.transform.GetChild(0).gameObject.GetComponent<Collider>();
        CreateTerrain();
    }

    IEnumerator DestroyParticleSystem(GameObject particleSystem, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(particleSystem);
    }

    public void UpdateScore(int amount)
    {
        updateScore.IncrementScore(amount);
    }

    public void SetYetiDistance(float distance)
    {
        yetiScript.SetDistance(distance);
    }

    public void LowerYetiDistance(float lowerBy)
    {
        yetiScript.SetDistance(yetiScript.GetDistance() - lowerBy);
    }

    /// <summary>
    /// Clearing the slice's owner means RemoveSlices will not reset this coin through its pool item
    /// when the slice scrolls off.
    /// </summary>
    public void TriggerCoin(GameObject coin, GameObject other)
    {
        int sliceIndex = terrainCake.WorldXToTerrainX(coin.transform.position.x);
        terrainCake.terrainSlices[sliceIndex].ownedElement = null;
    }

    void Update()
    {

        if (!isForeground)
        {
            return;
        }

        // Each press starts a new stroke with its own particle instance; the previous instance was
        // handed to a delayed destroy on release.
        if (Input.GetMouseButtonDown(0))
        {
            currentDrawStroke = new DrawStroke(spatialThreshold, temporalThreshold);
            currentParticleSystem = Instantiate(particles);
        }

        if (Input.GetMouseButton(0))
        {

            Ray inputRay = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            RaycastHit hitInfo;

            if (planeCollider.Raycast(inputRay, out hitInfo, 100f))
            {

                // Input in the leftmost 2% of the screen is ignored, e.g. on a 1920-pixel-wide
                // screen x must exceed 38.4.
                if (Input.mousePosition.x > (0.02f * Screen.width))
                {

                    RaycastHit2D raycastHit;
                    Vector2 measuredPosition = new Vector2(hitInfo.point.x, hitInfo.point.y);

                    if (currentDrawStroke.GetPositions().Count > 0)
                    {

                        Vector2 previousPosition = currentDrawStroke.GetPositions()[currentDrawStroke.GetPositions().Count - 1];
                        Vector2 dragVector = measuredPosition - previousPosition;

                        // Walks from the last stored stroke point to the new one in 0.1-unit
                        // steps, so a fast drag still tests every object it crosses, not just its
                        // endpoints.
                        for (float i = 0; i < dragVector.magnitude; i += 0.1f)
                        {

                            Vector2 interpolatedPosition = previousPosition + dragVector.normalized * i;

                            inputRay = Camera.main.ScreenPointToRay(new Vector3(interpolatedPosition.x, interpolatedPosition.y, 0));
                            // A zero direction makes this a point query at the interpolated
                            // position.
                            raycastHit = Physics2D.Raycast(interpolatedPosition, Vector2.zero);

                            if (raycastHit.collider != null && raycastHit.collider.gameObject != sideTerrain && raycastHit.collider != planeCollider)
                            {
                                CoinTrigger ct = raycastHit.collider.gameObject.GetComponent<CoinTrigger>();
                                if (ct != null)
                                {
                                    // The stroke collects a coin it crosses by calling the coin's
                                    // trigger handler with the coin's own collider.
                                    ct.OnTriggerEnter2D(raycastHit.collider);
                                }

                                FractureObject fo = raycastHit.collider.gameObject.GetComponent<FractureObject>();
                                if (fo != null)
                                {

                                    // The fractured object's parent is the pooled item placed on a
                                    // slice; releasing the slice's ownership keeps RemoveSlices
                                    // from resetting it later.
                                    int sliceIndex = terrainCake.WorldXToTerrainX(fo.transform.parent.position.x);
                                    terrainCake.terrainSlices[sliceIndex].ownedElement = null;

                                    // Breaking anything but an explosive adds one step to the
                                    // powerup bar; an explosive empties it.
                                    if (fo.transform.parent.GetComponent<PoolItem>().memberOfPool.poolType != ObjectType.Explosive)
                                    {
                                        PowerupIncrease();
                                    }
                                    else
                                    {
                                        PowerupZero();
                                    }
                                    fo.SpawnPieces();
                                }
                            }
                        }
                    }

                    // The particle system moves only to points that AddPosition accepts.
                    if (currentDrawStroke.AddPosition(measuredPosition))
                    {
                        Vector3 objectPos = new Vector3(measuredPosition.x, measuredPosition.y, -0.1f);
                        currentParticleSystem.transform.position = objectPos;
                    }

                    if (!currentParticleSystem.activeSelf)
                    {
                        currentParticleSystem.SetActive(true);
                    }

                }

            }

        }

        // The stroke ends, and its particle instance is destroyed after 2 seconds rather than at
        // once.
        if (Input.GetMouseButtonUp(0))
        {
            currentDrawStroke = null;
            StartCoroutine(DestroyParticleSystem(currentParticleSystem, 2.0f));
        }
    }

    public void PowerupIncrease()
    {
        if (!isForeground)
        {
            return;
        }

        // While a powerup is active the count does not grow. Fill is the count mapped from 0..5 to
        // 0..1 and clamped, e.g. 3 gives 0.6 and 7 gives 1.
        if (skiManager.GetPowerupState() != PowerupState.Active)
        {
            powerupCount++;
            powerupFill.fillAmount = Mathf.Lerp(0, 1, Mathf.InverseLerp(0, 5, PowerupGetCount()));
        }

    }

    public void PowerupZero()
    {
        if (!isForeground)
        {
            return;
        }

        powerupCount = 0;
        powerupFill.fillAmount = 0;
    }

    public int PowerupGetCount()
    {
        // Background layers report -1, so their count never reaches the 5 that TerrainCake checks
        // for a powerup icon.
        if (!isForeground) { return -1; }
        return powerupCount;
    }

    public void PlaySound(AudioClip clip)
    {
        soundManager.PlaySound(clip);
    }

    void FixedUpdate()
    {

        // Example: bufferDistance 12, last slice at x 100 and camera at x 90 gives 12 - 10 = 2
        // slices; a gap of 12 or more gives zero or less, and nothing is added.
        int slicesToAdd = (int)(bufferDistance - (terrainCake.GetMaxX() - Camera.main.transform.position.x));
        if (slicesToAdd > 0)
        {
            terrainCake.AddSlices(this, slicesToAdd, poolManager, sideTerrain.transform.position.z * 100f, isForeground);
        }

        if (isForeground)
        {

            TerrainSlice terrainSlice;
            for (int i = 0; i < terrainCake.terrainSlices.Count; i++)
            {

                terrainSlice = terrainCake.terrainSlices[i];
                // Time.deltaTime inside FixedUpdate is the fixed step, so the timer counts physics
                // time.
                terrainSlice.drawingTimer += Time.deltaTime;

                // A slice's height eases from drawingFromHeight to goalHeight as drawingTimer goes
                // from 0 to 0.1 seconds, then stays at the goal.
                if (terrainSlice.GetHeight() != terrainSlice.goalHeight)
                {
                    terrainSlice.SetHeight(
                        Mathf.Lerp(terrainSlice.drawingFromHeight, terrainSlice.goalHeight,
                                   Mathf.InverseLerp(0, 0.1f, terrainSlice.drawingTimer)));
                }

                int iX = Mathf.RoundToInt(terrainSlice.GetX());
                // Signs go at x = 10, 210, 410 and so on; at 0.1 units per slice about ten slices
                // round to each such x, and signsPlaced keeps it to one sign.
                if (iX % 200 == 10 && !signsPlaced.Contains(iX))
                {
                    Vector3 signPos = new Vector3(terrainSlice.GetX(), terrainSlice.GetHeight() - 0.1f, terrainSlice.GetZ());
                    distancePool.ResetAll();
                    GameObject g = distancePool.Deploy();
                    g.transform.position = signPos;
                    signsPlaced.Add(iX);
                }
            }
        }

        // Clearing the cake's cached lists before the mesh update makes every Get call below
        // rebuild from the current slices.
        terrainCake.ClearLists();
        UpdateTerrainMesh();
    }

    public void CallDestroyDelayed(GameObject item, float delay)
    {
        StartCoroutine(DestroyDelayed(item, delay));
    }

    public IEnumerator DestroyDelayed(GameObject item, float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(item);
    }

    /// <summary>
    /// Only vertices change per step; the triangles set in UpdateTerrainMeshInitial are reused,
    /// which relies on the slice count staying at resolution.
    /// </summary>
    void UpdateTerrainMesh()
    {
        if (!isForeground)
        {
            meshSide.SetVertices(terrainCake.GetVertices(TerrainCakeSegment.Front));
            meshSide.RecalculateBounds();
        }

        meshTop.SetVertices(terrainCake.GetVertices(TerrainCakeSegment.Top));
        if (isForeground)
        {
            meshTop.SetUVs(0, terrainCake.GetUVs(TerrainCakeSegment.Top));
            meshTop.RecalculateNormals();
        }
        meshTop.RecalculateBounds();

        if (isForeground)
        {
            edgeCollider.points = terrainCake.GetColliderPoints();
        }
    }

    void UpdateTerrainMeshInitial()
    {
        if (!isForeground)
        {
            meshSide.SetVertices(terrainCake.GetVertices(TerrainCakeSegment.Front));
            meshSide.SetTriangles(terrainCake.GetTriangles(TerrainCakeSegment.Front), 0);
            meshSide.SetUVs(0, terrainCake.GetUVs(TerrainCakeSegment.Front));
            meshSide.RecalculateNormals();
            meshSide.RecalculateBounds();
        }

        meshTop.SetVertices(terrainCake.GetVertices(TerrainCakeSegment.Top));
        meshTop.SetTriangles(terrainCake.GetTriangles(TerrainCakeSegment.Top), 0);
        meshTop.SetUVs(0, terrainCake.GetUVs(TerrainCakeSegment.Top));
        meshTop.RecalculateNormals();
        meshTop.RecalculateBounds();

        if (isForeground)
        {
            edgeCollider.points = terrainCake.GetColliderPoints();
        }
    }

    void CreateTerrain()
    {
        // The side terrain's z times 100 seeds the noise, so layers at different depths get
        // different hills, e.g. z 2 gives seed 200.
        terrainCake.AddSlices(this, resolution, poolManager, sideTerrain.transform.position.z * 100f, isForeground);
        UpdateTerrainMeshInitial();
    }
}
