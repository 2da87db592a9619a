/*
 * Breaks an obstacle apart when something enters its 2D trigger and applies the consequences.
 * OnTriggerEnter2D works out the hitter from components: a SkiManager on the collider means the
 * penguin, and a Rocket or Yeti is looked up on the collider's parent. It charges the penguin if
 * its powerup gives no protection, then calls SpawnPieces. SpawnPieces shows hit particles, runs
 * the explosive blast, flings the fractured copy's pieces and returns the obstacle's parent to its
 * pool.
 */
using UnityEngine;

public class FractureObject : MonoBehaviour {
    public GameObject fracturedPrefab;
    public GameObject capsule;
    public SnowTerrain snowTerrain;
    public SkiManager skiManager;

    private GameObject fracturedVersion;

	private void OnTriggerEnter2D (Collider2D collider) {
        Transform parentTransform = collider.gameObject.transform.parent;

        if (collider.gameObject.GetComponent<SkiManager>() != null && !collider.gameObject.GetComponent<SkiManager>().onRocket) {
            
            snowTerrain.PowerupZero();
             
            // The penguin is penalised with no powerup, or on an Explosive obstacle unless it is
            // in Sleigh or Rocket state.
            if (skiManager.GetPowerupState() == PowerupState.None ||
               (transform.parent.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Explosive &&
                skiManager.GetPowerupState() != PowerupState.Sleigh &&
                skiManager.GetPowerupState() != PowerupState.Rocket))
            {
                snowTerrain.UpdateScore(-200);
                skiManager.Roll();
                Rigidbody2D rb = skiManager.gameObject.GetComponent<Rigidbody2D>();
                // Keeps 80% of horizontal speed, e.g. 10 becomes 8.
                Vector3 v = rb.velocity;
                v.x *= .8f;
                rb.velocity = v;
                skiManager.CoinShower(amount: 20);
                // true picks the red particles and stops SpawnPieces from charging this hit again.
                SpawnPieces(penguinCollision: true);
            }
            else {
                // Only the sleigh gets here with an explosive; it still counts as the penguin's own
                // hit, so SpawnPieces charges nothing.
                SpawnPieces(penguinCollision: transform.parent.GetComponent<PoolItem>().memberOfPool.poolType == ObjectType.Explosive);
            }
        } else if (parentTransform != null) {
            if (parentTransform.gameObject.GetComponent<Rocket>() != null) {
                SpawnPieces();
            } else if (parentTransform.gameObject.GetComponent<Yeti>() != null) {
                SpawnPieces (yetiCollision: true);
            }
        }
    }

    /// <summary>
    /// penguinCollision picks red particles and skips the blast penalty; yetiCollision skips the
    /// push. It reads the parent's position and PoolItem, so the parent must still be in place when
    /// this runs.
    /// </summary>
    public void SpawnPieces (bool penguinCollision = false, bool yetiCollision = false) {
        int slicePointer = snowTerrain.terrainCake.WorldXToTerrainX(transform.parent.position.x);
        TerrainSlice currentSlice = snowTerrain.terrainCake.terrainSlices[slicePointer];
        float terrainHeight = currentSlice.GetHeight() + 1;
        Vector3 hitParticlesPos = gameObject.transform.position;
        hitParticlesPos.y = terrainHeight;
        hitParticlesPos.z -= 1.25f;

        if (!penguinCollision)
            Instantiate(snowTerrain.hitBluePrefab, hitParticlesPos, Quaternion.identity);
        else
            Instantiate(snowTerrain.hitRedPrefab, hitParticlesPos, Quaternion.identity);
        
        PoolItem poolItem = transform.parent.GetComponent<PoolItem>();
        if (poolItem.memberOfPool.poolType == ObjectType.Explosive) {
            Camera.main.GetComponent<CameraFollow>().RunShake();
            Instantiate(snowTerrain.explosionPrefab, gameObject.transform.position + Vector3.up, Quaternion.identity);

            // Dents 25 slices centred on the hit, skipping indices outside the list.
            for (int i = slicePointer - 12; i <= slicePointer + 12; ++i) {
                if (i < 0 || i >= snowTerrain.terrainCake.terrainSlices.Count)
                    continue;

                // The dent is a smooth bowl: the centre slice maps to PI/2, sin 1 and a 0.7 drop,
                // while the edge slices map to 0 or PI, sin 0 and no drop.
                float ourRadianPos = Mathf.SmoothStep (0, Mathf.PI, Mathf.InverseLerp(slicePointer - 12, slicePointer + 12, i));
                float targetElevation = Mathf.Lerp (0, -.7f, Mathf.InverseLerp(0, 1, Mathf.Sin(ourRadianPos)));
                currentSlice = snowTerrain.terrainCake.terrainSlices[i];
                currentSlice.SetDrawHeight (currentSlice.GetHeight() + targetElevation);
            }

            if (!skiManager.onRocket && !yetiCollision) {
                Vector3 penguinDir = skiManager.gameObject.transform.position - gameObject.transform.position;
                float dist = penguinDir.magnitude;
                penguinDir.Normalize();
                // Always pushes forward: x becomes |x| halved, floored at 0.3.
                penguinDir.x = Mathf.Abs(penguinDir.x);
                penguinDir.x = 0.5f * penguinDir.x;
                if (penguinDir.x < 0.3f)
                    penguinDir.x = 0.3f;
                // 5 or more units away gives 1000 and 1 or less gives 100000; at 3 units it is
                // 50500, then 30300 after the 0.6 scale. The same amount goes into a negative
                // torque impulse.
                float pushStrength = Mathf.Lerp (1000, 100000, Mathf.InverseLerp (5, 1, dist));
                pushStrength *= 0.6f;
                skiManager.gameObject.GetComponent<Rigidbody2D>().AddForce (penguinDir * pushStrength);
                skiManager.gameObject.GetComponent<Rigidbody2D>().AddTorque (-1 * pushStrength, ForceMode2D.Impulse);

                // Charged here only when the penguin was not the collider, so no hit is charged
                // twice.
                if (!penguinCollision) {
                    skiManager.Roll();
                    snowTerrain.UpdateScore(-200);
                    skiManager.CoinShower(20);
                }
            }
        }
        
        fracturedVersion = Instantiate(fracturedPrefab, gameObject.transform.position, Quaternion.identity);
        fracturedVersion.SetActive(true);

        snowTerrain.CallDestroyDelayed (fracturedVersion, 2.5f);

        if (poolItem.destructionClip != null) {
            snowTerrain.PlaySound (poolItem.destructionClip);

        }

        // Child 0 fixes vel's direction and later children only rescale it, so every piece blends
        // one shared direction with its own.
        Vector3 vel = Vector3.up;
        for (int i = 0; i < fracturedVersion.transform.childCount; ++i) {
            // Seeds from whole seconds since level load, the child index and offsets of 1000 and
            // 2000, so the same index repeats its values within a second.
            Random.seed = (int)Time.timeSinceLevelLoad + i;
            float randX = Random.value;
            Random.seed = (int)Time.timeSinceLevelLoad + 1000 + i;
            float randY = Random.value;
            Random.seed = (int)Time.timeSinceLevelLoad + 2000 + i;
            float randZ = Random.value;
            
            if (i == 0) {
                vel = new Vector3 (randX, randY, randZ);
                vel.y = Mathf.Abs (vel.y);
                // z ends in -0.5..0.5: randZ 0 gives 0.5, and 1 gives -0.5.
                vel.z = Mathf.Lerp (0.5f, -1.5f, Mathf.InverseLerp(1.0f, -1.0f, vel.z));
            }

            // x and z span -1..1 and y spans 0.25..1.3, all times 300; draws of 0.5, 0.5 and 0
            // give (0, 75, 0).
            float remappedforceX = Mathf.Lerp (-1, 1, Mathf.InverseLerp (0, 1, randX));
            float remappedforceZ = Mathf.Lerp (-1, 1, Mathf.InverseLerp (0, 1, randY));
            float remappedforceY = Mathf.Lerp (.25f, 1.3f, Mathf.InverseLerp (0, 1, randZ));
            Vector3 rot = new Vector3 (randY, randX, randZ) * 160;
            Vector3 push = new Vector3 (remappedforceX, remappedforceY, remappedforceZ) * 300;
            vel = vel.normalized * push.magnitude;
            push = Vector3.Lerp(vel, push, .5f);
            push *= .03f;
            fracturedVersion.transform.GetChild(i).gameObject.GetComponent<Rigidbody>().AddForce(push, ForceMode.Impulse);
            fracturedVersion.transform.GetChild(i).gameObject.GetComponent<Rigidbody>().AddTorque(rot);
        }

        // Fetched again because the dent loop reassigned currentSlice.
        currentSlice = snowTerrain.terrainCake.terrainSlices[slicePointer];
        currentSlice.ownedElement = null;

        transform.parent.GetComponent<PoolItem>().Reset();
    }
}
