/*
 * Drives the penguin: its physics body, colliders, animation, powerups and coin shower.
 * FixedUpdate measures speed and toggles the snow cloud. Unless the body is kinematic or the
 * penguin is dead, it also steers rotation toward a per-powerup angle, caps speed, fits the
 * colliders to the pose, enforces a forward minimum and carries out a roll queued by Roll.
 * EnterPowerupState works only from None and starts a countdown that later calls
 * LeavePowerupState. Most animation changes and flag resets run as delayed coroutines, and
 * isAirborne follows contacts with terrainWithCollider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class SkiManager : MonoBehaviour {

	public GameObject terrainWithCollider;
    public ParticleSystem particlesSnowcloud;
    public SnowTerrain snowTerrain;
    public Collider2D bottomCollider;
    public Collider2D topCollider;
    public ObjectPool coinPool;
    public GameObject rocket;
    public GameObject board;
    public GameObject sleigh;

    /// <summary>
    /// Set false on touching terrainWithCollider, and true on leaving it or at the start of a coin
    /// shower; while true, no snow cloud is emitted.
    /// </summary>
    [HideInInspector]
    public bool isAirborne = true;
    [HideInInspector]
    public bool onRocket;
    /// <summary>
    /// Horizontal units per second, measured from position rather than from the body's velocity.
    /// </summary>
    [HideInInspector]
    public float speed;
    public float maximumAllowedSpeed = 15;

    private bool performingRoll;
    private bool performingRun;
    private bool aboutToRoll;
    private ParticleSystem.EmissionModule emission;
    private float prevFramePosX;
    private PowerupState powerupState;
    /// <summary>
    /// The rocket's offset from the penguin as placed in the scene, recorded in Start and reused
    /// each time the rocket is mounted.
    /// </summary>
    private Vector3 rocketOffset;
    private bool penguinDead;
    private Rigidbody2D rigidBody;
    private Animation anim;

    /// <summary>
    /// Body rotation in degrees that FixedUpdate steers toward, chosen per powerup.
    /// </summary>
    private float goalRotation;
    

    void Awake () {
        isAirborne = true;
        emission = particlesSnowcloud.emission;
        emission.enabled = false;

        rigidBody = GetComponent<Rigidbody2D> ();
        rigidBody.centerOfMass = rigidBody.centerOfMass + new Vector2(0.01f, -0.01f);

        // The Animation sits on the second child; every clip plays at triple speed.
        anim = transform.GetChild(1).gameObject.GetComponent<Animation>();
        foreach (AnimationState state in anim) {
            state.speed = 3.0f;
        }
        anim.Play("Penguin_Slide_Butt");
    }

    void Start () {
        rocketOffset = rocket.transform.position - transform.position;
        powerupState = PowerupState.None;
    }

    void FixedUpdate () {

        // E.g. 0.3 units moved in a 0.02 s step gives 15. prevFramePosX starts at 0, so the first
        // step measures from the origin.
        speed = (transform.position.x - prevFramePosX) / Time.fixedDeltaTime;
        prevFramePosX = transform.position.x;

        if (isAirborne || penguinDead) {
            emission.enabled = false;
        } else {
            emission.enabled = true;
        }

        // The body is kinematic while riding the rocket; a dead penguin gets no steering at all.
        if (rigidBody.isKinematic || penguinDead)
            return;
        // With the default 15, the caps are 21 on the belly, 27 on the board and 30 on the sleigh.
        // Rocket falls to the plain branch but never gets here while kinematic.
        float maxSpeed = maximumAllowedSpeed;
        if (powerupState == PowerupState.Belly) {
            goalRotation = 57;
            maxSpeed *= 1.4f; 
        }
        else if (powerupState == PowerupState.Board) {
            maxSpeed *= 1.8f;
            goalRotation = 82;
        }
        else if (powerupState == PowerupState.Sleigh) {
            maxSpeed *= 2;
            goalRotation = 67;
        }
        else {
            goalRotation = 90;
        }
        
        // Turns toward goalRotation at up to 60 degrees per second: rotation 0 gives +60, and
        // twice the goal gives -60. E.g. a goal of 90 at 45 gives 30.
        float rotationSpeed = Mathf.Lerp (-60, 60, Mathf.InverseLerp (2 * goalRotation, 0, rigidBody.rotation));
        float additionalRotation = 1;

        // Errors over 10 degrees turn faster, up to 3 times at 30 or more; an error of 20 doubles
        // the rate.
        float rotationDifference = Mathf.Abs (rigidBody.rotation - goalRotation);
        if (rotationDifference > 10)
            additionalRotation = Mathf.Lerp (1, 3, Mathf.InverseLerp (10, 30, rotationDifference));
 
        rigidBody.MoveRotation (rigidBody.rotation + rotationSpeed * additionalRotation * Time.deltaTime);

        rigidBody.velocity = Vector3.ClampMagnitude(rigidBody.velocity, maxSpeed);

        // Collider offsets follow the pose: running, belly sliding, or the default butt slide.
        if (anim.IsPlaying ("Penguin_Run")) {
            bottomCollider.offset = new Vector2 (0.68f, bottomCollider.offset.y);
            topCollider.offset = new Vector2 (1.31f, 0.11f);
        }
        else if (powerupState == PowerupState.Belly) {
            bottomCollider.offset = new Vector2 (0.57f, -0.4f);
            topCollider.offset = new Vector2 (0.43f, -1.42f);
        }
        else {
            bottomCollider.offset = new Vector2 (0.48f, -0.04f);
            topCollider.offset = new Vector2 (1.31f, 0.11f);
        }

        if (powerupState != PowerupState.Rocket) {
            // Outside the rocket, forward speed never stays below 2.
            if (rigidBody.velocity.x < 2) {
                Vector3 vel = rigidBody.velocity;
                vel.x = 2;
                rigidBody.velocity = vel;
            }

            // A queued roll ends any powerup and keeps 60% of velocity. It plays the roll at once
            // and the run 1 s later, and blocks run switching until 1.3 s.
            if (aboutToRoll) {
                LeavePowerupState();
                rigidBody.velocity *= 0.6f;
                StartCoroutine(ChangeAnimation ("Penguin_Roll", 0));
                StartCoroutine(ChangeAnimation("Penguin_Run", 1));
                StartCoroutine(StopPerformingRoll(1.3f));
                aboutToRoll = false;
                performingRoll = true;
            }
            else if (!isAirborne && powerupState == PowerupState.None) {
                // On the ground with no powerup: below 7 the butt slide turns into a run, held for
                // 0.25 s against retriggering; at 7 or more the run returns to the slide.
                if (rigidBody.velocity.x < 7 && anim.IsPlaying ("Penguin_Slide_Butt") && !performingRun && !performingRoll) {
                    performingRun = true;
                    anim.CrossFade("Penguin_Run", 0.25f);
                    StartCoroutine(StopPerformingRun(0.25f));
                }
                else if (rigidBody.velocity.x >= 7 && anim.IsPlaying ("Penguin_Run")) {
                    anim.CrossFade ("Penguin_Slide_Butt", 0.25f);
                }
            }
        }
    }

    IEnumerator StopPerformingRun (float delay) {
        yield return new WaitForSeconds(delay);
        performingRun = false;
    }

    IEnumerator StopPerformingRoll(float delay) {
        yield return new WaitForSeconds(delay);
        performingRoll = false;
    }

    public PowerupState GetPowerupState () {
        return powerupState;
    }

    public void EnterPowerupState (PowerupState puType) {

        // Calls during any powerup are ignored, so a powerup cannot be replaced until it ends.
        if (powerupState != PowerupState.None)
            return;

        // The StopAllCoroutines below also cancels a countdown left running after a roll ended the
        // previous powerup, which would otherwise end this one early.
        powerupState = puType;

        // while rocket is active, coroutines from rolling/running cannot interfere with penguin state
        StopAllCoroutines();
        performingRun = false;
        performingRoll = false;

        string powerupTypeAnalyticsName = "NoType";

        // The penguin is turned to 100 degrees about z, parented to the rocket at the Start offset
        // and made kinematic, so the Rocket script carries it for 15 s.
        if (puType == PowerupState.Rocket) {
            transform.rotation = Quaternion.Euler(0, 0, 100);
            rocket.SetActive (true);
            rocket.transform.position = transform.position + rocketOffset;
            transform.SetParent (rocket.transform);
            rigidBody.isKinematic = true;
            StartCoroutine(ChangeAnimation ("Penguin_Idle1", 0));
            onRocket = true;
            StartCoroutine (CountdownPowerup (15));
            powerupTypeAnalyticsName = "Rocket";
        }
        else if (puType == PowerupState.Belly) {
            StartCoroutine(ChangeAnimation ("Penguin_Slide_Belly", 0));
            StartCoroutine (CountdownPowerup (8));
            powerupTypeAnalyticsName = "Belly";
        }
        else if (puType == PowerupState.Board) {
            // Board and sleigh boost forward speed by 30% and 40%, e.g. 10 to 13 or 14.
            Vector3 vel = rigidBody.velocity;
            vel.x *= 1.3f;
            rigidBody.velocity = vel;
            board.SetActive (true);
            StartCoroutine (ChangeAnimation ("Penguin_Idle1", 0));
            StartCoroutine (CountdownPowerup (10));
            powerupTypeAnalyticsName = "Board";
        }
        else if (puType == PowerupState.Sleigh) {
            Vector3 vel = rigidBody.velocity;
            vel.x *= 1.4f;
            rigidBody.velocity = vel;
            sleigh.SetActive(true);
            StartCoroutine(ChangeAnimation ("Penguin_Idle1", 0));
            StartCoroutine(CountdownPowerup(14));
            powerupTypeAnalyticsName = "Sleigh";
        }

        // Sent for every accepted call; a type outside the four keeps the name NoType.
        string evtName = "PowerupCollected";
        var evtParams = new Dictionary<string, object> { { "PowerupType", powerupTypeAnalyticsName } };
        Analytics.CustomEvent (evtName, evtParams);
    }

    /// <summary>
    /// Undoes what EnterPowerupState set up for the current state; with no powerup it only
    /// reassigns None. Leaving the rocket unparents the penguin and returns its body to physics.
    /// </summary>
    public void LeavePowerupState () {
        if (powerupState == PowerupState.Rocket) {
            rocket.SetActive (false);
            transform.parent = null;
            rigidBody.isKinematic = false;
            StartCoroutine(ChangeAnimation ("Penguin_Slide_Butt", 0));
            onRocket = false;
        }
        else if (powerupState == PowerupState.Belly) {
            StartCoroutine(ChangeAnimation ("Penguin_Slide_Butt", 0));
        }
        else if (powerupState == PowerupState.Board) {
            board.SetActive (false);
            StartCoroutine(ChangeAnimation ("Penguin_Slide_Butt", 0));
        }
        else if (powerupState == PowerupState.Sleigh) {
            sleigh.SetActive(false);
            StartCoroutine(ChangeAnimation ("Penguin_Slide_Butt", 0));
        }

        powerupState = PowerupState.None;
    }

    /// <summary>
    /// Started per powerup with its duration; only the StopAllCoroutines in EnterPowerupState
    /// cancels it.
    /// </summary>
    IEnumerator CountdownPowerup(float powerupDuration) {
        yield return new WaitForSeconds(powerupDuration);
        LeavePowerupState();
    }

    public void CoinShower (int amount = 20, float duration = .5f) {
        // Runs on the coin pool, so that StopAllCoroutines here can't strand the coins.
        coinPool.StartCoroutine (RainCoins (amount, duration));
    }

    IEnumerator RainCoins (int amount, float duration) {
        yield return new WaitForSeconds (.1f);

        // Marks the penguin airborne, which stops the snow cloud until the next terrain contact.
        isAirborne = true;
        float startTime = Time.time;

        int previousReleaseIndex = 0;
        List<GameObject> coinList = new List<GameObject>();
        for (int i = 0; i < amount; ++i) {
            GameObject coin = coinPool.Deploy();
            // All coins are taken from the pool at the start but stay in place until each is
            // released below; an empty pool ends the shower with the coins it gave.
            if (coin == null)
                break;
            Random.seed = i * 100 + (int)Time.realtimeSinceStartup;
            float randRot = Mathf.Lerp (0, 360, Mathf.InverseLerp (0, 1, Random.value));
            coin.transform.rotation = Quaternion.Euler (0, randRot, 0);
            coinList.Add(coin);
        }

        while (Time.time - startTime < duration) {
            float currentTimer = Time.time - startTime;
            // The release count grows linearly with time: with 20 coins over 0.5 s, at 0.25 s it
            // reaches 10, so coins 0 to 9 are out.
            float releaseIndex = Mathf.Lerp (0, coinList.Count, Mathf.InverseLerp (0, duration, currentTimer));

            while (previousReleaseIndex < releaseIndex) {
                GameObject currentCoin = coinList [previousReleaseIndex];
                Rigidbody2D rigidB = currentCoin.GetComponent<Rigidbody2D> ();
                // A released coin loses its collider, starts 0.5 above the penguin and falls under
                // gravity. It gets an impulse with x in -1.8..6 and y in 3..6.
                currentCoin.GetComponent<Collider2D> ().enabled = false;
                currentCoin.transform.position = transform.position + new Vector3 (0, 0.5f, 0);
                rigidB.isKinematic = false;
                rigidB.gravityScale = 1;
                Random.seed = (int)Time.timeSinceLevelLoad + previousReleaseIndex * Mathf.Max(1, (int)Input.mousePosition.y);
                float randA = Mathf.Lerp (-.3f, 1, Mathf.InverseLerp (0, 1, Random.value)) * 6;
                Random.seed = (int)Time.timeSinceLevelLoad + 1000 + previousReleaseIndex * Mathf.Max(1, (int)Input.mousePosition.y);
                float randB = Mathf.Lerp (.5f, 1, Mathf.InverseLerp (0, 1, Random.value)) * 6;
                rigidB.AddForce (new Vector2 (randA,randB), ForceMode2D.Impulse);
                previousReleaseIndex++;
            }
                
            yield return 0;
        }

        // Coins fly for 3 s, then each one still present goes back to the pool.
        yield return new WaitForSeconds(3.0f);

        for (int i = 0; i < coinList.Count; ++i) {
            if (coinList[i] != null) {
                coinList[i].GetComponent<PoolItem>().Reset();
            }
        }
	}

    /// <summary>
    /// Only the first call acts; afterwards ChangeAnimation plays nothing and FixedUpdate stops
    /// steering.
    /// </summary>
    public void KillPenguin () {
        if (!penguinDead) {
            penguinDead = true;

            anim.Stop();
        }
    }

    void MakeKinematic (){
        rigidBody.isKinematic = true;
    }

    /// <summary>
    /// Only queues the roll; FixedUpdate carries it out on the next physics step unless the penguin
    /// is on the rocket.
    /// </summary>
    public void Roll () {
        aboutToRoll = true;
    }

    public void Jump (bool allowDelayedJump = true) {

        // penguin can die during a jump, don't allow opening rolling/running coroutines that would revive it
        if (penguinDead || powerupState == PowerupState.Rocket)
            return;

        int slicePointer = snowTerrain.terrainCake.WorldXToTerrainX(gameObject.transform.position.x);
        // Height of the penguin above the snow at the slice below it.
        float terrainHeight = gameObject.transform.position.y - snowTerrain.terrainCake.terrainSlices[slicePointer].GetHeight();
        float minTerrainHeightToJump = powerupState == PowerupState.Sleigh ? 3 : 2;
        // Jumps only when within 2 units of the snow, or 3 on the sleigh; a press higher up is
        // tried once more 0.1 s later.
        if (terrainHeight < minTerrainHeightToJump) {

            // Only without a powerup: plays the jump clip, then returns to the butt slide 0.5 s
            // later.
            if (powerupState == PowerupState.None) {
                anim.CrossFade("Penguin_Jump", 0.25f);
                StartCoroutine(ChangeAnimation("Penguin_Slide_Butt", 0.5f));
            }
            
            // Keeps 110% of forward speed and zeroes vertical speed, so the 2200 upward force
            // starts from no vertical motion.
            Vector2 vel = new Vector2 (rigidBody.velocity.x * 1.1f, 0);
            rigidBody.velocity = vel;
            rigidBody.AddForce(new Vector3(0, 2200, 0));
        }
        else if (allowDelayedJump) {
            StartCoroutine(DelayedJump());
        }
    }

    /// <summary>
    /// Retries with allowDelayedJump false, so a press waits at most once.
    /// </summary>
    IEnumerator DelayedJump () {
        yield return new WaitForSeconds (0.1f);
        Jump (false);
    }

    /// <summary>
    /// Checked after the wait, so nothing plays once the penguin has died.
    /// </summary>
    IEnumerator ChangeAnimation (string changeTo, float changeAfter) {
        yield return new WaitForSeconds(changeAfter);

        if (!penguinDead) {
            anim.CrossFade(changeTo, 0.25f);
        }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject == terrainWithCollider) {
            isAirborne = false;
        }

        // Every collision, terrain or not, moves the snow cloud to the first contact, 0.4 behind
        // it in x.
        particlesSnowcloud.transform.position = new Vector3 (collision.contacts[0].point.x - .4f, collision.contacts[0].point.y, 0.2f);
    }

    void OnCollisionExit2D(Collision2D collision) {
        // Only leaving the terrain marks the penguin as airborne.
        if (collision.gameObject == terrainWithCollider)
            isAirborne = true;
    }
}
