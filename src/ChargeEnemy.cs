/*
 * Steers a 2D enemy toward the player or toward random menu targets, and periodically lunges
 * forward with an impulse, optionally firing at the same moment. Start caches the base speed cap.
 * It then either schedules random targets or finds the player. It also either runs the periodic
 * raycasts or, for ghost enemies, marks line of sight clear for good and skips them. FixedUpdate
 * uses the cached ray results to turn, charge, push, dodge and cap speed. Each charge raises the
 * speed cap for chargeDuration and blocks the next charge for 1/chargeRate seconds. Charges stay
 * blocked until enemyControl.timeBeforeAttacking has passed. EnemyControl's stunned flag pauses
 * everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChargeEnemy : MonoBehaviour
{
    //Main menu stuff
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;
    private float targetUpdateRate;

    [Header("Special Properties")]
    public bool ghostEnemy;
    public bool shooting;
    
    [Header("Shooting Settings (If shooting is true)")]
    public Transform[] firePoints;
    public GameObject projectile;

    public AudioSource shootSound;

    public GameObject shootEffect;

    public ParticleSystem[] boosters;

    [Header("Sound Setup")]
    public AudioSource chargeSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;

    public Transform rayPos;

    private GameObject player;

    public TrailRenderer[] trails;

    //All private stuff

    private float ogMaxVelocity;

    private int avoidDir;
    private bool dirChosen;

    private int rayHitLayerMask;
    private int playerCheckLayerMask;

    private Vector3 playerPos;

    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;

    private bool lineOfSight;

    private Vector3 targetPos;

    private bool stunSet;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float maxVelocityWhileCharge = 7f;
    public float chargeRate = 1f;
    public float chargeDistance = 4f;
    public float chargeDuration = 0.5f;
    public float patrolDistance = 4f;
    public float chargeForce = 50f;
    public float lookSpeed = 8f;

    /// <summary>
    /// Starts true, so no charge can happen until WaitToAttack clears it after the passive time.
    /// </summary>
    private bool recharging = true;

    private void Start()
    {
        rayHitLayerMask = ~27344896;
        // Complement mask like the forward ray's, but this line-of-sight mask excludes a different
        // set of layers.
        playerCheckLayerMask = ~33414656;

        ogMaxVelocity = maxVelocity;

        if (mainMenuEnemy)
        {
            targetUpdateRate = UnityEngine.Random.Range(1f, 3f);
            // Each call schedules the next after its own new random interval.
            Invoke("RandomizeTarget", 0f);
        }
        else
        {
            player = GameObject.Find("Player");
        }

        // Ghost enemies never cast rays. rayHit stays empty and the dodge is skipped, so they
        // ignore obstacles and always count as seeing their target.
        if (ghostEnemy)
        {
            lineOfSight = true;
        }
        else
        {
            InvokeRepeating("CastRays", 0, 0.05f);
        }

        StartCoroutine(WaitToAttack());
    }

    IEnumerator WaitToAttack()
    {
        // The delay comes from EnemyControl, so the passive time is set per prefab there.
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);

        recharging = false;
    }

    void RandomizeTarget()
    {
        float xPos = UnityEngine.Random.Range(-22f, 22f);
        float yPos = UnityEngine.Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(xPos, yPos, 0);

        targetUpdateRate = UnityEngine.Random.Range(1f, 3f);
        Invoke("RandomizeTarget", targetUpdateRate);
    }

    private void CastRays()
    {
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, rayHitLayerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            lineOfSight = true;
        }

        ChoseDir();
    }

    private void CheckLineOfSight()
    {
        // A ray that hits nothing has no collider, and sees no player.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

        if (playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else
        {
            lineOfSight = false;
        }
    }

    void FixedUpdate()
    {
        Vector3 difference = new Vector3();

        if (player != null)
        {
            playerPos = player.transform.position;
            difference = playerPos - transform.position;
        }
        else
        {
            if (mainMenuEnemy)
            {
                difference = targetPos - transform.position;
            }

            if (!mainMenuEnemy)
            {
                difference = playerPos - transform.position;
            }
        }

        // Same facing math as the other movers: angle from +x minus 90 degrees, because local up
        // is forward.
        float rotZ = Mathf.Atan2(difference.y, difference.x) * 180 / Mathf.PI;
        Quaternion rot = Quaternion.Euler(0, 0, rotZ - 90);

        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        if (enemyControl.stunned && !stunSet)
        {
            stunSet = true;

            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = false;
            }
        }
        else if (!enemyControl.stunned && stunSet)
        {
            stunSet = false;

            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = true;
            }
        }

        // Movement and charging only run when not stunned. The speed clamp below runs either way.
        if (!enemyControl.stunned)
        {
            // A charge needs the target within chargeDistance, a clear view and no cooldown. With
            // the defaults, chargeDistance and patrolDistance are both 4, so the lunge fires in
            // the same range where the enemy otherwise backs off.
            if (difference.magnitude <= chargeDistance && !recharging && lineOfSight)
            {
                ChargePlayer();
            }

            if (difference.magnitude <= patrolDistance && lineOfSight)
            {
                rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
            }

            // The ghost check duplicates the protection of the empty rayHit, which a ghost never
            // fills.
            if (rayHit && !ghostEnemy)
            {
                if (!rayHit.collider.CompareTag("Player"))
                {
                    if (avoidDir == 0)
                    {
                        rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
                    }
                    else
                    {
                        rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
                    }
                }
            }
        }

        // During a charge, maxVelocity holds maxVelocityWhileCharge, so this same clamp allows the
        // higher speed. A stun halves whichever cap is current.
        if (rb.velocity.magnitude > maxVelocity || enemyControl.stunned)
        {
            if (enemyControl.stunned)
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity / 2);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
        }
    }

    private void ChargePlayer()
    {
        // The cooldown flag is set before the first yield, so the next physics step cannot start a
        // second charge.
        StartCoroutine(RechargeBoost());

        maxVelocity = maxVelocityWhileCharge;

        StartCoroutine(ChargeDuration());

        // An impulse applies the whole chargeForce at once, scaled by mass, instead of spreading
        // it over time. The raised cap, not the normal one, then limits the lunge.
        rb.AddRelativeForce(Vector2.up * chargeForce, ForceMode2D.Impulse);

        chargeSound.Play();

        if (shooting)
        {
            ShootPlayer();
        }

        // The boost particles play on every charge, whether or not shooting is on.
        for (int i = 0; i < boosters.Length; i++)
        {
            boosters[i].Play();
        }
    }

    void ShootPlayer()
    {
        shootSound.Play();

        for (int i = 0; i < firePoints.Length; i++)
        {
            // Unlike BurstEnemy, each shot effect spawns at its own fire point, nudged 0.1 along
            // z.
            Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

            GameObject bullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);

            // Damage is copied from EnemyControl.bulletDamage, which its Start has already scaled
            // by the difficulty multiplier.
            bullet.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
        }
    }

    IEnumerator RechargeBoost()
    {
        recharging = true;

        // The cooldown is the inverse of chargeRate: 1 gives a charge every 1 s, and 0.5 gives one
        // every 2 s.
        yield return new WaitForSeconds(1 / chargeRate);

        recharging = false;
    }

    IEnumerator ChargeDuration()
    {
        yield return new WaitForSeconds(chargeDuration);

        // Restores the cached inspector cap, not a value saved at charge time.
        maxVelocity = ogMaxVelocity;
    }

    private void ChoseDir()
    {
        if (!dirChosen)
        {
            RaycastHit2D rightCheck = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, rayHitLayerMask);
            RaycastHit2D leftCheck = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, rayHitLayerMask);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightCheck ? rightCheck.distance : Mathf.Infinity;
            float left = leftCheck ? leftCheck.distance : Mathf.Infinity;
            // The side with more room wins. For example, right 6 and left 2 gives avoidDir 0, a
            // push to local +x. A tie keeps the previous value.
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

    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;

        // Holds a dodge side for 4 seconds, half the BurstEnemy lock.
        yield return new WaitForSeconds(4);

        dirChosen = false;
    }
}
