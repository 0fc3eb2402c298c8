/*
 * Drives a laser enemy that steers like the floating enemy, backs away when close, and fires a
 * timed beam from one or two fire points. Start builds three raycast masks and holds off attacks
 * for enemyControl.timeBeforeAttacking. CastRays refreshes the obstacle probe, line of sight and
 * dodge side every 0.05 s. FixedUpdate opens a shot when the target is within fireDistance,
 * visible, and neither a reload nor a shot is active. It then traces, draws and applies each beam
 * every step until LaserTime ends it. The flags shooting, reloading and stunSet, together with the
 * effect objects HE, HE2, SE and SE2, tie these steps together, and a stun tears down a running
 * beam.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

public class LaserEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")] public bool mainMenuEnemy;
    private float targetUpdateRate;
    [Header("Enemy Settings")] public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4f;
    public float patrolDistance = 4f;
    public float laserRange = 1f;
    /// <summary>
    /// Starts true so that nothing fires until WaitToAttack clears it.
    /// </summary>
    private bool reloading = true;
    /// <summary>
    /// Also sets how fast the charge glow fills (alpha per second) and the reload length of 1 /
    /// fireRate seconds. The default 0.1 gives a 10 s reload and a glow that fills in 10 s.
    /// </summary>
    public float fireRate = 0.1f;
    public float laserTime = 1f;
    public float lookSpeed = 8f;
    public float laserWidthMultiplier = 1;
    public Transform[] firePoints;
    [Header("Sound Setup")] public AudioSource shootSound;
    public AudioSource laserSound;
    [Header("Unity Setup")] public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    [Header("Fix a graphic?")] public GameObject graphics;
    public GameObject shootEffect;
    public GameObject hitEffect;
    public LineRenderer lineRenderer1;
    public LineRenderer lineRenderer2;
    public SpriteRenderer chargeGlow1;
    public SpriteRenderer chargeGlow2;
    public TrailRenderer[] trails;
    /// <summary>
    /// Live effect instances for the current beam: HE and HE2 sit at the beam ends and SE and SE2
    /// at the fire points. FX.Destroy is called on each when a beam ends or a stun cuts it.
    /// </summary>
    [HideInInspector] public GameObject HE;
    [HideInInspector] public GameObject HE2;
    [HideInInspector] public GameObject SE;
    [HideInInspector] public GameObject SE2;
    private GameObject player;
    private bool shooting;
    private int avoidDir;
    private bool dirChosen;
    private int layerMask;
    private int laserHitMask;
    private int playerCheckLayerMask;
    private Vector3 playerPos;
    private RaycastHit2D rayHit;
    private RaycastHit2D playerCheck;
    private bool lineOfSight;
    private Vector3 targetPos;
    private bool stunSet;
    /// <summary>
    /// The lookSpeed that LaserTime saves, put back when the beam ends or a stun cuts it.
    /// </summary>
    private float ogLookSpeed;
    /// <summary>
    /// Counts stuns that have ended. Reload compares it against its own snapshot to discard reloads
    /// that began before the latest stun ended.
    /// </summary>
    private int stunReloads;

    private void Start()
    {
        layerMask = 1 << 14 | 1 << 16 | 1 << 21 | 1 << 23 | 1 << 24;
        layerMask = ~layerMask;
        // Beam raycasts skip layers 9 to 12, 14, 15, 18 to 21 and 23. The line-of-sight mask below
        // skips those same layers plus 16, 22 and 24.
        laserHitMask = 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 15 | 1 << 18 | 1 << 19 | 1 << 20 |
                       1 << 21 | 1 << 23;
        laserHitMask = ~laserHitMask;
        playerCheckLayerMask = 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 18 |
                               1 << 19 | 1 << 20 |
                               1 << 21 | 1 << 22 | 1 << 23 | 1 << 24;
        playerCheckLayerMask = ~playerCheckLayerMask;

        if(graphics != null)
        {
            // The graphics child is reset to identity rotation about 120 times a second, but only
            // when one is assigned.
            InvokeRepeating(nameof(FixRotation), 0f, 0.008333f);
        }

        if (mainMenuEnemy)
        {
            targetUpdateRate = Random.Range(1.0f, 3.0f);
            // Each call schedules the next after its own new random interval.
            Invoke(nameof(RandomizeTarget), 0f);
        }
        else
        {
            player = GameObject.Find("Player");
        }

        InvokeRepeating(nameof(CastRays), 0f, 0.05f);
        StartCoroutine(WaitToAttack());
    }

    private IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    private void RandomizeTarget()
    {
        var randomX = Random.Range(-22f, 22f);
        var randomY = Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(randomX, randomY, 0f);
        targetUpdateRate = Random.Range(1.0f, 3.0f);
        Invoke(nameof(RandomizeTarget), targetUpdateRate);
    }

    private void CastRays()
    {
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player, as on the main menu, sight is assumed. Firing then depends only on
            // distance to the target and on the reload, shot and stun state.
            lineOfSight = true;
        }

        ChoseDir();
    }

    private void CheckLineOfSight()
    {
        // The direction runs from rayPos to the player and needs no normalizing. The first
        // collider on a non-excluded layer decides visibility, so anything standing between them
        // hides the player.
        playerCheck = Physics2D.Raycast(rayPos.position, (player.transform.position - rayPos.position), Mathf.Infinity,
            playerCheckLayerMask);
        // The ray is cast without a length limit toward the player. If it hits nothing, the
        // collider is null, and the player is not seen.
        if (playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else
        {
            lineOfSight = false;
        }
    }

    private void FixRotation()
    {
        graphics.transform.rotation = Quaternion.identity;
    }
    private void FixedUpdate()
    {
        Vector3 playerDir = new Vector3();
        

        if (player != null)
        {
            playerPos = player.transform.position;
            playerDir = playerPos - transform.position;
        }
        else
        {
            if (mainMenuEnemy == true)
            {
                playerDir = targetPos - transform.position;
            }
            
            if (mainMenuEnemy == false)
            {
                playerDir = playerPos - transform.position;
            }
        }

        // Look at the player
        var angle = Mathf.Atan2(playerDir.y, playerDir.x) * Mathf.Rad2Deg;
        // Subtracting 90 from the Atan2 angle points the local up axis, which thrust uses, at the
        // target. For example, a target straight above gives 90 and therefore a rotation of 0.
        var targetRotation = Quaternion.Euler(0, 0, angle - 90);
        transform.rotation =
            Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);

        if (enemyControl.stunned == true && stunSet == false)
        {
            stunSet = true;
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = false;
            }
            // A running beam ends at once: turn speed is restored, the sound stops and every
            // effect instance is removed. The line renderers then fade out in the block at the end
            // of FixedUpdate.
            if (shooting == true)
            {
                lookSpeed = ogLookSpeed;
                laserSound.Stop();
                SE.GetComponent<FX>().Destroy();
                HE.GetComponent<FX>().Destroy();

                if (HE2 != null)
                {
                    SE2.GetComponent<FX>().Destroy();
                    HE2.GetComponent<FX>().Destroy();
                }
                shooting = false;
            }

            // Empties the charge glows so that they refill from zero after the stun.
            Color glow1Color = chargeGlow1.color;
            glow1Color.a = 0;
            chargeGlow1.color = glow1Color;

            if (chargeGlow2 != null)
            {
                Color glow2Color = chargeGlow2.color;
                glow2Color.a = 0;
                chargeGlow2.color = glow2Color;
            }
        }
        else if (enemyControl.stunned == false && stunSet == true)
        {
            stunSet = false;
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = true;
            }

            // Incrementing stunReloads invalidates every reload still pending, and the new full
            // reload must finish before the next shot.
            stunReloads++;
            StartCoroutine(Reload());
        } 

        if (enemyControl.stunned == false)
        { 
            // LaserTime slows turning and schedules the beam's end, while ShootPlayer spawns the
            // effects and sets shooting, so the beam is traced and applied by the block below in
            // this same step.
            if (playerDir.magnitude <= fireDistance && !reloading && !shooting && lineOfSight == true)
            {
                StartCoroutine(LaserTime());
                ShootPlayer();
            }

            if (shooting == true)
            {
                // While shooting, each step re-traces the beam from the fire point's current
                // position and up axis. A hit counts only within laserRange − 0.218, while a miss
                // draws the beam at the full laserRange.
                SE.transform.position = firePoints[0].position + new Vector3(0, 0, 0.1f);
                var hit = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);
                if (hit)
                {
                    lineRenderer1.SetPosition(0, firePoints[0].position);
                    lineRenderer1.SetPosition(1, hit.point);
                    HE.transform.position = hit.point;

                    // Damage lands on every physics step the beam touches: the player takes the
                    // full bulletDamage, a barrel bulletDamage / 60 and a block twice that. For
                    // example, a bulletDamage of 30 gives 0.5 and 1 per step.
                    if (hit.collider.CompareTag("Player"))
                    {
                        hit.collider.GetComponentInParent<PlayerController>().TakeDamage(enemyControl.bulletDamage);
                    }
                    else if (hit.collider.CompareTag("Explosive Barrel"))
                    {
                        hit.collider.GetComponent<ExplosiveBarrel>().TakeDamage(enemyControl.bulletDamage / 60f);
                    }
                    else if (hit.collider.CompareTag("Destroyable Block"))
                    {
                        hit.collider.GetComponent<DestroyableBlock>().TakeDamage((enemyControl.bulletDamage / 60f) * 2);
                    }
                }
                else
                {
                    lineRenderer1.SetPosition(0, firePoints[0].position);
                    lineRenderer1.SetPosition(1, firePoints[0].position + firePoints[0].up * laserRange);
                    HE.transform.position = firePoints[0].position + firePoints[0].up * laserRange;
                }
                // Width is reset every step because the fade block below may have narrowed the
                // renderer while an earlier beam faded out.
                lineRenderer1.startWidth = 0.2f * laserWidthMultiplier;
                lineRenderer1.endWidth = 0.2f * laserWidthMultiplier;
                lineRenderer1.enabled = true;

                // The second beam exists only with two or more fire points and then relies on
                // lineRenderer2, chargeGlow2, SE2 and HE2 being set.
                if (firePoints.Length > 1)
                {
                    SE2.transform.position = firePoints[1].position + new Vector3(0, 0, 0.1f);
                    var hit2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f,
                        laserHitMask);
                    if (hit2)
                    {
                        lineRenderer2.SetPosition(0, firePoints[1].position);
                        lineRenderer2.SetPosition(1, hit2.point);
                        HE2.transform.position = hit2.point;

                        if (hit2.collider != null)
                        {
                            if (hit2.collider.CompareTag("Player"))
                            {
                                hit2.collider.GetComponentInParent<PlayerController>().TakeDamage(enemyControl.bulletDamage);
                            }
                            else if (hit2.collider.CompareTag("Explosive Barrel"))
                            {
                                hit2.collider.GetComponent<ExplosiveBarrel>().TakeDamage(enemyControl.bulletDamage / 60f);
                            }
                            else if (hit2.collider.CompareTag("Destroyable Block"))
                            {
                                hit2.collider.GetComponent<DestroyableBlock>()
                                    .TakeDamage((enemyControl.bulletDamage / 60f) * 2);
                            }
                        }
                    }
                    else
                    {
                        lineRenderer2.SetPosition(0, firePoints[1].position);
                        lineRenderer2.SetPosition(1, firePoints[1].position + firePoints[1].up * laserRange);
                        HE2.transform.position = firePoints[1].position + firePoints[1].up * laserRange;
                    }

                    lineRenderer2.startWidth = 0.2f * laserWidthMultiplier;
                    lineRenderer2.endWidth = 0.2f * laserWidthMultiplier;
                    lineRenderer2.enabled = true;
                }
            }

            // Glow alpha rises by fireRate per second while unstunned and stops once it reaches 1.
            // For example, 0.1 per second fills it in 10 s, the same as the reload length.
            if (chargeGlow1.color.a < 1)
            {
                chargeGlow1.color += new Color(0, 0, 0, fireRate * Time.deltaTime);
            }

            if (firePoints.Length > 1)
            {
                if (chargeGlow2.color.a < 1)
                {
                    chargeGlow2.color += new Color(0, 0, 0, fireRate * Time.deltaTime);
                }
            }

            // Within patrolDistance and with sight, the enemy pushes backward at a third of
            // moveForce, about 0.33 for a moveForce of 1. Otherwise it thrusts forward.
            if (playerDir.magnitude <= patrolDistance && lineOfSight == true)
            {
                rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
            }

            if (rayHit)
            {
                if (!rayHit.collider.CompareTag("Player"))
                {
                    if (avoidDir == 0)
                        rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
                    else if (avoidDir == 1)
                        rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
                }
            }
        }

        // While stunned, speed is capped at half of maxVelocity on every step, which is 2.5 with
        // the default of 5.
        if (rb.velocity.magnitude > maxVelocity || enemyControl.stunned)
        {
            if(enemyControl.stunned == true)
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity / 2);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
        }


        // After a beam ends, the line narrows by 0.75 units per second and is disabled once the
        // width drops below zero. A 0.2-wide beam takes about 0.27 s to vanish.
        if (lineRenderer1.enabled && shooting == false)
        {
            if (lineRenderer1.startWidth > 0)
            {
                lineRenderer1.startWidth -= 0.75f * Time.deltaTime;
            }

            if (lineRenderer1.endWidth != lineRenderer1.startWidth)
            {
                lineRenderer1.endWidth = lineRenderer1.startWidth;
            }

            if (lineRenderer1.startWidth < 0)
            {
                lineRenderer1.startWidth = 0;
                lineRenderer1.enabled = false;
            }
        }

        if (firePoints.Length > 1)
        {
            if (lineRenderer2.enabled && shooting == false)
            {
                if (lineRenderer2.startWidth > 0)
                {
                    lineRenderer2.startWidth -= 0.75f * Time.deltaTime;
                }

                if (lineRenderer2.endWidth != lineRenderer2.startWidth)
                {
                    lineRenderer2.endWidth = lineRenderer2.startWidth;
                }

                if (lineRenderer2.startWidth < 0)
                {
                    lineRenderer2.startWidth = 0;
                    lineRenderer2.enabled = false;
                }
            }
        }
    }

    private IEnumerator LaserTime()
    {
        // Turning drops to 0.2 for the beam's duration, so the beam follows the target only slowly
        // while it fires.
        ogLookSpeed = lookSpeed;
        lookSpeed = 0.2f;
        yield return new WaitForSeconds(laserTime);
        // When stunned, or after a stun has come and gone, this cleanup is skipped because the
        // stun branch in FixedUpdate already tore the beam down.
        if (enemyControl.stunned == false && shooting == true)
        {
            lookSpeed = ogLookSpeed;
            laserSound.Stop();
            SE.GetComponent<FX>().Destroy();
            HE.GetComponent<FX>().Destroy();
            if (HE2 != null)
            {
                SE2.GetComponent<FX>().Destroy();
                HE2.GetComponent<FX>().Destroy();
            }

            // Two reloads overlap here. The one ShootPlayer began ends laserTime sooner and
            // already clears reloading, for example 10 s after the shot began with the defaults.
            StartCoroutine(Reload());
            shooting = false;
            Color glow1Color = chargeGlow1.color;
            glow1Color.a = 0;
            chargeGlow1.color = glow1Color;

            if (chargeGlow2 != null)
            {
                Color glow2Color = chargeGlow2.color;
                glow2Color.a = 0;
                chargeGlow2.color = glow2Color;
            }
        }
    }

    private void ShootPlayer()
    {
        // Because the reload starts with the shot, reloading stays true while the beam runs and
        // clears 1 / fireRate seconds after the shot began.
        StartCoroutine(Reload());

        shootSound.Play();
        laserSound.Play();
        SE = Instantiate(shootEffect, firePoints[0].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

        // Traces the beam's first segment. On a miss, the segment ends along the enemy's own up
        // axis, and FixedUpdate re-traces it later in the same step using the fire point's axis.
        var hit = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);
        if (hit)
        {
            lineRenderer1.SetPosition(0, firePoints[0].position);
            lineRenderer1.SetPosition(1, hit.point);
            HE = Instantiate(hitEffect, hit.point, Quaternion.identity);
        }
        else
        {
            lineRenderer1.SetPosition(0, firePoints[0].position);
            lineRenderer1.SetPosition(1, firePoints[0].position + transform.up * laserRange);
            HE = Instantiate(hitEffect, firePoints[0].position + transform.up * laserRange, Quaternion.identity);
        }

        if (firePoints.Length > 1)
        {
            SE2 = Instantiate(shootEffect, firePoints[1].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

            var hit2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f,
                laserHitMask);
            if (hit2)
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, hit2.point);
                HE2 = Instantiate(hitEffect, hit2.point, Quaternion.identity);
            }
            else
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, firePoints[1].position + transform.up * laserRange);
                HE2 = Instantiate(hitEffect, firePoints[1].position + transform.up * laserRange, Quaternion.identity);
            }
        }

        shooting = true;
    }

    private IEnumerator Reload()
    {
        // The wait is 1 / fireRate computed as a float, so a fireRate of zero makes it infinite
        // and reloading is never cleared by this call.
        int stuns = stunReloads;
        reloading = true;
        yield return new WaitForSeconds(1 / fireRate);
        // A reload from before a stun ended leaves the end to the stun's full reload.
        if (stuns == stunReloads)
        {
            reloading = false;
        }
    }

    private void ChoseDir()
    {
        if (!dirChosen)
        {
            // Works like the floating enemy's smart mode: the dodge goes toward the farther wall,
            // and a tie, including two misses, keeps the previous side.
            var rightHit = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            var leftHit = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightHit ? rightHit.distance : Mathf.Infinity;
            float left = leftHit ? leftHit.distance : Mathf.Infinity;
            if (right > left)
                avoidDir = 0;
            if (left > right)
                avoidDir = 1;

            // dirChosen becomes true before the coroutine's first wait, which locks the chosen
            // side for four seconds.
            if (!dirChosen) StartCoroutine(CheckIfDirWorks());
        }
    }

    private IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }
}
