/*
 * Runs a 2D enemy that aims and thrusts like the shooting enemies but also jumps to random free
 * spots near the player, and can fire a teleport projectile as it leaves. FixedUpdate decides
 * whether a jump is due and sets readyToTp. HandleTp, polled every 0.05 s, acts on that flag by
 * calling Teleport, which rolls a destination, checks that it is clear and moves the body.
 * Coroutines then hold refreshing and teleporting for 1 / teleportRate seconds and restore the
 * trail length after 0.1 s. A chase variant skips smooth turning and normal shots, jumps whenever
 * its cooldown is over and snaps to face the player after each jump.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TeleportEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;

    private float targetUpdateRate;

    [Header("Special Settings")]
    public bool chaseEnemy;
    public bool shootNormally;
    /// <summary>
    /// Jump radius for the chase variant; the others use patrolDistance.
    /// </summary>
    public float chargeDistance = 5f;
    public bool shootOnTeleport = true;
    
    public GameObject regularProjectile;
    public GameObject teleportProjectile;
    public Transform[] firePoints;
    /// <summary>
    /// Normal shots per second, used only by non-chase enemies with shootNormally set; 0.5 waits 2
    /// s between shots.
    /// </summary>
    public float fireRate = .5f;

    [Header("Sound Setup")]
    public AudioSource shootSound;
    public AudioSource teleportSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public GameObject shootEffect;
    /// <summary>
    /// Shortened to zero for each jump and restored to ogTrailTime. This array is separate from
    /// trails, which a stun switches off.
    /// </summary>
    public TrailRenderer[] trailRenderers;
    public TrailRenderer[] trails;
    public ParticleSystem teleportIn;
    public ParticleSystem teleportOut;

    /// <summary>
    /// When assigned, the object's world rotation is reset to identity about 120 times a second, so
    /// it stays upright while the body turns.
    /// </summary>
    [Header("Fix a graphic?")]
    public GameObject graphics;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    public float teleportRate = 1f;
    public float lookSpeed = 8f;
    /// <summary>
    /// Trail time written back after every jump, replacing whatever the renderers had before.
    /// </summary>
    public float ogTrailTime = 0.4f;



    GameObject player;

    /// <summary>
    /// True from a jump until RefreshTeleport ends, so Teleport does nothing in between.
    /// </summary>
    bool teleporting;
    /// <summary>
    /// Set by FixedUpdate, or at the end of RefreshTeleport for the chase variant, and consumed by
    /// HandleTp. It stays true after a rejected spot, so the next poll tries again.
    /// </summary>
    bool readyToTp;
    int xSign;
    int ySign;
    /// <summary>
    /// Player position sampled at the jump; if the player is gone, the previous sample is reused.
    /// </summary>
    Vector3 lastPlayerPos;

    int avoidDir;
    bool dirChosen;

    int layerMask;
    int playerCheckLayerMask;

    Vector3 playerPos;

    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;

    bool lineOfSight;
    Vector3 targetPos;
    /// <summary>
    /// Jump cooldown flag. It starts true, so no jump happens before WaitToAttack.
    /// </summary>
    bool refreshing = true;
    bool reloading = true;
    bool stunSet;


    void Start()
    {
        layerMask = 27344896;
        layerMask = ~layerMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        if(mainMenuEnemy == true)
        {
            targetUpdateRate = Random.Range(1f, 3f);
            // Each call schedules the next after its own new random interval.
            Invoke("RandomizeTarget", 0f);
        }
        else
        {
            player = GameObject.Find("Player");
        }

        if(graphics != null)
        {
            InvokeRepeating("FixRotation", 0f, 0.008333f);
        }
        

        InvokeRepeating("CastRays", 0f, 0.05f);
        // Polled on the same 0.05 s period as the rays, but on its own timer.
        InvokeRepeating("HandleTp", 0f, 0.05f);
        StartCoroutine(WaitToAttack());

        // Snaps toward the player once at spawn. Main-menu enemies face the world origin, since
        // playerPos is still zero.
        FacePlayer();
        
    }

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        // Releases both the shot cooldown and the jump cooldown together.
        reloading = false;
        refreshing = false;
    }

    void RandomizeTarget()
    {
        float randomX = Random.Range(-22f, 22f);
        float randomY = Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(randomX, randomY, 0);
        targetUpdateRate = Random.Range(1f,3f);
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

    void FixRotation()
    {
        graphics.transform.rotation = Quaternion.identity;
    }

    void CheckLineOfSight()
    {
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

    void HandleTp()
    {
        // A stun blocks the jump even when readyToTp is already set.
        if(readyToTp == true && enemyControl.stunned == false)
        {
            Teleport();
        }
    }

    void FacePlayer()
    {
        if (player != null)
        {
            playerPos = player.transform.position;
            
        }

        Vector3 dir = playerPos - transform.position;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.Euler(0, 0, angle - 90f);

        transform.rotation = rotation;
    }

    void FixedUpdate()
    {
        Vector3 dir = new Vector3();
        if (player != null)
        {
            playerPos = player.transform.position;
            dir = playerPos - transform.position;
        }
        else
        {
            if(mainMenuEnemy == true)
            {
                dir = targetPos - transform.position;
            }
            if(mainMenuEnemy == false)
            {
                dir = playerPos - transform.position;
            }
        }

        /* ANIMATIONS*/
        if(chaseEnemy == false)
        {
            // Only non-chase enemies turn smoothly. The chase variant keeps the heading FacePlayer
            // gave it at spawn and after each jump.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            Quaternion rotation = Quaternion.Euler(0, 0, angle - 90f);

            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);
        }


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
            // Non-chase enemies consider jumping only inside fireDistance, and also need the
            // cooldown over and the player in sight.
            if (dir.magnitude <= fireDistance && chaseEnemy == false)
            {
                if (refreshing == false && lineOfSight == true)
                {
                    readyToTp = true; 
                }
                else
                {
                    readyToTp = false;
                }
                if (shootNormally == true && reloading == false && lineOfSight == true)
                { 
                    // Reload is started here, because this ShootPlayer sets no cooldown of its
                    // own.
                    StartCoroutine(Reload());
                    ShootPlayer(regularProjectile);
                }
                
            }
            else if(chaseEnemy == true && refreshing == false)
            {
                // The chase variant needs only the cooldown to be over; range and sight are
                // ignored.
                readyToTp = true;
            }


            if (dir.magnitude <= patrolDistance && lineOfSight)
            {
                // Close with sight, the enemy backs off at a third of moveForce; otherwise it
                // drives forward.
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

        // When stunned the speed cap is halved: with maxVelocity 5, it is 2.5.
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
    
    void Teleport()
    {
        if(teleporting == false)
        {
            //find tp position
            int xRoll = Random.Range(0,2);
            int yRoll = Random.Range(0,2);

            // Integer Random.Range excludes the upper bound, so each roll is 0 or 1, giving each
            // sign even odds.
            switch(xRoll)
            {
                case 0:
                    xSign = 1;
                    break;
                case 1:
                    xSign = -1;
                    break;
            }
            switch(yRoll)
            {
                case 0:
                    ySign = 1;
                    break;
                case 1:
                    ySign = -1;
                    break;
            }
            if (player != null)
            {
                lastPlayerPos = player.transform.position;
            }


            Vector3 newPosition;
            if(chaseEnemy == false)
            {
                // x lands 0.5..1 × patrolDistance toward the chosen side; y uses -0.5..1 and can
                // cross to the other side. With patrolDistance 4 and xSign 1, x is 2..4 right of the
                // player.
                newPosition = new Vector3(lastPlayerPos.x + Random.Range(0.5f,1f)*patrolDistance*xSign, lastPlayerPos.y + Random.Range(-0.5f,1f)*patrolDistance*ySign, 0);
            }
            else 
            {
                // Same offsets, scaled by chargeDistance: with 5 and xSign -1, x lands 2.5 to 5
                // left of the player.
                newPosition = new Vector3(lastPlayerPos.x + Random.Range(0.5f,1f)*chargeDistance*xSign, lastPlayerPos.y + Random.Range(-0.5f,1f)*chargeDistance*ySign, 0);
            }
            // A blocked spot changes nothing, and HandleTp tries a fresh roll 0.05 s later.
            if(CheckIfCanTeleport(newPosition))
            {
                readyToTp = false;
                teleporting = true;
                if(shootOnTeleport == true)
                {
                    // Fired before the move, so projectiles leave from where the fire points are
                    // at the departure point.
                    ShootPlayer(teleportProjectile);
                }
                
                // Zero trail time clears the trails, so no streak is drawn across the jump;
                // ResetTrail puts the length back.
                for(int i = 0; i < trailRenderers.Length; i++)
                {
                    trailRenderers[i].time = 0f;
                }
                
                teleportSound.Play();
                // One effect is spawned where the body leaves and one where it arrives.
                Instantiate(teleportIn, transform.position, Quaternion.identity);
                transform.position = newPosition;
                Instantiate(teleportOut, transform.position, Quaternion.identity);
                StartCoroutine(ResetTrail());
                StartCoroutine(RefreshTeleport());

                if (chaseEnemy == true)
                {
                    // Stopping the body and snapping it toward the player makes the next forward
                    // impulse head straight at them.
                    rb.velocity = Vector3.zero;
                    FacePlayer();
                }
            }


        }
    }

    IEnumerator ResetTrail()
    {
        yield return new WaitForSeconds(0.1f);
        for(int i = 0; i < trailRenderers.Length; i++)
        {
            trailRenderers[i].time = ogTrailTime;
        }
    }

    bool CheckIfCanTeleport(Vector3 location)
    {
        // Any collider of any layer within 0.5 units rejects the spot; an empty result accepts it.
        Collider2D[] collisions = Physics2D.OverlapCircleAll(location,0.5f);

             if(collisions.Length >= 1)
             {
                 return false;
             }
             else
             {
                 return true;
             }
    }
    void ShootPlayer(GameObject projectile)
    {
        shootSound.Play();
        for (int i = 0; i < firePoints.Length; i++)
        {
            // The effect is placed 0.1 further along z than the fire point, with no rotation.
            Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0f, 0.1f), Quaternion.identity);
            GameObject curBullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            curBullet.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
        }
    }

    /// <summary>
    /// teleportRate is jumps per second: 1 allows one per second. A chase enemy is ready again at
    /// the end, so it jumps on the next poll; others wait for FixedUpdate's range and sight check.
    /// </summary>
    IEnumerator RefreshTeleport()
    {
        refreshing = true;
        yield return new WaitForSeconds(1 / teleportRate);
        refreshing = false;
        teleporting = false;
        readyToTp = chaseEnemy;
    }

    IEnumerator Reload()
    {
        reloading = true;
        // With fireRate 0.5 this waits 2 s before normal shots resume.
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
            // The farther first hit picks the side, and a ray that hits nothing counts as
            // infinitely far. A tie leaves avoidDir unchanged from its start value of 0.
            if (right > left) { avoidDir = 0; } //right
            if (left > right) { avoidDir = 1; } //left

            if (!dirChosen) { StartCoroutine(CheckIfDirWorks()); }
        }
    }
    IEnumerator CheckIfDirWorks()
    {
        // Holds ChoseDir off for 4 s, then lets it sample the sides again.
        dirChosen = true;
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }

}
