/*
 * Holds the row of terrain slices for one layer and generates new slices from Perlin noise on top
 * of a running downhill slope. It places pooled objects on those slices and serves mesh vertices,
 * triangles, UVs and edge collider points. After the first batch the slice count stays fixed,
 * because AddSlices drops as many slices from the left as it appends on the right. Offset keeps
 * the absolute index of the next slice, so world x stays i * resolutionToUnits. Derived lists are
 * cached: any change calls ClearLists, and the next Get call rebuilds the list it needs.
 * Foreground layers spawn powerup icons, obstacles and coins; background layers spawn decorations,
 * mountains and clouds.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TerrainCake
{

    public List<TerrainSlice> terrainSlices;
    /// <summary>
    /// Absolute index of the next slice to generate; after n slices have ever been added it equals
    /// n, and the current first slice has index offset - terrainSlices.Count.
    /// </summary>
    public int offset;

    /// <summary>
    /// Accumulated top-edge length of slices removed from the left; it is added to every u
    /// coordinate so the texture continues as the terrain scrolls.
    /// </summary>
    private float uvOffset;
    private float resolutionToUnits = 1f;
    private float terrainDepth = 1f;
    /// <summary>
    /// Running sum of per-slice slope values; every new slice is shifted down or up by it, so the
    /// terrain follows the accumulated slope.
    /// </summary>
    private float slopeSum;
    /// <summary>
    /// Absolute slice index before which no obstacle or powerup is placed; nextCoinClearance does
    /// the same for coins.
    /// </summary>
    private int nextObstacleClearance;
    private int nextCoinClearance;

    private List<Vector3> verticesFront = new List<Vector3>();
    private List<Vector3> verticesTop = new List<Vector3>();
    private List<int> trianglesFrontTop = new List<int>();

    private List<Vector2> uvsTopBottom = new List<Vector2>();

    /// <summary>
    /// Length is fixed at construction; a first element of zero marks the points as needing a
    /// rebuild.
    /// </summary>
    private Vector2[] colliderPoints;

    private ObjectPool[] objectPoolsAll;
    private List<ObjectPool> objectPools;
    private ObjectPool coinPool;
    private ObjectPool decorationPool;
    private ObjectPool mountainPool;
    private ObjectPool cloudPool;
    private ObjectPool puIconsRocketPool;
    private ObjectPool puIconsBellyPool;
    private ObjectPool puIconsBoardPool;
    private ObjectPool puIconsSleighPool;
    /// <summary>
    /// Parallel to objectPools: entry j holds that pool's type weight and the slice index where it
    /// starts appearing.
    /// </summary>
    private List<int> objectPoolsTypeProb = new List<int>();
    private List<int> objectPoolsTimeProb = new List<int>();
    /// <summary>
    /// Rebuilt for each obstacle draw, holding each eligible pool once per weight unit, so a
    /// uniform pick favours heavier pools.
    /// </summary>
    private List<ObjectPool> wheelOfFortune = new List<ObjectPool>();

    public int coinIndex = -1;
    public int obstacleIndex = -1;

    public TerrainCake(int resolution, float resolutionToUnits, float terrainDepth, GameObject poolManager)
    {

        objectPools = new List<ObjectPool>();
        terrainSlices = new List<TerrainSlice>();

        this.resolutionToUnits = resolutionToUnits;
        this.terrainDepth = terrainDepth;
        colliderPoints = new Vector2[resolution];

        // Pools are looked up by type. For each single-pool type a later pool of the same type
        // replaces an earlier one, while all obstacle and explosive pools are kept.
        objectPoolsAll = poolManager.GetComponents<ObjectPool>();
        foreach (ObjectPool op in objectPoolsAll)
        {
            if (op.poolType == ObjectType.Coin)
            {
                coinPool = op;
            }
            else if (op.poolType == ObjectType.Decoration)
            {
                decorationPool = op;
            }
            else if (op.poolType == ObjectType.Cloud)
            {
                cloudPool = op;
            }
            else if (op.poolType == ObjectType.Mountain)
            {
                mountainPool = op;
            }
            else if (op.poolType == ObjectType.Powerup_Icon_Rocket)
            {
                puIconsRocketPool = op;
            }
            else if (op.poolType == ObjectType.Powerup_Icon_Belly)
            {
                puIconsBellyPool = op;
            }
            else if (op.poolType == ObjectType.Powerup_Icon_Board)
            {
                puIconsBoardPool = op;
            }
            else if (op.poolType == ObjectType.Powerup_Icon_Sleigh)
            {
                puIconsSleighPool = op;
            }
            else if (op.poolType == ObjectType.Obstacle || op.poolType == ObjectType.Explosive)
            {
                PoolItem poolItem = op.baseObject.GetComponent<PoolItem>();
                objectPools.Add(op);
                objectPoolsTypeProb.Add(poolItem.typeProb);
                objectPoolsTimeProb.Add(poolItem.timeProb);
            }
        }
    }

    /// <summary>
    /// Wraps an existing slice list without pool lookups; offset stays 0.
    /// </summary>
    public TerrainCake(List<TerrainSlice> terrainSlices, float resolutionToUnits, float terrainDepth)
    {
        this.terrainSlices = terrainSlices;
        this.resolutionToUnits = resolutionToUnits;
        this.terrainDepth = terrainDepth;
        colliderPoints = new Vector2[terrainSlices.Count];
    }

    public int WorldXToTerrainX(float worldX)
    {
        // Example: with 0.1 units per slice, offset 1200 and 1000 slices, the first slice has
        // index 200 at x 20, so x 20.04 gives 200.4 - 200 = 0.4, rounded to 0. The result is not
        // range-checked.
        int sliceIndex = Mathf.RoundToInt(((worldX / resolutionToUnits) - (offset - terrainSlices.Count)));
        return sliceIndex;
    }

    public float TerrainXToWorldX(int terrainX)
    {
        // Maps an index linearly between the first and last slice x; InverseLerp clamps, so
        // indices below 0 or past the end give the end x values.
        return Mathf.Lerp(GetMinX(), GetMaxX(), Mathf.InverseLerp(0f, terrainSlices.Count - 1f, terrainX));
    }

    public Vector2 GetSlope(int terrainX)
    {
        // terrainX must be below Count - 1 because the next slice is read.
        Vector2 slice = terrainSlices[terrainX].Get2DVector();
        Vector2 nextSlice = terrainSlices[terrainX + 1].Get2DVector();
        return (nextSlice - slice).normalized;
    }

    public float GetMinX()
    {
        return terrainSlices[0].GetX();
    }

    public float GetMaxX()
    {
        return terrainSlices[terrainSlices.Count - 1].GetX();
    }

    private void RemoveSlices(int count, bool fromLeft = true)
    {
        if (fromLeft)
        {
            for (int i = 0; i < count; i++)
            {
                // Each removed slice adds the distance from its top-front vertex to its right
                // neighbour's; the last of several removed slices measures to its left neighbour
                // instead.
                if (i != count - 1 || count == 1)
                {
                    uvOffset += Vector3.Distance(terrainSlices[i].vertexB, terrainSlices[i + 1].vertexB);
                }
                else
                {
                    uvOffset += Vector3.Distance(terrainSlices[i].vertexB, terrainSlices[i - 1].vertexB);
                }

                // Objects still owned by a removed slice go back to their pool; objects whose
                // ownership was cleared on pickup or fracture are skipped.
                if (terrainSlices[i].ownedElement != null)
                {
                    terrainSlices[i].ownedElement.GetComponent<PoolItem>().Reset();
                }
            }
            terrainSlices.RemoveRange(0, count);
        }
        else
        {
            terrainSlices.RemoveRange(terrainSlices.Count - count, count);
        }

        ClearLists();
    }

    public void AddSlices(SnowTerrain snowTerrain, int nbSlices, GameObject poolManager, float seed = 0, bool isForeground = true)
    {

        // On the first call the cake is empty and nbSlices is larger, so nothing is removed; later
        // calls remove as many slices as they add, keeping the count constant.
        if (nbSlices <= terrainSlices.Count)
        {
            RemoveSlices(nbSlices);
        }

        // mult stretches the noise: foreground uses 0.5 and background 0.1, so background hills
        // and slope change more slowly across indices, and the per-slice slope is scaled larger.
        float mult = isForeground ? 0.5f : 0.1f;
        float offsetMod = isForeground ? 0 : 1.2f;

        for (int i = offset; i < nbSlices + offset; i++)
        {

            float goalHeight = 0;
            float slope = 0;
            float drawingFromHeight = -1;
            GameObject newObj = null;
            float objOffsetUp = 0;

            // Height noise samples the diagonal x = y with the seed added, then maps 0..1 to
            // 0..1.2; background layers are raised a further 1.2.
            goalHeight = Mathf.Clamp(Mathf.PerlinNoise((i / 80f) / mult + seed, (i / 80f) / mult + seed), 0f, 1f);
            goalHeight = Mathf.Lerp(0f, 1.2f, Mathf.InverseLerp(0f, 1f, goalHeight));
            goalHeight += offsetMod;

            slope = Mathf.Clamp(Mathf.PerlinNoise(10, i / (500f * mult)), 0f, 1f);
            // A noise value of 0 gives 0.005 and 1 gives -0.07, then the result is scaled by
            // 1/mult: foreground ranges from 0.01 to -0.14 per slice and background from 0.05 to
            // -0.7.
            slope = Mathf.Lerp(0.005f, -0.07f, Mathf.InverseLerp(0f, 1f, slope));
            slope *= (1f / mult);
            slopeSum += slope;

            float randomCompare = UnityEngine.Random.value;


            if (isForeground)
            {
                if (i >= nextObstacleClearance)
                {
                    // Five fractures without an explosive trigger a powerup icon; the counter is
                    // reset at once, so each full bar yields one icon.
                    if (snowTerrain.PowerupGetCount() >= 5)
                    {
                        // Powerups
                        snowTerrain.PowerupZero();
                        nextObstacleClearance = i + 50;
                        nextCoinClearance = i + 15;

                        int rocketChance = 0;
                        // With the foreground mult of 0.5 the thresholds are slices 1500, 2500 and
                        // 5000: past 1500 the board becomes possible, past 2500 the sleigh and
                        // past 5000 the rocket.
                        if (i > (10000f * mult))
                        {
                            rocketChance = 3;
                        }
                        else if (i > (5000f * mult))
                        {
                            rocketChance = 2;
                        }
                        else if (i > (3000f * mult))
                        {
                            rocketChance = 1;
                        }
                        UnityEngine.Random.seed = Mathf.RoundToInt((Time.time * 121) + i);
                        // Rounding a value spread over -0.49 to rocketChance + 0.49 gives each of
                        // 0..rocketChance roughly the same share; rocketChance 0 always gives 0.
                        int randomInt = Mathf.RoundToInt(Mathf.Lerp(-0.49f, (rocketChance + 0.49f), Mathf.InverseLerp(0, 1, UnityEngine.Random.value)));
                        if (randomInt == 0)
                        {
                            newObj = puIconsBellyPool.Deploy();
                        }
                        else if (randomInt == 1)
                        {
                            newObj = puIconsBoardPool.Deploy();
                        }
                        else if (randomInt == 2)
                        {
                            newObj = puIconsSleighPool.Deploy();
                        }
                        else if (randomInt == 3)
                        {
                            newObj = puIconsRocketPool.Deploy();
                        }
                        else
                        {
                            newObj = puIconsBellyPool.Deploy();
                        }

                    }
                    else if (randomCompare >= (0.991f) && i > 180)
                    {
                        // Obstacles
                        wheelOfFortune.Clear();
                        for (int j = 0; j < objectPools.Count; j++)
                        {
                            ObjectPool op = objectPools[j];
                            // Weight ramps from 0 at the pool's time threshold to 1 fifty slices
                            // later.
                            float weight = Mathf.Lerp(0, 1, Mathf.InverseLerp(objectPoolsTimeProb[j], objectPoolsTimeProb[j] + 50, i));
                            float totalSpawnCount = weight * objectPoolsTypeProb[j];
                            // k is an int compared with a float, so the entry count is weight
                            // times type weight rounded up: type weight 4 and threshold 300 give 2
                            // entries at slice 325 and 3 at slice 326.
                            for (int k = 0; k < totalSpawnCount; k++)
                            {
                                // The wheel is cleared before each spin, so only the current
                                // weights count.
                                wheelOfFortune.Add(op);
                            }
                        }

                        UnityEngine.Random.seed = Mathf.RoundToInt((Time.time * 200) + i);
                        float randomResult = UnityEngine.Random.value;
                        // Maps the random value onto -0.49 .. Count - 0.51 and rounds, giving
                        // indices 0 to Count - 1; the clamps below hold the result in that range.
                        int choice = Mathf.RoundToInt(Mathf.Lerp(-0.49f, wheelOfFortune.Count - 0.51f, Mathf.InverseLerp(0, 1, randomResult)));
                        if (choice < 0)
                        {
                            choice = 0;
                        }
                        else if (choice > wheelOfFortune.Count - 1)
                        {
                            choice = wheelOfFortune.Count - 1;
                        }
                        if (choice >= 0)
                        {
                            newObj = wheelOfFortune[choice].Deploy();
                            // After an obstacle or powerup, the next 50 slices get no obstacle and
                            // the next 15 get no coin.
                            nextObstacleClearance = i + 50;
                            nextCoinClearance = i + 15;
                        }
                    }

                }
                else if (i >= nextCoinClearance)
                {
                    // Coins
                    randomCompare = Mathf.PerlinNoise(i / 150f, -920);
                    // Coins are considered only while i is below nextObstacleClearance. Each coin
                    // moves that limit 15 slices ahead and the next coin 4 ahead, so coins form
                    // runs while the noise stays in a band. After 15 coinless slices, obstacle
                    // placement resumes.
                    if ((randomCompare >= 0.42f && randomCompare <= 0.47f) || (randomCompare >= 0.82f && randomCompare <= 0.87f))
                    {
                        newObj = coinPool.Deploy();
                        nextObstacleClearance = i + 15;
                        nextCoinClearance = i + 4;

                    }

                    // Draw
                    drawingFromHeight = Mathf.Clamp(Mathf.PerlinNoise(i / (35f), -840f), 0f, 1f);
                    // Computed for every slice in the coin branch, but used only as the placed
                    // object's lift above the slice top, so coins sit between 1.15 and 3.75 units
                    // up.
                    drawingFromHeight = Mathf.Lerp(1.15f, 3.75f, Mathf.InverseLerp(0f, 1f, drawingFromHeight));
                }
            }
            else
            {
                // On background layers, 85% of slices get an object: above 0.96 a mountain, above
                // 0.91 a cloud, otherwise a decoration.
                if (randomCompare >= (0.15f))
                {
                    // Decorations
                    UnityEngine.Random.seed = Mathf.RoundToInt((Time.time * 3.2f) + i);
                    if (randomCompare > (0.96f))
                    {
                        // objOffsetUp is added to z, pushing the object deeper: mountains 8 to 12,
                        // clouds 15 to 20, decorations 4 to 7.
                        objOffsetUp = Mathf.Lerp(8f, 12f, Mathf.InverseLerp(0f, 1f, UnityEngine.Random.value));
                        newObj = mountainPool.Deploy();
                    }
                    else if (randomCompare > (0.91f))
                    {
                        objOffsetUp = Mathf.Lerp(15f, 20f, Mathf.InverseLerp(0f, 1f, UnityEngine.Random.value));
                        newObj = cloudPool.Deploy();
                    }
                    else
                    {
                        objOffsetUp = Mathf.Lerp(4f, 7f, Mathf.InverseLerp(0f, 1f, UnityEngine.Random.value));
                        newObj = decorationPool.Deploy();
                    }
                }
            }

            // The second and third arguments are -10 and goalHeight, both shifted by the running
            // slope sum.
            TerrainSlice terrainSlice = new TerrainSlice(i * resolutionToUnits, -10f + slopeSum, goalHeight + slopeSum, terrainDepth, newObj);
            terrainSlices.Add(terrainSlice);

            if (newObj != null)
            {
                // Without a coin-branch draw height, the object sits 0.1 below the slice top.
                float yOffset = (drawingFromHeight == -1) ? -0.1f : drawingFromHeight;
                if (newObj.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Decoration)
                {
                    float scaleMod = Mathf.Lerp(1.1f, 1.8f, Mathf.InverseLerp(0f, 1f, UnityEngine.Random.value));
                    UnityEngine.Random.seed += 1000;
                    // Deeper decorations are scaled down: the modifier falls from 1 at depth
                    // offset 4 to 0.5 at 7. Example: offset 5.5 and scaleMod 1.4 give 0.75 * 1.4 =
                    // 1.05, and yOffset becomes -0.1 - 0.315 = -0.415.
                    float randomModifier = Mathf.Lerp(1f, 0.5f, Mathf.InverseLerp(4f, 7f, objOffsetUp));
                    float scaleChosen = scaleMod * randomModifier;
                    newObj.transform.localScale = new Vector3(scaleChosen, scaleChosen, scaleChosen);
                    yOffset += (newObj.transform.localScale.y * -0.3f);
                }
                else if (newObj.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Mountain)
                {
                    yOffset += Mathf.Lerp(2f, 6f, Mathf.InverseLerp(0f, 1f, UnityEngine.Random.value));
                }
                else if (newObj.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Cloud)
                {
                    yOffset += Mathf.Lerp(12f, 18f, Mathf.InverseLerp(0f, 1f, UnityEngine.Random.value));
                }
                else if (newObj.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Powerup_Icon_Rocket ||
                    newObj.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Powerup_Icon_Belly ||
                    newObj.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Powerup_Icon_Sleigh ||
                    newObj.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Powerup_Icon_Board)
                {
                    yOffset += 2.6f;
                }

                UnityEngine.Random.seed = (int)(terrainSlice.GetX() + Time.realtimeSinceStartup) * 10;
                // Background objects get a random x shift of up to 0.5 either way; foreground
                // objects stay centred on their slice.
                float randomOffsetX = (isForeground ? 0f : ((UnityEngine.Random.value * 2) - 1) * 0.5f);
                Vector3 objPos = new Vector3(terrainSlice.GetX() + randomOffsetX, terrainSlice.GetHeight() + yOffset, terrainSlice.GetZ() + objOffsetUp);
                newObj.transform.position = objPos;

                SortTransparency st = newObj.GetComponent<SortTransparency>();
                if (st != null)
                {
                    st.SetSpriteSortingOrder();
                }
            }
        }

        // The next call continues from the next unused index, so generation is continuous in x.
        offset += nbSlices;
    }

    /// <summary>
    /// Each edit marks the cached lists for rebuild, so the next Get call reflects it.
    /// </summary>
    public void EditSlice(int sliceIndex, float minY, float maxY, float thickness)
    {
        terrainSlices[sliceIndex].SetBottom(minY);
        terrainSlices[sliceIndex].SetHeight(maxY);
        terrainSlices[sliceIndex].SetThickness(thickness);

        ClearLists();
    }

    public void EditSliceBottom(int sliceIndex, float minY)
    {
        terrainSlices[sliceIndex].SetBottom(minY);

        ClearLists();
    }

    public void EditSliceHeight(int sliceIndex, float maxY)
    {
        terrainSlices[sliceIndex].SetHeight(maxY);

        ClearLists();
    }

    public void EditSliceThickness(int sliceIndex, float thickness)
    {
        terrainSlices[sliceIndex].SetThickness(thickness);

        ClearLists();
    }

    public void ClearLists()
    {
        verticesFront.Clear();
        verticesTop.Clear();
        uvsTopBottom.Clear();
        // Marks collider points for rebuild without reallocating; the triangle list is not touched
        // here.
        colliderPoints[0] = Vector2.zero;
    }

    /// <summary>
    /// Appends two vertices per slice to each list (A and B for the front face, B and C for the
    /// top), so it relies on ClearLists having emptied them first.
    /// </summary>
    public void RecalculateVertexLists()
    {
        for (int i = 0; i < terrainSlices.Count; i++)
        {
            verticesFront.Add(terrainSlices[i].vertexA);
            verticesFront.Add(terrainSlices[i].vertexB);
            verticesTop.Add(terrainSlices[i].vertexB);
            verticesTop.Add(terrainSlices[i].vertexC);
        }
    }

    public void RecalculateTriangleLists()
    {

        // Builds a strip over vertex pairs; odd steps swap the last two indices so both triangles
        // of each quad keep the same winding. With 3 slices: (0,1,2), (1,3,2), (2,3,4), (3,5,4).
        for (int i = 0; i < (terrainSlices.Count - 1) * 2; i++)
        {

            if (i % 2 == 0)
            {
                trianglesFrontTop.Add(i);
                trianglesFrontTop.Add(i + 1);
                trianglesFrontTop.Add(i + 2);
            }
            else
            {
                trianglesFrontTop.Add(i);
                trianglesFrontTop.Add(i + 2);
                trianglesFrontTop.Add(i + 1);
            }

        }

    }

    public void RecalculateUVLists()
    {

        float sliceDistance, nextSliceDistance;
        nextSliceDistance = uvOffset;

        // u is the running distance along the top-front vertices starting at uvOffset; v is 0 on a
        // slice's first vertex and its thickness on the second. At least two slices are needed
        // because the last slice measures to its predecessor.
        for (int i = 0; i < terrainSlices.Count; i++)
        {
            if (i != terrainSlices.Count - 1)
            {
                sliceDistance = Vector3.Distance(terrainSlices[i].vertexB, terrainSlices[i + 1].vertexB);
            }
            else
            {
                sliceDistance = Vector3.Distance(terrainSlices[i].vertexB, terrainSlices[i - 1].vertexB);
            }
            uvsTopBottom.Add(new Vector2(nextSliceDistance, 0));
            uvsTopBottom.Add(new Vector2(nextSliceDistance, terrainSlices[i].GetThickness()));
            nextSliceDistance += sliceDistance;
        }
    }

    /// <summary>
    /// Writes one point per slice, so the slice count must not exceed the array length fixed at
    /// construction.
    /// </summary>
    public void RecalculateColliderPoints()
    {
        for (int i = 0; i < terrainSlices.Count; i++)
        {
            colliderPoints[i] = new Vector2(terrainSlices[i].GetX(), terrainSlices[i].GetHeight());
        }
    }

    public List<Vector3> GetVertices(TerrainCakeSegment segment)
    {
        switch (segment)
        {
            case TerrainCakeSegment.Front:
                if (verticesFront.Count == 0)
                {
                    RecalculateVertexLists();
                }
                return verticesFront;
            case TerrainCakeSegment.Top:
                // Both vertex lists are filled together, so an empty front list also means the top
                // list needs rebuilding.
                if (verticesFront.Count == 0)
                {
                    RecalculateVertexLists();
                }
                return verticesTop;
            default:
                return new List<Vector3>();
        }
    }

    public List<int> GetTriangles(TerrainCakeSegment segment)
    {
        switch (segment)
        {
            case TerrainCakeSegment.Front:
            case TerrainCakeSegment.Top:
                // ClearLists never empties the triangle list, so it is built on first request and
                // reused while the slice count stays fixed.
                if (trianglesFrontTop.Count == 0)
                {
                    RecalculateTriangleLists();
                }
                return trianglesFrontTop;
            default:
                return new List<int>();
        }
    }

    public List<Vector2> GetUVs(TerrainCakeSegment segment)
    {
        switch (segment)
        {
            case TerrainCakeSegment.Top:
            case TerrainCakeSegment.Bottom:
                if (uvsTopBottom.Count == 0)
                {
                    RecalculateUVLists();
                }
                return uvsTopBottom;
            default:
                return new List<Vector2>();
        }
    }

    public Vector2[] GetColliderPoints()
    {
        // A first point at the origin is the rebuild marker set by ClearLists; a real first point
        // at the origin simply causes a rebuild on every call.
        if (colliderPoints[0].sqrMagnitude == 0)
        {
            RecalculateColliderPoints();
        }
        return colliderPoints;
    }

}
