/*
 * Steers a 2D enemy toward the player, or toward random points when there is no player, and fires
 * projectiles from two sets of fire points. Start schedules the timed work. FixRotation keeps the
 * graphics child upright. CastRays refreshes the cached forward obstacle hit, line of sight and
 * dodge side every 0.05 seconds. A two-second delay gates firing. FixedUpdate reads those cached
 * results each physics step to turn, push, dodge, start volleys and cap speed. EnemyControl's
 * stunned flag pauses movement and shooting. The reloading flag is raised as each volley starts,
 * so only one volley begins per reload period.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurstEnemy : MonoBehaviour
{
    //Main menu stuff
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;
    private float targetUpdateRate;

    [Header("Special Settings")]
    public bool burstFire;
    public int numberOfRounds = 3;
    public float burstRate = 6;
    public GameObject projectile;
    public Transform[] firstFirePoints;
    public Transform[] secondFirePoints;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;

    public Transform rayPos;
    public Transform graphics;

    private GameObject player;
    public GameObject burstEffect;  

    public TrailRenderer[] trails;

    //All private stuff
    private bool reloading;
    private bool startFiring;

    private int avoidDir;
    private bool dirChosen;

    private int layerMask;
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
    public float patrolDistance = 4f;
    public float fireRate = 1f;
    public float lookSpeed = 8f;

    private void Start()
    {
        // Both masks are bitwise complements, so each ray hits every layer except the bits set in
        // its constant. The forward and line-of-sight rays exclude different layer sets.
        layerMask = ~27344896;
        playerCheckLayerMask = ~32890368;

        if (mainMenuEnemy)
        {
            targetUpdateRate = UnityEngine.Random.Range(1f, 3f);
            // Each call schedules the next after its own new random interval.
            Invoke("RandomizeTarget", 0f);
        }
        else
        {
            // If no object has this name, player stays null and FixedUpdate aims at the last
            // cached playerPos, which is zero if it was never set.
            player = GameObject.Find("Player");
        }

        // Resets the graphics child to no rotation about 120 times a second, so the sprite stays
        // upright while the body turns toward its target.
        InvokeRepeating("FixRotation", 0, 0.008333f);
        InvokeRepeating("CastRays", 0, 0.05f);
        StartCoroutine(WaitToFire());
    }

    void RandomizeTarget()
    {
        // The random target falls within x from -22 to 22 and y from -4.5 to 4.5 on the z = 0
        // plane.
        float xPos = UnityEngine.Random.Range(-22f, 22f);
        float yPos = UnityEngine.Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(xPos, yPos, 0);

        targetUpdateRate = UnityEngine.Random.Range(1f, 3f);
        Invoke("RandomizeTarget", targetUpdateRate);
    }

    private void CastRays()
    {
        // Short forward probe of 1.25 units along rayPos.up. The cached hit decides in FixedUpdate
        // whether to sidestep.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player, line of sight counts as clear, so the close-range back-off also
            // applies around the random menu target.
            lineOfSight = true;
        }

        // Runs every cast, but ChoseDir only recomputes the dodge side while no choice is locked.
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

    IEnumerator WaitToFire()
    {
        yield return new WaitForSeconds(2f);
        startFiring = true;
    }

    void FixRotation()
    {
        graphics.transform.rotation = Quaternion.identity;
    }

    void FixedUpdate()
    {
        // Starts as zero. Only the menu-target branch and the player branches overwrite it.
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

        // Atan2 measures from the +x axis, and 90 degrees are subtracted because the enemy's
        // forward is its local up. For a target straight above, difference (0, 5) gives 90, and 90
        // − 90 = 0, so no rotation is needed.
        float rotZ = Mathf.Atan2(difference.y, difference.x) * 180 / Mathf.PI;
        Quaternion rot = Quaternion.Euler(0, 0, rotZ - 90);

        // Eases a fraction of the remaining angle each step rather than snapping. With lookSpeed 8
        // and a 0.02 s step, t = 0.16, so 16% of the gap closes per step.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        // stunSet remembers the last applied trail state, so trails toggle only when the stun
        // starts or ends, not every step.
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

        if (!enemyControl.stunned)
        {
            // ShootPlayer starts Reload before its first yield, so reloading is already true when
            // the next physics step checks it.
            if (!reloading && startFiring)
            {
                StartCoroutine(ShootPlayer());
            }

            // Inside patrolDistance with a clear view, the enemy pushes backward with a third of
            // the force, holding distance. Otherwise it pushes forward at full force. With
            // moveForce 1, that is −0.33 against +1.
            if (difference.magnitude <= patrolDistance && lineOfSight)
            {
                rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
            }

            // When the forward probe hits anything but the player, the enemy adds a backward push
            // plus a sideways one. The side is local +x when avoidDir is 0 and local −x when it is
            // 1.
            if (rayHit)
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

        // Stunned enemies are clamped to half the cap even when below full speed. With maxVelocity
        // 5, stunned speed is held to 2.5.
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

    IEnumerator ShootPlayer()
    {
        StartCoroutine(Reload());

        // Burst mode hands the fire points to a separate coroutine that checks the stun before
        // each round. The single-shot branch checks the stun once for the whole set.
        if (burstFire)
        {
            StartCoroutine(FireBurst(firstFirePoints));
        }
        else if (!enemyControl.stunned)
        {
            shootSound.Play();

            for (int i = 0; i < firstFirePoints.Length; i++)
            {
                // One effect spawns per fire point, always at the enemy's own position, nudged 0.1
                // along z.
                Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);

                GameObject bullet = Instantiate(projectile, firstFirePoints[i].position, firstFirePoints[i].rotation);
            }
        }

        // The second set fires after half the reload interval. With fireRate 1, it fires at 0.5 s
        // and the next volley can start at 1 s.
        yield return new WaitForSeconds(1 / (fireRate * 2));

        // With an empty second array, only the first set ever fires.
        if (secondFirePoints.Length > 0)
        {
            if (burstFire)
            {
                StartCoroutine(FireBurst(secondFirePoints));
            }
            else if (!enemyControl.stunned)
            {
                shootSound.Play();

                for (int i = 0; i < secondFirePoints.Length; i++)
                {
                    Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);

                    GameObject bullet = Instantiate(projectile, secondFirePoints[i].position, secondFirePoints[i].rotation);
                }
            }
        }
    }

    IEnumerator FireBurst(Transform[] firePoints)
    {
        // Rounds are spaced 1/burstRate apart. With 3 rounds at burstRate 6, shots go out at 0,
        // 0.167 and 0.333 s. A stun stops the remaining rounds.
        for (int i = 0; i < numberOfRounds; i++)
        {
            if (enemyControl.stunned)
            {
                break;
            }

            shootSound.Play();

            for (int j = 0; j < firePoints.Length; j++)
            {
                Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);

                GameObject bullet = Instantiate(projectile, firePoints[j].position, firePoints[j].rotation);
            }

            yield return new WaitForSeconds(1 / burstRate);
        }
    }

    IEnumerator Reload()
    {
        reloading = true;

        // The reload time counts from the start of the volley, not its end, so a long burst can
        // still be running when the next volley begins.
        yield return new WaitForSeconds(1 / fireRate);

        reloading = false;
    }

    private void ChoseDir()
    {
        // While dirChosen is set, the previous side is kept. CheckIfDirWorks holds each choice for
        // 8 seconds before a new one can be made.
        if (!dirChosen)
        {
            RaycastHit2D rightCheck = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D leftCheck = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightCheck ? rightCheck.distance : Mathf.Infinity;
            float left = leftCheck ? leftCheck.distance : Mathf.Infinity;
            // The enemy dodges toward the side with more room. For example, right 6 and left 2
            // gives avoidDir 0, a push to local +x. Equal distances leave the previous value,
            // which starts at 0.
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
        // Set before the first yield, so the lock takes effect during the same ChoseDir call.
        dirChosen = true;

        yield return new WaitForSeconds(8);

        dirChosen = false;
    }
}
