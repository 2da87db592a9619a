using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// Instantiate pool items based on size requirements.
    /// Hide pool items outside the camera's view and make them inactive. Switch their tansform position deppending on their size.
    /// Loop through all the pool items and find if one is not being used. If one found returns it and sets it to being used.
    /// </summary>

	List<GameObject> poolList;
    public GameObject baseObject;
	GameObject poolNull;
    public string poolName = "New Pool";
    public ObjectType poolType = ObjectType.Obstacle;

	public int poolSize = 50;
	/// <summary>
	/// Row of this pool in the parking grid used by Reset; pools sharing a value park items at the
	/// same spots.
	/// </summary>
	public int poolIndex;
    public bool randomSize;

    public float minSize = 0.5f;
    public float maxSize = 1.7f;

    /// <summary>
    /// Instantiate pool items.
    /// </summary>

    void Awake()
	{
		// Initialize pool list.
		poolList = new List<GameObject>();

		// Make a PoolNull object.
		poolNull = new GameObject();
        // Gate pools leave this holder and their items at the scene root.
        poolNull.name = poolName;

        // Parent PoolNull to scene manager object if the pool type is not a gate.
        if(poolType != ObjectType.Gate)
		    poolNull.transform.parent = this.gameObject.transform;
		// Loop to start instantiating enemies until it reaches the amount set by the pool size.

		for(int i = 0; i < poolSize; i++)
		{
			// Instantiate new enemy.
			GameObject newItem = Instantiate(baseObject);

			// Change new object name so they appear as separate children under PoolNull.
			newItem.GetComponent<PoolItem>().memberOfPool = this;
            // The slot index lets PoolItem.Reset return the item without a search.
            newItem.GetComponent<PoolItem>().poolIndex = i;
            newItem.name = baseObject.name + "_" + i;

			// Set PoolNull to be the parent of new object.
            if(poolType != ObjectType.Gate)
			    newItem.transform.parent = poolNull.transform;

            if(randomSize)
            {
                // InverseLerp over 0..1 leaves Random.value as is, so scale is uniform between
                // minSize and maxSize.
                float random = Mathf.Lerp(minSize, maxSize, Mathf.InverseLerp(0f, 1f, Random.value));
                newItem.transform.localScale = new Vector3(random, random, random);
            }

            // Add GameObject to the spawn pool and reset them so that they are not active filling the screen.
            poolList.Add(newItem);

            // Every new item starts parked, inactive and undeployed.
            Reset(i);
		}

        // Remove original instance from this object.
        if(poolType != ObjectType.Gate)
		    baseObject.transform.parent = this.gameObject.transform;

        // The template is not in poolList, so it is never deployed; it is deactivated so it stays
        // out of play.
        baseObject.SetActive(false);
	}

    /// <summary>
    /// Find enemy object from pool. Return -1 if game object is not found.
    /// </summary>

	int Find(GameObject itemToFind)
	{
		for(int i = 0; i < poolList.Count; i++)
		{
			// Linear search. The -1 for a missing item makes Reset return false.
			if(poolList[i] == itemToFind)
				return i;
		}
		return -1;
	}

    /// <summary>
    /// Resets a single game object inside the pool.
    /// </summary>

    public bool Reset(GameObject item)
    {
        return Reset(Find(item));
    }

    /// <summary>
    /// Resets all objects inside the pool.
    /// </summary>
    public void ResetAll()
    {
        for(int i = 0; i < poolList.Count; i++)
        {
            Reset(i);
        }
    }

    /// <summary>
    /// Resets an object inside the pool.
    /// </summary>

    public bool Reset(int index)
    {
        // Check to make sure enemy is in pool.
        if(index < 0 || index >= poolList.Count)
            return false;

        // Reset position to its own grid position.
        poolList[index].transform.position = new Vector3((-index * 10) - 10 , (-poolIndex * 10) - 10, 0);
        // Item i of pool p parks at (-10i-10, -10p-10); e.g. item 3 of pool 2 sits at (-40, -30,
        // 0).
        poolList[index].transform.rotation = Quaternion.identity;

        // Disable object.
        poolList[index].SetActive(false);
        poolList[index].GetComponent<PoolItem>().deployed = false;
        poolList[index].GetComponent<PoolItem>().hitCount = 0;

        var itemCollider = poolList[index].GetComponent<Collider2D>();
        var itemRigidbody2D = poolList[index].GetComponent<Rigidbody2D>();

        if(itemCollider != null)
            itemCollider.enabled = true;

        if(itemRigidbody2D != null)
        {
            // Parked items are kinematic with no gravity so they stay put; Deploy does not undo
            // this.
            itemRigidbody2D.isKinematic = true;
            itemRigidbody2D.gravityScale = 0f;
        }

        return true;
    }

    /// <summary>
    /// Deploys the given gameobject.
    /// </summary>

    public void Deploy(GameObject item)
    {
        // The item must belong to this pool; Deploy(int) does no bounds check.
        Deploy(Find(item));
    }

    /// <summary>
    /// Find a non active enemy that can be deployed in pool.
    /// </summary>

    public GameObject Deploy()
    {
        // First free item in list order; null when all are deployed, so callers must check.
        for(int i = 0; i < poolList.Count; i++)
        {
            if(!poolList[i].GetComponent<PoolItem>().deployed)
            {
                // Activate and return game object that can be used.
                return Deploy(i);
            }
        }
        return null;
    }

    /// <summary>
    /// Deploys a gameobject at the given index.
    /// </summary>

    public GameObject Deploy(int index)
    {
        // Neither checks nor changes physics; the item keeps the state Reset gave it.
        poolList[index].SetActive(true);
        poolList[index].GetComponent<PoolItem>().deployed = true;
        return poolList[index];
    }
}
