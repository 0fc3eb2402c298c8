/*
 * Runs a three-phase boss that steers toward the player, backs off when close and visible,
 * sidesteps obstacles, and fires from two sets of fire points. The serializable state classes are
 * inspector-editable groups of per-phase settings; BurstEnemyBOSS copies one BurstBossState into
 * its own fields whenever its phase changes. Timers set up in Start drive the behaviour: repeated
 * invokes refresh raycasts, cycle phases and keep the graphics upright, while FixedUpdate handles
 * movement and starts volleys. The fields switchingStates, reloading and startFiring act as shared
 * gates, and a volley starts only when all three allow it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Phase settings for a floating boss variant: sprite, shield and blade flags, movement and turning
/// tuning, and a rotator speed.
/// </summary>
[System.Serializable]
public class FloatingBossState 
{
    [Header("Graphics")]
    public Sprite newSprite;
    public bool shielded = false;
    public bool blade = false;

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float lookSpeed = 8f;
    public bool smartMovement = true;

    [Header("Special Attributes")]
    public float rotatorSpeed = 300;
}

[System.Serializable]
public class ShootingBossState 
{
    [Header("Graphics")]
    public Sprite newSprite;

    [Header("Type & Type Settings")] 
    public bool burstFire;
    public GameObject projectile;
    public Transform[] firePoints;
    public int numberOfRounds = 3;
    public float burstRate = 6f;

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    public float fireRate = 1;
    public float lookSpeed = 8f;
}

[System.Serializable]
public class ChargeBossState 
{
    [Header("Graphics")]
    public Sprite newSprite;

    [Header("Special Properties")]
    public bool disableCharge;
    public bool ghostEnemy = false, shooting = false;

    [Header("Shooting Settings (If shooting is true)")]
    public Transform[] firePoints;
    public GameObject projectile;               

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5f;
    public float maxVelocityWhileCharge = 7f;
    public float chargeRate = 1f;
    public float chargeDistance = 4;    //distance to player from which boss can start charging.
    public float chargeDuration = 0.5f; //time in which boss stays in charge if he doesn't hit anything.
    public float patrolDistance = 4;
    public float chargeForce = 50;
    public float lookSpeed = 8f;
}


/// <summary>
/// One phase of BurstEnemyBOSS. UpdateState copies every field except burst settings
/// unconditionally, and copies numberOfRounds and burstRate only when burstFire is set.
/// </summary>
[System.Serializable]
public class BurstBossState 
{
    [Header("Graphics")]
    public Sprite newSprite;

    [Header("Special Settings")]
    public bool shielded;
    public bool burstFire;
    public GameObject projectile;
    public Transform[] firstFirePoints;
    public Transform[] secondFirePoints;
    public int numberOfRounds = 3;
    public float burstRate = 6f;
    
    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float patrolDistance = 4;
    public float fireRate = 1;
    public float lookSpeed = 8f;
}

[System.Serializable]
public class LaserBossState 
{    
    public LineRenderer lineRenderer1;
    public LineRenderer lineRenderer2;
    public SpriteRenderer chargeGlow1;
    public SpriteRenderer chargeGlow2;
    public Transform[] firePoints;
    
    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    public float laserRange = 1;
    public float fireRate = 0.1f;
    public float laserTime = 1f;
    public float lookSpeed = 8f;
    public float fireLookSpeed = 0.5f;
    public float laserWidthMultiplier = 1f;
}

[System.Serializable]
public class SeekshotBossState
{
    [Header("Graphics")]
    public Sprite newSprite;

    [Header("Type & Type Settings")] 
    public bool burstFire;
    public GameObject projectile;
    public GameObject shootEffect;
    public Transform[] firePoints;
    public int numberOfRounds = 3;
    public float burstRate = 6f;

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    public float fireRate = 1;
    public float lookSpeed = 8f;
}

[System.Serializable]
public class TeleportBossState
{
    [Header("Graphics")]
    public Sprite newSprite;

    [Header("Special Settings")]
    public bool shielded;
    public bool chaseEnemy;
    public bool shootNormally;
    public GameObject regularProjectile;
    public GameObject teleportProjectile;
    public GameObject shootEffect;
    public Transform[] firePoints;
    public GameObject[] trailRenderers;
    public float chargeDistance = 5;
    public bool shootOnTeleport = true;
    public float fireRate = 0.5f;

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    public float teleportRate = 1;
    public float lookSpeed = 8f;
}

/// <summary>
/// The bossStates array needs at least three entries, because UpdateState indexes it with 0, 1 and
/// 2.
/// </summary>
public class BurstEnemyBOSS : MonoBehaviour
{
    AttackState attackState;
    bool switchingStates = false;

    [Header("Unique Boss Settings")]
    public BurstBossState[] bossStates;
    public GameObject enemyToReplace;

    [Header("Special Settings")]
    public bool shielded;
    public bool burstFire;
    [HideInInspector] public GameObject projectile;
    
    public int numberOfRounds = 3;
    public float burstRate = 6f;

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float patrolDistance = 4;
    public float fireRate = 1;
    public float lookSpeed = 8f;
    [HideInInspector] public List<Transform> firstFirePoints = new List<Transform>();
    [HideInInspector] public List<Transform> secondFirePoints = new List<Transform>();

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos, graphics;
    public GameObject burstEffect;
    public SpriteRenderer[] spriteRenderers;
    public ParticleSystem stateSwitchEffect;
    public Animator shieldAnimator;

    private GameObject player;

    public float stateDuration = 15f, stateSwitchTime = 0.5f;

    /// <summary>
    /// reloading starts true, so no volley can begin until WaitToAttack clears it.
    /// </summary>
    private bool startFiring, reloading = true, dirChosen;
    private int avoidDir;
    /// <summary>
    /// 999 marks that no phase has been chosen yet, and ChooseState treats it like index 2 so the
    /// cycle begins at DEFAULT.
    /// </summary>
    int currentStateIndex = 999;

    LayerMask layerMask;
    LayerMask playerCheckLayerMask;
    Vector3 playerPos;
    RaycastHit2D rayHit, playerCheck;

    bool lineOfSight;

    enum AttackState 
    {
        DEFAULT,
        BURSTMODE,
        UNSHIELDEDMODE
    }

    void Start()
    {
        // The constant is inverted on the next line, so raycasts with this mask hit every layer
        // except the bits set in the constant.
        layerMask = 27344896;
        layerMask = ~layerMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        player = GameObject.Find("Player");

        // 0.008333 s is about 120 calls a second, which resets the graphics child to world-aligned
        // after each FixedUpdate rotation.
        InvokeRepeating("FixRotation", 0, 0.008333f);
        InvokeRepeating("CastRays", 0, 0.05f);

        StartCoroutine(WaitToFire());

        // The first ChooseState call has no delay, and each later one comes every stateDuration
        // seconds. The direct UpdateState call applies bossStates[0] at once, since attackState
        // defaults to DEFAULT.
        InvokeRepeating("ChooseState", 0, stateDuration);
        UpdateState();

        // When a boss fight is already flagged, this boss spawns enemyToReplace at its position
        // and destroys itself. Otherwise it sets the flag.
        if (FindObjectOfType<WaveSpawner>().bossFight == true)
        {
            Instantiate(enemyToReplace, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
        else
        {
            FindObjectOfType<WaveSpawner>().bossFight = true;
        }

        StartCoroutine(WaitToAttack());
    }

    /// <summary>
    /// Waits the EnemyControl delay before the first volley can begin, by clearing the reloading
    /// gate.
    /// </summary>
    IEnumerator WaitToAttack() 
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    /// <summary>
    /// Steps the phase index 0 → 1 → 2 → 0, giving DEFAULT, BURSTMODE and UNSHIELDEDMODE. Each
    /// phase then lasts one stateDuration interval.
    /// </summary>
    void ChooseState() 
    {
        if (currentStateIndex == 999 || currentStateIndex == 2)
        {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }
        else if (currentStateIndex == 0)
        {
            attackState = AttackState.BURSTMODE;
            currentStateIndex = 1;
        }
        else if (currentStateIndex == 1)
        {
            attackState = AttackState.UNSHIELDEDMODE;
            currentStateIndex = 2;
        }
        UpdateState();
    }

    /// <summary>
    /// Copies the selected phase's settings into the live fields and sprites. It blocks firing
    /// through switchingStates for stateSwitchTime seconds, so a volley in progress stops at its
    /// next shot.
    /// </summary>
    void UpdateState() 
    {
        stateSwitchEffect.Play();
        switchingStates = true;
        int state = 0;

        if (attackState == AttackState.DEFAULT) 
        {
            state = 0;
        }
        else if (attackState == AttackState.BURSTMODE) 
        {
            state = 1;
        }
        else if (attackState == AttackState.UNSHIELDEDMODE) 
        {
            state = 2;
        }

        shielded = bossStates[state].shielded;
        if (shielded)
        {
            shieldAnimator.SetBool("SHIELDED", true);
        }
        else 
        {
            shieldAnimator.SetBool("SHIELDED", false);
        }

        burstFire = bossStates[state].burstFire;
        // When burstFire is false, numberOfRounds and burstRate keep whatever values they already
        // had.
        if (burstFire) 
        {
            numberOfRounds = bossStates[state].numberOfRounds;
            burstRate = bossStates[state].burstRate;
        }

        moveForce = bossStates[state].moveForce;
        maxVelocity = bossStates[state].maxVelocity;
        patrolDistance = bossStates[state].patrolDistance;

        fireRate = bossStates[state].fireRate;
        lookSpeed = bossStates[state].lookSpeed;

        projectile = bossStates[state].projectile;

        // The arrays are copied into new lists, so ShootPlayer iterates the current phase's fire
        // points.
        firstFirePoints = bossStates[state].firstFirePoints.ToList();
        secondFirePoints = bossStates[state].secondFirePoints.ToList();

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sprite = bossStates[state].newSprite;
        }

        StartCoroutine(StateSwitch());
    }

    IEnumerator StateSwitch() 
    {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
    }

    /// <summary>
    /// Runs every 0.05 s. It refreshes the 1.25-unit forward obstacle ray and the line-of-sight
    /// flag, then lets ChoseDir pick a sidestep side.
    /// </summary>
    void CastRays() 
    {
        // FixedUpdate reads this hit to push sideways whenever something other than the player is
        // within 1.25 units ahead.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null) 
        {
            CheckLineOfSight();
        }
        else 
        {
            // With no player object, lineOfSight is treated as true, so the patrol check in
            // FixedUpdate depends only on distance.
            lineOfSight = true;
        }

        ChoseDir();
    }

    void CheckLineOfSight() 
    {
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

        // The ray has no length limit, and lineOfSight is set only when its first hit under the
        // mask is tagged Player. Any wall in between makes it false.
        if (playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else 
        {
            lineOfSight = false;
        }
    }

    IEnumerator WaitToFire() 
    {
        yield return new WaitForSeconds(0.5f);
        startFiring = true;
    }

    void FixRotation()
    {
        graphics.transform.rotation = Quaternion.identity;
    }

    void FixedUpdate()
    {
        if (player != null)
        {
            playerPos = player.transform.position;
        }

        Vector3 difference = playerPos - transform.position;
        // Atan2 gives the angle of the player from the +x axis. For example, a player straight
        // above gives 90°.
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        // Subtracting 90 turns the local up axis toward the player. For the player above, 90 - 90
        // = 0, which is no rotation, and up already points at the player.
        Quaternion rotateTowards = Quaternion.Euler(0f, 0f, rotationZ - 90);
        // Lerp eases the turn by lookSpeed times the step time rather than snapping. With
        // lookSpeed 8 and a 0.02 s step, it covers 16% of the remaining angle.
        transform.rotation = Quaternion.Lerp(transform.rotation, rotateTowards, lookSpeed * Time.deltaTime);

        // Runs every physics step. ShootPlayer sets reloading at once through Reload, which stops
        // the next step from starting a second volley.
        if(!reloading && startFiring && !switchingStates) 
            StartCoroutine(ShootPlayer());

        // Within patrolDistance and in sight, the boss drifts backward at a third of moveForce.
        // Otherwise it thrusts forward along up, toward the player.
        if(difference.magnitude <= patrolDistance && lineOfSight) 
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3);
        }
        else 
        {
            rb.AddRelativeForce(Vector2.up * moveForce);
        }

        // The obstacle push is sideways plus backward. avoidDir 0 goes to local +x, the right, and
        // 1 goes to -x.
        if (rayHit && !rayHit.collider.CompareTag("Player")) 
        {
            if(avoidDir == 0) 
            {
                rb.AddRelativeForce(new Vector2(moveForce, -moveForce));
            }
            else 
            {
                rb.AddRelativeForce(new Vector2(-moveForce, -moveForce));
            }
        }
        
        // Clamping keeps the direction and only cuts the speed. For example, velocity (6,8) has
        // magnitude 10, and with maxVelocity 5 it becomes (3,4).
        if (rb.velocity.magnitude > maxVelocity) 
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    IEnumerator ShootPlayer() 
    {
        // Reload runs to its first yield right away, so reloading is already true when this line
        // returns.
        StartCoroutine(Reload());

        if (burstFire)
        {
            StartCoroutine(FireBurst(firstFirePoints));
        }
        else
        {
            shootSound.Play();
            for (int i = 0; i < firstFirePoints.Count; i++)
            {
                if(switchingStates) 
                {
                    break;
                }
                Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);
                Instantiate(projectile, firstFirePoints[i].position, firstFirePoints[i].rotation);
            }
        }

        // The second group fires half a reload interval after the first. With fireRate 1, the
        // reload takes 1 s and the second volley comes at 0.5 s.
        yield return new WaitForSeconds(1 / (fireRate * 2));

        // A phase with no second fire points fires only the first group.
        if (secondFirePoints.Count > 0)
        {
            if (burstFire)
            {
                StartCoroutine(FireBurst(secondFirePoints));
            }
            else
            {
                shootSound.Play();
                for (int i = 0; i < secondFirePoints.Count; i++)
                {
                    if (switchingStates)
                    {
                        break;
                    }
                    Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);
                    GameObject shot = Instantiate(projectile, secondFirePoints[i].position, secondFirePoints[i].rotation);
                }
            }
        }
    }

    /// <summary>
    /// Fires numberOfRounds rounds from every point in the list, spaced 1 / burstRate apart. For
    /// example, 3 rounds at rate 6 come about 0.17 s apart. A state switch ends the burst.
    /// </summary>
    IEnumerator FireBurst(List<Transform> firePoints) 
    {
        for (int i = 0; i < numberOfRounds; i++)
        {
            shootSound.Play();
            for (int j = 0; j < firePoints.Count; j++)
            {
                if (switchingStates)
                {
                    break;
                }
                Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);
                GameObject shot = Instantiate(projectile, firePoints[j].position, firePoints[j].rotation);
            }
            // The inner break only leaves the fire-point loop, so this check also stops the
            // remaining rounds.
            if (switchingStates)
            {
                break;
            }

            yield return new WaitForSeconds(1 / burstRate);
        }
    }

    /// <summary>
    /// Holds the gate closed for 1 / fireRate seconds. For example, fireRate 2 gives one volley
    /// every 0.5 s.
    /// </summary>
    IEnumerator Reload() 
    {
        reloading = true;
        yield return new WaitForSeconds(1 / fireRate);
        reloading = false;
    }

    /// <summary>
    /// Casts unlimited rays left and right and picks the side with more room. Afterwards it locks
    /// that choice for 4 s through CheckIfDirWorks.
    /// </summary>
    void ChoseDir() 
    {
        if (!dirChosen) 
        {
            RaycastHit2D hitRight, hitLeft;

            hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = hitRight ? hitRight.distance : Mathf.Infinity;
            float left = hitLeft ? hitLeft.distance : Mathf.Infinity;
            // When both distances are equal, including both rays missing, avoidDir keeps its
            // previous value.
            if (right > left) 
            {
                avoidDir = 0;
            }

            if (left > right) 
            {
                avoidDir = 1;
            }

            if (!dirChosen) 
            {
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }

    /// <summary>
    /// Sets the lock at once and releases it after 4 s, so ChoseDir re-picks at most every 4 s even
    /// though CastRays calls it every 0.05 s.
    /// </summary>
    IEnumerator CheckIfDirWorks() 
    {
        dirChosen = true;
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }
}
