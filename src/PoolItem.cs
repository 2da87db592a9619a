using UnityEngine;

public class PoolItem : MonoBehaviour
{
    /// <summary>
    /// Pool items object manager.
    /// </summary>

    public AudioClip destructionClip;

    /// <summary>
    /// Set by the owning pool when it builds or resets the item.
    /// </summary>
    [HideInInspector]
    public bool deployed;
    [HideInInspector]
    public ObjectPool memberOfPool;
    [HideInInspector]
    public int poolIndex;
    [HideInInspector]
    public int hitCount;

    /// <summary>
    /// Clearance size for object deployment.
    /// </summary>
    public float clearanceSize = 20;

    public int typeProb = 20;
    public int timeProb = 400;

    /// <summary>
    /// Aux Methods.
    /// </summary>

    public void Reset()
    {
        // Returns this item to its pool by slot, without a search; the editor's own Reset call
        // comes before any pool owns the item.
        if (memberOfPool != null)
            memberOfPool.Reset(poolIndex);
    }
}
