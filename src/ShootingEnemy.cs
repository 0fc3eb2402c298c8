/*
 * Moves a 2D enemy by impulses toward the player, or toward a roaming point rerolled every 1 to 3
 * s on the main menu. It retreats slowly once inside patrolDistance with a clear line and shoots
 * within fireDistance. Obstacle and sight rays are cast every 0.05 s and cached for FixedUpdate.
 * reloading, stunSet and dirChosen are the state that the physics step, the timers and the
 * coroutines share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShootingEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;

    private float targetUpdateRate;
    
    [Header("Type & Type Settings")]
    public bool burstFire;
    /// <summary>
    /// Rounds per burst, each fired from every fire point.
    /// </summary>
    public int numberOfRounds = 3;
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

    RaycastHit2D playerCheck;
    /// <summary>
    /// Written only by CastRays or CheckLineOfSight; it gates both firing and the back-off.
    /// </summary>
    bool lineOfSight;



    /// <summary>
    /// Stays null for main-menu enemies, which then aim at targetPos.
    /// </summary>
    GameObject player;

    int avoidDir;
    bool dirChosen;

    int layerMask;
    int playerCheckLayerMask;

    Vector3 playerPos;

    RaycastHit2D rayHit;
    Vector3 targetPos;
    /// <summary>
    /// Starts true, so the first shot waits for enemyControl.timeBeforeAttacking.
    /// </summary>
    bool reloading = true;
    /// <summary>
    /// True while the trails are switched off for a stun.
    /// </summary>
    bool stunSet;
    

    void Start()
    {
        // The bitwise inversion turns the set bits into layers the forward ray ignores.
        layerMask = 27344896;
        layerMask = ~layerMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;


        if(mainMenuEnemy == true)
        {
            targetUpdateRate = Random.Range(1f,3f);
            // Each call schedules the next after its own new random interval.
            Invoke("RandomizeTarget", 0f);
        }
        else
        {
            player = GameObject.Find("Player");
        }
        
        // Both timers start on the first frame. Shooting stays locked until WaitToAttack ends.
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
        // The roaming box spans x from -22 to 22 and y from -4.5 to 4.5, with z 0.
        float randomX = Random.Range(-22f, 22f);
        float randomY = Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(randomX, randomY, 0);
        targetUpdateRate = Random.Range(1f,3f);
        Invoke("RandomizeTarget", targetUpdateRate);
    }
    

    void CastRays()
    {
        // Short probe of 1.25 units along local up, which faces the target.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player there is nothing to hide behind, so sight counts as clear.
            lineOfSight = true;
        }
            ChoseDir();
    }

    void CheckLineOfSight()
    {
        // Uses its own inverted mask, so it can pass through layers the obstacle ray stops at.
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
            playerPos = player.transform.position;
            pos = playerPos - transform.position;
        }
        else
        {
            if(mainMenuEnemy == true)
            {
                pos = targetPos - transform.position;
            }
            if(mainMenuEnemy == false)
            {
                pos = playerPos - transform.position;
            }
        }

        // The minus 90 aligns local up with the direction to the target; a target straight above
        // gives angle 90 and rotation 0.
        float angle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.Euler(0, 0, angle - 90f);

        // Time.deltaTime here is the fixed step, so each step turns lookSpeed times that fraction
        // of the remaining angle: 8 × 0.02 is 16%.
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);
        /* ANIMATIONS*/

        if (enemyControl.stunned)
        {
            if(stunSet == false) { stunSet = true; for (int i = 0; i < trails.Length; i++) { trails[i].emitting = false; } }
        }
        else
        { 
            if(stunSet == true) { stunSet = false; for (int i = 0; i < trails.Length; i++) { trails[i].emitting = true; } }
        }


        if (!enemyControl.stunned)
        {
            if (pos.magnitude <= fireDistance && !reloading && lineOfSight)
            { ShootPlayer(); }

            
            
            // Half-range with sight backs the enemy off at a third of moveForce; without sight it
            // advances even when close.
            if (pos.magnitude <= patrolDistance && lineOfSight)
            {
                rb.AddRelativeForce((Vector2.up * -moveForce)/3, ForceMode2D.Impulse);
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

                    // Local x pushes to the chosen side, and -moveForce on y pushes back from the
                    // obstacle. A hit tagged Player causes no sidestep.
                    if(avoidDir == 0) 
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

        // A stun clamps every step to half of maxVelocity; otherwise only speeds above maxVelocity
        // are cut.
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
        // Reload is started first, so reloading is already true at the next physics step.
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
        for(int i = 0; i < numberOfRounds; i++)
        {
            // A stun that begins partway through a burst drops the rest of its rounds.
            if (enemyControl.stunned) { break; }

            shootSound.Play();
            for (int j = 0; j < firePoints.Length; j++)
            {
                Instantiate(shootEffect, firePoints[j].position + new Vector3(0, 0f, 0.1f), Quaternion.identity);
                GameObject curBullet = Instantiate(projectile, firePoints[j].position, firePoints[j].rotation);
                curBullet.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
            }

            yield return new WaitForSeconds(1f / burstRate);
        }
    }

    IEnumerator Reload()
    {
        reloading = true;
        // fireRate is a float, so this divides as a float: 1 waits 1 s and 2 waits 0.5 s.
        yield return new WaitForSeconds(1/fireRate);
        reloading = false;
    }

    void ChoseDir()
    {
        // CastRays calls this every 0.05 s, but the 4 s latch lets it sample only once per
        // interval.
        if (!dirChosen)
        {
            RaycastHit2D rightHit = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D leftHit = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightHit ? rightHit.distance : Mathf.Infinity;
            float left = leftHit ? leftHit.distance : Mathf.Infinity;
            // The farther side wins, and a tie keeps the earlier avoidDir. Right at 2 and left at
            // 5 gives 1, so the enemy sidesteps left.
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
