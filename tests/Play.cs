using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the example's own session and scenes, and finds what a test reads.
/// </summary>
static class Play
{
    public static Session Menu()
    {
        Session session = new Session(TextWriter.Null);
        session.Start();
        return session;
    }

    /// <summary>The level after Play; with go, the run has started.</summary>
    public static Session Level(bool go = true)
    {
        Session session = Menu();
        session.Run("click Play");
        session.Wait(0.5f);
        if (go)
        {
            session.Run("click Go");
        }
        return session;
    }

    public static GameObject Find(string name)
    {
        return Engine.Objects.First(o => o.name == name);
    }

    public static T Get<T>(string name)
    {
        return Find(name).GetComponent<T>();
    }

    public static string Text(string name)
    {
        return Get<Text>(name).text;
    }

    public static int Score { get { return int.Parse(Text("ScoreText")); } }
    public static Transform Penguin { get { return Find("Penguin").transform; } }
    public static SkiManager Ski { get { return Get<SkiManager>("Penguin"); } }
    public static Rigidbody2D Body { get { return Get<Rigidbody2D>("Penguin"); } }
    public static TerrainCake Cake { get { return Get<SnowTerrain>("SnowTerrain").terrainCake; } }
    public static string Playing { get { return Get<Animation>("PenguinModel").Cast<AnimationState>().Select(s => s.name).FirstOrDefault(Get<Animation>("PenguinModel").IsPlaying); } }

    public static float SnowAt(float x)
    {
        return Cake.terrainSlices[Cake.WorldXToTerrainX(x)].GetHeight();
    }

    /// <summary>Takes an item from the level's pool of that type and sets it at x, lift above the snow.</summary>
    public static GameObject Place(ObjectType type, float x, float lift = 0)
    {
        ObjectPool pool = Engine.Objects.SelectMany(o => o.GetComponents<ObjectPool>()).First(p => p.poolType == type);
        GameObject item = pool.Deploy();
        item.transform.position = new Vector3(x, SnowAt(x) - 0.1f + lift, 0);
        return item;
    }

    /// <summary>Sets an item of that type on the running penguin, for one step.</summary>
    public static GameObject Touch(Session session, ObjectType type)
    {
        GameObject item = Place(type, Penguin.position.x);
        item.transform.position = Penguin.position;
        session.Wait(0.05f);
        return item;
    }

    /// <summary>Whether the item goes back to its pool within the time; the pool may hand it out again.</summary>
    public static bool ReturnsToPool(GameObject item, float seconds)
    {
        for (float t = 0; t < seconds; t += Session.FrameSeconds)
        {
            Engine.Frame(Session.FrameSeconds);
            if (!item.activeSelf && !item.GetComponent<PoolItem>().deployed)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>A short vertical stroke through the point, as a player draws it.</summary>
    public static void Stroke(Session session, Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        session.Draw(p.x, p.y + 60, p.x, p.y - 60);
    }
}
