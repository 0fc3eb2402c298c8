/*
 * Drives a 2D enemy that turns toward the player, or toward a random roaming point on the main
 * menu. It thrusts forward until it is close and can see its target, then backs off, and fires
 * single volleys or bursts from all fire points. Raycasts run on a 0.05 s timer and cache rayHit,
 * lineOfSight and avoidDir, which FixedUpdate reads. Flags held by coroutines pace firing and the
 * choice of side. A stun from enemyControl suspends movement and firing, stops the trails and
 * halves the speed cap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SeekshotEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;

    private float targetUpdateRate;

    [Header("Type & Type Settings")]
    public bool burstFire;
    public int numberOfRounds = 3;
    /// <summary>
    /// Burst shots per second; the gap between rounds is 1 / burstRate, so 6 gives about 0.167 s.
    /// </summary>
    public float burstRate = 6;

    public GameObject projectile;
    public Transform[] firePoints;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public GameObject shootEffect;
    public TrailRenderer[] trails;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    public float fireRate = 1f;
    public float lookSpeed = 8f;





    /// <summary>
    /// Looked up by name only for enemies not on the main menu. While it is null, CastRays counts
    /// sight as clear.
    /// </summary>
    GameObject player;

    int avoidDir;
    /// <summary>
    /// Latch held true for 4 s by CheckIfDirWorks, so ChoseDir samples the sides at most once per
    /// interval.
    /// </summary>
    bool dirChosen;

    int layerMask;
    int playerCheckLayerMask;

    Vector3 playerPos;

    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;

    bool lineOfSight;
    Vector3 targetPos;
    /// <summary>
    /// Starts true so nothing fires until WaitToAttack clears it.
    /// </summary>
    bool reloading = true;
    /// <summary>
    /// Remembers that the trails are already switched off for a stun, so they are toggled only when
    /// the stun state changes.
    /// </summary>
    bool stunSet;


    void Start()
    {
        // Inverting the constant makes the obstacle ray hit every layer except those whose bits
        // are set in it.
        layerMask = 27344896;
        layerMask = ~layerMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        if (mainMenuEnemy == true)
        {
            targetUpdateRate = Random.Range(1f, 3f);
            // Each call schedules the next after its own new random interval.
            Invoke("RandomizeTarget", 0f);
        }
        else
        {
            player = GameObject.Find("Player");
        }

        // Rays are cast 20 times a second rather than every physics step; FixedUpdate works from
        // the cached hits.
        InvokeRepeating("CastRays", 0f, 0.05f);
        StartCoroutine(WaitToAttack());
    }

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    void RandomizeTarget()
    {
        float randomX = Random.Range(-22f, 22f);
        float randomY = Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(randomX, randomY, 0);
        targetUpdateRate = Random.Range(1f, 3f);
        Invoke("RandomizeTarget", targetUpdateRate);
    }


    void CastRays()
    {
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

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

    void CheckLineOfSight()
    {
        // Ray of unlimited length toward the player. Sight holds only when the first collider hit
        // is tagged Player, so anything in between blocks it.
        playerCheck = Physics2D.Raycast(rayPos.position, (player.transform.position - rayPos.position), Mathf.Infinity, playerCheckLayerMask);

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
        Vector3 pos = new Vector3();
        if (player != null)
        {
            // Unity's null check also fails for a destroyed player. The else branch then heads for
            // the last stored playerPos, which is the origin if the player was never found.
            playerPos = player.transform.position;
            pos = playerPos - transform.position;
        }
        else
        {
            if (mainMenuEnemy == true)
            {
                pos = targetPos - transform.position;
            }
            if (mainMenuEnemy == false)
            {
                pos = playerPos - transform.position;
            }
        }

        // Atan2 gives the angle from +x, and subtracting 90 turns local up toward the target. For
        // a target straight to the right, the angle is 0 and the rotation is -90, so up faces
        // right.
        float angle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.Euler(0, 0, angle - 90f);

        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);
        /* ANIMATIONS*/

        if (enemyControl.stunned)
        {
            if (stunSet == false) { stunSet = true; for (int i = 0; i < trails.Length; i++) { trails[i].emitting = false; } }
        }
        else
        {
            if (stunSet == true) { stunSet = false; for (int i = 0; i < trails.Length; i++) { trails[i].emitting = true; } }
        }


        if (!enemyControl.stunned)
        {
            // Range, a ready weapon and sight must all hold. ShootPlayer sets reloading at once,
            // so the next step cannot fire again.
            if (pos.magnitude <= fireDistance && !reloading && lineOfSight)
            { ShootPlayer(); }



            // Inside patrolDistance with sight, the enemy drifts back at a third of moveForce;
            // otherwise it pushes forward at full force.
            if (pos.magnitude <= patrolDistance && lineOfSight)
            {
                rb.AddRelativeForce((Vector2.up * -moveForce) / 3, ForceMode2D.Impulse);
            }
            else
            {
                rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Impulse);
            }

            if (rayHit)
            {
                if (rayHit.collider.CompareTag("Player")) { }
                else
                {

                    if (avoidDir == 0)
                    {
                        rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Impulse);
                    }
                    else
                    {
                        rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Impulse);
                    }
                }
            }

        }

        // ClampMagnitude only shortens the vector, so the cap applies only to faster motion. With
        // maxVelocity 5 the cap is 2.5 while stunned and 5 otherwise.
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
    ///////////////////////////////////////////////////FUNCTIONS

    void ShootPlayer()
    {
        StartCoroutine(Reload());
        if (burstFire)
        {
            StartCoroutine(FireBurst());
        }
        else
        {
            shootSound.Play();
            for (int i = 0; i < firePoints.Length; i++)
            {
                Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0f, 0.1f), Quaternion.identity);
                GameObject curBullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
                curBullet.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
            }
        }

    }

    IEnumerator FireBurst()
    {
        for (int i = 0; i < numberOfRounds; i++)
        {
            // Stun is checked before each round and cancels the rounds still to come.
            if (enemyControl.stunned) { break; }

            shootSound.Play();
            for (int j = 0; j < firePoints.Length; j++)
            {
                Instantiate(shootEffect, firePoints[j].position + new Vector3(0, 0f, 0.1f), Quaternion.identity);
                GameObject curBullet = Instantiate(projectile, firePoints[j].position, firePoints[j].rotation);
                curBullet.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
            }

            // With 3 rounds at burstRate 6, shots leave at about 0, 0.167 and 0.333 s.
            yield return new WaitForSeconds(1f / burstRate);
        }
    }

    IEnumerator Reload()
    {
        reloading = true;
        yield return new WaitForSeconds(1 / fireRate);
        reloading = false;
    }

    void ChoseDir()
    {
        if (!dirChosen)
        {
            RaycastHit2D rightHit = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D leftHit = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightHit ? rightHit.distance : Mathf.Infinity;
            float left = leftHit ? leftHit.distance : Mathf.Infinity;
            // The side whose first hit is farther wins, and equal distances keep the previous
            // value, which starts at 0. Right at 3 and left at 7 gives 1.
            if (right > left) { avoidDir = 0; } //right
            if (left > right) { avoidDir = 1; } //left

            if (!dirChosen) { StartCoroutine(CheckIfDirWorks()); }
        }
    }
    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }

}
