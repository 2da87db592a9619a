/*
 * Exercises the scrolling terrain cake. The rocket powerup moves the penguin fast enough to scroll
 * far within the test. The tests check that the slice count stays fixed, that slice indices map
 * back from world x and match the collider points, that scrolled-off slices release their pooled
 * objects, that pools fill the slope with signs 200 units apart, that background pines are layered
 * by depth, and that obstacle picks follow the pool weights.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainTests
{
    [Fact]
    public void CakeKeepsItsResolutionAndMapsSlicesToTheWorld()
    {
        Session session = Play.Level();
        Play.Ski.EnterPowerupState(PowerupState.Rocket);
        session.Wait(6);
        TerrainCake cake = Play.Cake;
        Assert.Equal(1000, cake.terrainSlices.Count);
        // An offset past 1000 shows that the cake has scrolled, not just filled.
        Assert.True(cake.offset > 1000 && cake.GetMinX() > 0);
        Vector2[] points = cake.GetColliderPoints();
        // These indices cover both ends and the middle of the 1000 slices.
        foreach (int i in new[] { 0, 1, 500, 999 })
        {
            TerrainSlice slice = cake.terrainSlices[i];
            // Mapping a slice's world x back must give its own index.
            Assert.Equal(i, cake.WorldXToTerrainX(slice.GetX()));
            Assert.Equal(slice.GetX(), points[i].x, 3);
            Assert.Equal(slice.GetHeight(), points[i].y, 3);
        }
        // A cake made from a list of slices can be edited too.
        TerrainCake made = new TerrainCake(new List<TerrainSlice> { new TerrainSlice(0, -10, 1, 1, null), new TerrainSlice(0.1f, -10, 1, 1, null) }, 0.1f, 1f);
        // This sets slice 1 to height 2, and the collider point must follow the new height.
        made.EditSliceHeight(1, 2);
        Assert.Equal(2f, made.GetColliderPoints()[1].y);
    }

    [Fact]
    public void SlicesScrolledAwayReturnTheirObjectsToThePools()
    {
        Session session = Play.Level();
        TerrainCake cake = Play.Get<SnowTerrain>("BackgroundTerrain").terrainCake;
        // The slice is captured before scrolling so the test can later check that it left the
        // cake.
        TerrainSlice first = cake.terrainSlices.First(s => s.ownedElement != null);
        session.Wait(3);
        Assert.DoesNotContain(first, cake.terrainSlices);
        Assert.Equal(100, cake.terrainSlices.Count);
        int deployed = Play.Find("BackgroundPoolManager").GetComponents<ObjectPool>()
            .Sum(p => Engine.Objects.Count(o => o.GetComponent<PoolItem>() is PoolItem item && item.memberOfPool == p && item.deployed));
        // Deployed background items equal the slices that own one, so no released item is still
        // counted as deployed.
        Assert.Equal(cake.terrainSlices.Count(s => s.ownedElement != null), deployed);
    }

    [Fact]
    public void PoolsFillTheSlopeAndASignStandsEvery200Units()
    {
        Session session = Play.Level();
        Play.Ski.EnterPowerupState(PowerupState.Rocket);
        HashSet<ObjectType> placed = new HashSet<ObjectType>();
        HashSet<int> signs = new HashSet<int>();
        // That is 28 samples of 0.5 s, about 14 s under the rocket.
        for (int i = 0; i < 28; i++)
        {
            session.Wait(0.5f);
            placed.UnionWith(Play.Cake.terrainSlices.Where(s => s.ownedElement != null).Select(s => s.ownedElement.GetComponent<PoolItem>().memberOfPool.poolType));
            // Sign x values are rounded to whole numbers so repeat sightings of the same sign
            // collapse in the set.
            signs.UnionWith(Engine.Objects.Where(o => o.name.StartsWith("Sign_") && o.activeSelf).Select(o => Mathf.RoundToInt(o.transform.position.x)));
        }
        Assert.Subset(placed, new HashSet<ObjectType> { ObjectType.Coin, ObjectType.Obstacle, ObjectType.Explosive });
        // Exactly 10 and 210 are expected, 200 apart, with no other sign in the distance covered.
        Assert.Equal(new HashSet<int> { 10, 210 }, signs);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackgroundDecorationsAreSortedByDepth()
    {
        Play.Level(go: false);
        // Pines are sorted by ascending z, so each next pine must have an equal or lower
        // sortingOrder.
        List<SpriteRenderer> pines = Engine.Objects.Where(o => o.name.StartsWith("Pine_") && o.activeSelf)
            .OrderBy(o => o.transform.position.z).Select(o => o.GetComponent<SpriteRenderer>()).ToList();
        Assert.True(pines.Count > 10);
        for (int i = 1; i < pines.Count; i++)
        {
            Assert.True(pines[i].sortingOrder <= pines[i - 1].sortingOrder);
        }
        // For example, z = 5.8 is neither below 5.3 nor above 6.3, so it must use PineMid.
        Assert.All(pines, p => Assert.Equal(p.transform.position.z < 5.3f ? "PineNear" : p.transform.position.z > 6.3f ? "PineFar" : "PineMid", p.sprite.name));
    }

    [Fact]
    public void ObstaclePicksFollowTheCurrentWeights()
    {
        Play.Level(go: false);
        GameObject manager = Play.Find("PoolManager");
        ObjectPool[] pools = manager.GetComponents<ObjectPool>();
        // Rocks from the start; snowmen, three times as likely, only from slice 10000; no barrels.
        SetOdds(pools[1], 20, 0);
        SetOdds(pools[2], 60, 10000);
        SetOdds(pools[3], 0, 0);
        // This is a separate cake fed by the same PoolManager, so the weights set above govern its
        // picks.
        TerrainCake cake = new TerrainCake(50, 0.1f, 1f, manager);
        int rocks = 0, snowmen = 0;
        for (int i = 0; i < 300; i++)
        {
            cake.AddSlices(Play.Get<SnowTerrain>("SnowTerrain"), 50, manager);
            // Every slice still in the cake is counted again on each round, so one slice can be
            // counted several times.
            foreach (TerrainSlice slice in cake.terrainSlices.Where(s => s.GetX() > 1005 && s.ownedElement != null))
            {
                rocks += slice.ownedElement.GetComponent<PoolItem>().memberOfPool == pools[1] ? 1 : 0;
                snowmen += slice.ownedElement.GetComponent<PoolItem>().memberOfPool == pools[2] ? 1 : 0;
            }
        }
        Assert.True(rocks + snowmen > 20);
        // The expected snowman share is 60 / (20 + 60) = 0.75, and the range 0.6–0.9 leaves room
        // for chance.
        Assert.InRange(snowmen / (float)(rocks + snowmen), 0.6f, 0.9f);
    }

    /// <summary>
    /// This edits the PoolItem on the pool's baseObject, not on items already deployed.
    /// </summary>
    static void SetOdds(ObjectPool pool, int typeProb, int timeProb)
    {
        pool.baseObject.GetComponent<PoolItem>().typeProb = typeProb;
        pool.baseObject.GetComponent<PoolItem>().timeProb = timeProb;
    }
}
