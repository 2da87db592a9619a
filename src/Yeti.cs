using UnityEngine;

/// <summary>
/// Chases the penguin: the gap shrinks while he is slower than runSpeed and never grows past
/// defaultDistance; at 0 the yeti has caught him.
/// </summary>
public class Yeti : MonoBehaviour {

    public SkiManager skiManager;
    public SnowTerrain snowTerrain;
    public UpdateScore updateScore;
    public DistanceInfo distanceInfo;
    public float defaultDistance = 30;
    public float runSpeed = 12;

    private float distance;

    void Start () {
        SetDefaultDistance();
    }

    void FixedUpdate () {
        distance = Mathf.Min(distance + (skiManager.speed - runSpeed) * Time.deltaTime, defaultDistance);

        // Stands on the snow that far behind the penguin, so its trigger smashes what it runs into.
        Vector3 position = skiManager.transform.position;
        position.x -= distance;
        int slicePointer = Mathf.Clamp(snowTerrain.terrainCake.WorldXToTerrainX(position.x), 0, snowTerrain.terrainCake.terrainSlices.Count - 1);
        position.y = snowTerrain.terrainCake.terrainSlices[slicePointer].GetHeight();
        transform.position = position;

        if (distance <= 0) {
            skiManager.KillPenguin();
            updateScore.PerformKill();
        }
    }

    public void SetDefaultDistance () {
        SetDistance(defaultDistance);
        distanceInfo.ShowDistanceInfo((int)defaultDistance);
    }

    public void SetDistance (float distance) {
        this.distance = distance;
    }

    public float GetDistance () {
        return distance;
    }
}
