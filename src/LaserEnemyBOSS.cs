/*
 * Drives a boss enemy that turns toward the player, fires a raycast laser from one or two fire
 * points, and moves through three attack states in a cycle, loading each state's tuning from
 * bossStates. Start sets the ray masks and schedules two timers. CastRays runs every 0.05 s to
 * refresh the obstacle probe, the line of sight and the dodge side, and ChooseState runs every
 * stateDuration seconds. FixedUpdate reads that shared state to aim, move and fire. A laser burst
 * starts in ShootPlayer, is redrawn and deals damage on each physics step while shooting is true,
 * and ends in StopLaserTime, either after laserTime or as soon as a state switch begins. If
 * WaveSpawner already reports a boss fight, the object swaps itself for enemyToReplace.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LaserEnemyBOSS : MonoBehaviour 
{
    /// <summary>
    /// UpdateState overwrites every field in this group except stateDuration and stateSwitchTime
    /// from the current bossStates entry, and Start calls UpdateState, so the values written here
    /// only last until then.
    /// </summary>
    [Header("Enemy Settings")]
    private float moveForce = 1f;
    private float maxVelocity = 5f;
    private float fireDistance = 4f;
    private float patrolDistance = 4f;
    private float laserRange = 1f;
    /// <summary>
    /// Serves two purposes. Reload lasts 1/fireRate seconds, and the charge glow gains fireRate
    /// alpha per second, so from zero the glow fills in about the same time the reload takes. For
    /// example, 0.5 gives a 2 s reload and a 2 s fill.
    /// </summary>
    private float fireRate = 0.1f;
    private float laserTime = 1f;
    private float lookSpeed = 8;
    private float fireLookSpeed = 0.5f;
    private float laserWidthMultiplier = 1f;
    private List<Transform> firePoints = new List<Transform>();
    /// <summary>
    /// InvokeRepeating in Start reads this once, so changing it later does not change the state
    /// period.
    /// </summary>
    public float stateDuration = 15f;
    /// <summary>
    /// For this many seconds after a state change, no new laser can start, and an active laser is
    /// cut on the next physics step.
    /// </summary>
    public float stateSwitchTime = 0.5f;
    private AttackState attackState;
    private bool switchingStates = false;

    [Header("Special Settings")]
    public GameObject[] modeObjects;

    [Header("Unique Boss Settings")]
    public LaserBossState[] bossStates;
    public GameObject enemyToReplace;

    [Header("Sound Setup")]
    public AudioSource shootSound;
    public AudioSource laserSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;

    public GameObject shootEffect;
    public GameObject hitEffect;
    public LineRenderer lineRenderer1;
    public LineRenderer lineRenderer2;
    public SpriteRenderer chargeGlow1;
    public SpriteRenderer chargeGlow2;

    public ParticleSystem stateSwitchEffect;

    [Header("Fix a graphic?")]
    public GameObject graphics;

    /// <summary>
    /// SE and HE are the shoot and hit effect instances for fire point 0, and SE2 and HE2 are the
    /// ones for fire point 1. ShootPlayer creates them, FixedUpdate moves them each step, and
    /// StopLaserTime destroys them.
    /// </summary>
    [HideInInspector]
    public GameObject HE;
    [HideInInspector]
    public GameObject HE2;
    [HideInInspector]
    public GameObject SE;
    [HideInInspector]
    public GameObject SE2;

    GameObject player;

    /// <summary>
    /// Starts true so nothing fires until WaitToAttack clears it.
    /// </summary>
    bool reloading = true;
    bool shooting = false;

    /// <summary>
    /// 999 means no state has been chosen yet. ChooseState treats it like 2 and moves to 0.
    /// </summary>
    int currentStateIndex = 999;
    /// <summary>
    /// 0 pushes toward local +x and 1 toward local -x when the forward probe hits an obstacle.
    /// </summary>
    int avoidDir;
    /// <summary>
    /// While true, ChoseDir keeps avoidDir unchanged. CheckIfDirWorks holds it true for 4 s.
    /// </summary>
    bool dirChosen = false;

    /// <summary>
    /// All three masks are inverted in Start, so each ray hits every layer except the bits written
    /// there.
    /// </summary>
    int layerMask;
    int laserHitMask;
    int playerCheckLayerMask;
    Vector3 playerPos;

    /// <summary>
    /// Refreshed by CastRays every 0.05 s and read by FixedUpdate, so obstacle avoidance reacts to
    /// a probe that can be up to one interval old.
    /// </summary>
    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;
    bool lineOfSight = false;
    /// <summary>
    /// Set by StopLaserTime so the pending LaserTime coroutine skips its own stop. Without this, it
    /// would restore a look speed captured before a state switch.
    /// </summary>
    bool stoppedLaser = false;
    bool startFiring = false;

    void Start()
    {
        layerMask = 27344896;
        layerMask = ~layerMask;

        laserHitMask = 12377600;
        laserHitMask = ~laserHitMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        // 0.008333 s is about 1/120 s, so the graphics child is reset to world-upright roughly 120
        // times a second while the body rotates.
        if (graphics != null)
        {
            InvokeRepeating("FixRotation", 0, 0.008333f);
        }

        // If no object named Player exists, player stays null. FixedUpdate then aims at the last
        // stored playerPos, which starts as the zero vector, and CastRays treats line of sight as
        // clear.
        player = GameObject.Find("Player");
        InvokeRepeating("CastRays", 0, 0.05f);

        StartCoroutine(WaitToFire());

        InvokeRepeating("ChooseState", 0f, stateDuration);

        // attackState still holds its default value, DEFAULT, so this call fills the tuning from
        // bossStates[0] right away instead of waiting for the scheduled ChooseState.
        UpdateState();

        // Only one boss may run at a time. A second one spawns enemyToReplace and destroys itself,
        // and because Destroy takes effect at the end of the frame, the rest of Start still runs.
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
    /// First firing gate: the delay comes from enemyControl.timeBeforeAttacking.
    /// </summary>
    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }
    
    /// <summary>
    /// Second firing gate: FixedUpdate also requires startFiring, so no laser starts in the first
    /// 0.5 s even if timeBeforeAttacking is shorter.
    /// </summary>
    IEnumerator WaitToFire()
    {
        yield return new WaitForSeconds(0.5f);
        startFiring = true;
    }

    /// <summary>
    /// Steps through the states in a loop: from 999 or 2 to DEFAULT (0), then SPLITFIRE (1), then
    /// SPINNING (2), then back to DEFAULT.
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
            attackState = AttackState.SPLITFIRE;
            currentStateIndex = 1;
        }

        else if (currentStateIndex == 1)
        {
            attackState = AttackState.SPINNING;
            currentStateIndex = 2;
        }

        UpdateState();
    }

    /// <summary>
    /// Turns attackState into a bossStates index, copies that entry's tuning, renderers and glows,
    /// switches modeObjects, and blocks firing for stateSwitchTime. firePoints is copied with
    /// ToList into a new list. A state without a second fire point sets lineRenderer2 and
    /// chargeGlow2 to null, and every later use of them is behind a firePoints.Count &gt; 1 or null
    /// check.
    /// </summary>
    void UpdateState()
    {
        stateSwitchEffect.Play();

        switchingStates = true;

        int index = 0;

        if (attackState == AttackState.DEFAULT)
        {
            index = 0;
        }
        else if (attackState == AttackState.SPLITFIRE)
        {
            index = 1;
        }
        else if (attackState == AttackState.SPINNING)
        {
            index = 2;
        }

        moveForce = bossStates[index].moveForce;
        maxVelocity = bossStates[index].maxVelocity;
        fireDistance = bossStates[index].fireDistance;
        patrolDistance = bossStates[index].patrolDistance;
        laserRange = bossStates[index].laserRange;
        fireRate = bossStates[index].fireRate;
        laserTime = bossStates[index].laserTime;
        lookSpeed = bossStates[index].lookSpeed;
        fireLookSpeed = bossStates[index].fireLookSpeed;
        laserWidthMultiplier = bossStates[index].laserWidthMultiplier;
        firePoints = bossStates[index].firePoints.ToList();
        lineRenderer1 = bossStates[index].lineRenderer1;
        if (bossStates[index].lineRenderer2 != null)
        {
            lineRenderer2 = bossStates[index].lineRenderer2;
        }
        else
        {
            lineRenderer2 = null;
        }
        chargeGlow1 = bossStates[index].chargeGlow1;
        if (bossStates[index].chargeGlow2 != null)
        {
            chargeGlow2 = bossStates[index].chargeGlow2;
        }
        else
        {
            chargeGlow2 = null;
        }    

        for(int i = 0; i < modeObjects.Length; i++)
        {
            if (i != index)
            {
                modeObjects[i].SetActive(false);
            }
            else
            {
                modeObjects[i].SetActive(true);
            }
        }

        #region Line Renderer Width Decrease
        // Runs on the renderers of the new state. While not shooting, it matches end width to
        // start width and turns off a renderer whose width is negative. The shrinking over time
        // happens in FixedUpdate.
        if (lineRenderer1.enabled == true && (shooting == false))
            {
                if (lineRenderer1.startWidth > 0)
                {
                    lineRenderer1.startWidth = lineRenderer1.startWidth;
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
            if (firePoints.Count > 1 && lineRenderer2.enabled == true && (shooting == false))
            {
                if (lineRenderer2.startWidth > 0)
                {
                    lineRenderer2.startWidth = lineRenderer2.startWidth;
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
        #endregion
        
        // Each state change starts its own timer, which clears switchingStates after
        // stateSwitchTime.
        StartCoroutine(StateSwitch());
    }

    IEnumerator StateSwitch()
    {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
    }
    
    void CastRays()
    {
        // Short 1.25-unit probe straight ahead along rayPos.up. FixedUpdate uses a hit here to
        // steer around obstacles.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if(player != null)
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
        // Unlimited ray toward the player. Line of sight counts only if the first collider on an
        // allowed layer is tagged Player, so any wall in between blocks it.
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

        Vector3 dir = playerPos - transform.position;
        // The sprite faces along local up, so 90° is subtracted. For example, with the player
        // straight to the right, dir = (1,0), the angle is 0°, and z = -90° turns up toward +x.
        float angle = (Mathf.Atan2(dir.y, dir.x)) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.Euler(0, 0, angle - 90f);
        // In FixedUpdate, Time.deltaTime returns the fixed step, so each step closes lookSpeed ×
        // step of the remaining turn. For example, lookSpeed 8 with a 0.02 s step closes 16 %.
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);

        // All six gates must pass. LaserTime starts first so it swaps in fireLookSpeed at once,
        // since a coroutine runs up to its first yield when it starts.
        if (dir.magnitude <= fireDistance && reloading == false && shooting == false && lineOfSight == true && switchingStates == false && startFiring == true)
        {
            StartCoroutine(LaserTime());
            ShootPlayer();
        }
        if (shooting == true)
        {
            // A state change during a burst cuts the laser. The lookSpeed passed in is already the
            // new state's value from UpdateState. The return skips movement, the glow update and
            // the speed clamp for this step.
            if (switchingStates == true)
            {
                StopLaserTime(lookSpeed);
                return;
            }
            else 
            {
                
                SE.transform.position = firePoints[0].position + new Vector3 (0, 0, 0.1f);
                // The hit test reaches slightly less than laserRange, while the miss case below
                // draws the full laserRange.
                RaycastHit2D laserCheck = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);
                if (laserCheck)
                {
                    lineRenderer1.SetPosition(0, firePoints[0].position);
                    lineRenderer1.SetPosition(1, laserCheck.point);
                    HE.transform.position = laserCheck.point;

                    // Damage is applied on every physics step the beam touches a target. With
                    // bulletDamage 30, a barrel loses 0.5 per step and a block loses 1.0, while
                    // the player is passed the full 30 each step.
                    if (laserCheck.collider.CompareTag("Player"))
                    {
                        laserCheck.collider.GetComponentInParent<PlayerController>().TakeDamage(enemyControl.bulletDamage);
                    }

                    else if (laserCheck.collider.CompareTag("Explosive Barrel"))
                    {
                        laserCheck.collider.GetComponent<ExplosiveBarrel>().TakeDamage(enemyControl.bulletDamage / 60f);
                    }

                    else if (laserCheck.collider.CompareTag("Destroyable Block"))
                    {
                        laserCheck.collider.GetComponent<DestroyableBlock>().TakeDamage(((enemyControl.bulletDamage / 60f) * 2f));
                    }
                }
                else
                {
                    lineRenderer1.SetPosition(0, firePoints[0].position);
                    lineRenderer1.SetPosition(1, firePoints[0].position + firePoints[0].up * laserRange);
                    HE.transform.position = firePoints[0].position + firePoints[0].up * laserRange;
                }
                // While firing, the width is reset every step, so the fade at the end of
                // FixedUpdate only takes effect once shooting is false.
                lineRenderer1.startWidth = 0.2f * laserWidthMultiplier;
                lineRenderer1.endWidth = 0.2f * laserWidthMultiplier;
                lineRenderer1.enabled = true;
                if (firePoints.Count > 1)
                {
                    SE2.transform.position = firePoints[1].position + new Vector3 (0, 0, 0.1f);
                    RaycastHit2D laserCheck2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f, laserHitMask);
                    if (laserCheck2)
                    {
                        lineRenderer2.SetPosition(0, firePoints[1].position);
                        lineRenderer2.SetPosition(1, laserCheck2.point);
                        HE2.transform.position = laserCheck2.point;

                        if (laserCheck2.collider != null)
                        {
                            if (laserCheck2.collider.CompareTag("Player"))
                            {
                                laserCheck2.collider.GetComponentInParent<PlayerController>().TakeDamage(enemyControl.bulletDamage);
                            }

                            else if (laserCheck2.collider.CompareTag("Explosive Barrel"))
                            {
                                laserCheck2.collider.GetComponent<ExplosiveBarrel>().TakeDamage(enemyControl.bulletDamage / 60f);
                            }

                            else if (laserCheck2.collider.CompareTag("Destroyable Block"))
                            {
                                laserCheck2.collider.GetComponent<DestroyableBlock>().TakeDamage(((enemyControl.bulletDamage / 60f) * 2f));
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

            
        }
        // Alpha rises by fireRate per second until it reaches 1. StopLaserTime sets it back to 0.
        if (chargeGlow1.color.a < 1f)
        {
            chargeGlow1.color += new Color (0f, 0f, 0f, fireRate * Time.deltaTime);
        }

        if (firePoints.Count > 1)
        {
            if (chargeGlow2.color.a < 1f)
            {
                    chargeGlow2.color += new Color (0f, 0f, 0f, fireRate * Time.deltaTime);
            }
        }
        
        // Within patrolDistance of a visible player, the boss backs off at a third of moveForce.
        // Otherwise it pushes forward along its facing, so it drifts toward about that distance.
        if (dir.magnitude <= patrolDistance && lineOfSight == true)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }

        // An obstacle ahead that is not the player adds a sideways push toward the side avoidDir
        // picked, plus a backward push.
        if (rayHit && !rayHit.collider.CompareTag("Player"))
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

        #region Max Velocity
        // Caps speed at maxVelocity after all forces for the step have been added.
        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
        
        #endregion

        #region Line Renderer Width Decrease
        // After a burst, each beam narrows by 0.75 units per second. For example, a 0.2 width with
        // a multiplier of 1 disappears after about 0.27 s, then is clamped to 0 and turned off.
        if (lineRenderer1.enabled == true && (shooting == false))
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
            if (firePoints.Count > 1 && lineRenderer2.enabled == true && (shooting == false))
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
        #endregion
    }

    /// <summary>
    /// Controls how long a laser lasts. It slows turning to fireLookSpeed for laserTime seconds,
    /// then stops the laser unless a state switch already did.
    /// </summary>
    IEnumerator LaserTime()
    {
        stoppedLaser = false;
        float ogLookSpeed = lookSpeed;
        lookSpeed = fireLookSpeed;
        yield return new WaitForSeconds(laserTime);
        if (!stoppedLaser)
        {
            StopLaserTime(ogLookSpeed);
        }
    }

    /// <summary>
    /// Clears shooting and resets both glows to zero alpha, so the next shot waits for Reload and
    /// the glow starts filling again. The second effect pair is destroyed only when HE2 is set.
    /// </summary>
    void StopLaserTime(float ogLookSpeed)
    {
        stoppedLaser = true;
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
        Color glow1Color = chargeGlow1.color;
        glow1Color.a = 0;
        chargeGlow1.color = glow1Color;
        if (chargeGlow2 != null)
        {
            Color glow2Color = chargeGlow2.color;
            glow2Color.a = 0f;
            chargeGlow2.color = glow2Color;
        }
    }

    /// <summary>
    /// Starts Reload, plays both sounds and spawns the shoot and hit effects for each fire point.
    /// </summary>
    void ShootPlayer()
    {
        StartCoroutine(Reload());
        shootSound.Play();
        laserSound.Play();
        SE = Instantiate(shootEffect, firePoints[0].position + new Vector3 (0, 0, 0.1f), Quaternion.identity);
        RaycastHit2D laserCheck = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);
        if (laserCheck)
        {
            lineRenderer1.SetPosition(0, firePoints[0].position);
            lineRenderer1.SetPosition(1, laserCheck.point);

            HE = Instantiate(hitEffect, laserCheck.point, Quaternion.identity);
        }
        else
        {
            lineRenderer1.SetPosition(0, firePoints[0].position);
            lineRenderer1.SetPosition(1, firePoints[0].position + transform.up * laserRange);
            HE = Instantiate(hitEffect, firePoints[0].position + transform.up * laserRange, Quaternion.identity);
        }
        
        if (firePoints.Count > 1)
        {
            SE2 = Instantiate(shootEffect, firePoints[1].position + new Vector3 (0, 0, 0.1f), Quaternion.identity);
            RaycastHit2D laserCheck2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f, laserHitMask);
            if (laserCheck2)
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, laserCheck2.point);

                HE2 = Instantiate(hitEffect, laserCheck2.point, Quaternion.identity);
            }
            else
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, firePoints[1].position + transform.up * laserRange);
                HE2 = Instantiate(hitEffect, firePoints[1].position + transform.up * laserRange, Quaternion.identity);
            }
        }

        // shooting is set last, so the shooting branch of the same FixedUpdate call runs right
        // after. That branch turns on the renderers and applies the first damage.
        shooting = true;
    }

    /// <summary>
    /// Reload lasts 1/fireRate seconds. For example, fireRate 0.1 gives 10 s between laser starts.
    /// </summary>
    IEnumerator Reload()
    {
        reloading = true;
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    void ChoseDir() //Chooses a direction to move based on the most open space
    {
        if (dirChosen == false)
        {
            RaycastHit2D rightHit = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D leftHit = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightHit ? rightHit.distance : Mathf.Infinity;
            float left = leftHit ? leftHit.distance : Mathf.Infinity;
            // On a tie, including both rays missing so both are infinite, neither branch runs and
            // avoidDir keeps its previous value.
            if (right > left)
            {
                avoidDir = 0;
            }
            if (left > right)
            {
                avoidDir = 1;
            }
            if (dirChosen == false)
            {
                // Locks the choice for 4 s so the dodge side does not flip on every 0.05 s
                // CastRays tick.
                StartCoroutine(CheckIfDirWorks());
            }
            
        }
    }

    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }

    /// <summary>
    /// The order of these values matches the bossStates indices used in UpdateState.
    /// </summary>
    enum AttackState
    {
        DEFAULT,
        SPLITFIRE,
        SPINNING
    }
}
