/*
 * Drives a boss that cycles through three profiles on a timer and moves mainly by teleporting near
 * the player, copying each profile's settings from bossStates. Start sets up polling. CastRays and
 * HandleTp each run every 0.05 s and ChooseState every stateDuration seconds; FixRotation is added
 * when graphics is set. FixedUpdate decides when readyToTp is set and HandleTp acts on it.
 * Teleport picks a random empty spot around the player, jumps there and starts the RefreshTeleport
 * cooldown, which holds refreshing and teleporting until 1/teleportRate seconds pass. Chase
 * profiles skip the range and sight checks and jump within chargeDistance, facing the player after
 * each landing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TeleportEnemyBOSS : MonoBehaviour
{
    /// <summary>
    /// These map to bossStates indices 0, 1 and 2 in UpdateState.
    /// </summary>
    private enum AttackState
    {
        DEFAULT,
        CHARGE,
        NORMALSHOT
    }

    private AttackState attackState;

    /// <summary>
    /// True for stateSwitchTime seconds after each profile change; it blocks teleports and shots
    /// and cuts volleys short.
    /// </summary>
    private bool switchingStates;

    [Header("Unique Boss Settings")]
    public TeleportBossState[] bossStates;

    public GameObject enemyToReplace;

    [Header("Special Settings")]
    public bool shielded;
    /// <summary>
    /// When true, FixedUpdate stops turning and requests a teleport whenever the cooldown and state
    /// switch allow, whatever the range or sight, and Teleport uses chargeDistance as its radius.
    /// </summary>
    public bool chaseEnemy;
    public float chargeDistance = 5f;
    public bool shootNormally;
    public GameObject regularProjectile;
    public GameObject teleportProjectile;
    public bool shootOnTeleport = true;

    [Header("Sound Setup")]
    public AudioSource shootSound;
    public AudioSource teleportSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public TrailRenderer[] trailRenderers;
    public ParticleSystem teleportIn;
    public ParticleSystem teleportOut;
    public ParticleSystem stateSwitchEffect;
    public Animator shieldAnimator;
    public SpriteRenderer[] spriteRenderers;

    [Header("Fix a graphic?")]
    public GameObject graphics;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4f;
    public float patrolDistance = 4f;
    public float teleportRate = 1f;
    public float fireRate = 0.5f;
    public float lookSpeed = 8f;
    public GameObject shootEffect;
    [HideInInspector]
    public List<Transform> firePoints = new List<Transform>();
    public float stateDuration = 15f;
    public float stateSwitchTime = 0.5f;
    /// <summary>
    /// Trail length that ResetTrail restores after each jump; Teleport zeroes it first so no streak
    /// is drawn across the jump.
    /// </summary>
    public float ogTrailTime = 0.4f;

    private GameObject player;
    bool teleporting;
    bool readyToTp;
    /// <summary>
    /// Each is a random +1 or -1 per teleport and picks the quadrant around the player.
    /// </summary>
    int xSign;
    int ySign;
    /// <summary>
    /// Kept when the player is gone, so teleports still aim at the last known spot.
    /// </summary>
    Vector3 lastPlayerPos;
    /// <summary>
    /// Teleport cooldown flag. It starts true, so nothing teleports before the start delay, and it
    /// is then set for 1/teleportRate seconds after each jump.
    /// </summary>
    bool refreshing = true;
    bool reloading = true;
    int avoidDir;
    bool dirChosen;
    int layerMask;
    int playerCheckLayerMask;
    Vector3 playerPos;
    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;
    private bool lineOfSight;
    int currentStateIndex = 999;

    // Start is called before the first frame update
    void Start()
    {
        // The masks invert fixed bit sets, so rays hit every layer except those bits.
        layerMask = 27344896;
        layerMask = ~layerMask;
        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;
        player = GameObject.Find("Player");
        if (graphics != null)
        {
            // Runs about 120 times a second (1/0.008333) to keep the graphics child at identity
            // world rotation while the body turns.
            InvokeRepeating("FixRotation", 0f, 0.008333f);
        }
        InvokeRepeating("CastRays", 0f, 0.05f);
        // FixedUpdate decides readyToTp and this poll performs the jump, at most once per 0.05 s.
        InvokeRepeating("HandleTp", 0f, 0.05f);
        InvokeRepeating("ChooseState", 0f, stateDuration);
        UpdateState();
        // Only one boss may be active; a second one becomes enemyToReplace.
        if (FindObjectOfType<WaveSpawner>().bossFight)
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

    IEnumerator WaitToAttack()
    {
        // Both the shot timer and the teleport cooldown stay locked until timeBeforeAttacking
        // elapses.
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
        refreshing = false;
    }

    /// <summary>
    /// Cycles DEFAULT to CHARGE to NORMALSHOT and back, with 999 meaning none picked yet.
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
            attackState = AttackState.CHARGE;
            currentStateIndex = 1;
        }
        else if (currentStateIndex == 1)
        {
            attackState = AttackState.NORMALSHOT;
            currentStateIndex = 2;
        }
        UpdateState();
    }

    void UpdateState()
    {
        // Copies every profile field, including shootEffect, and drives the shield animator from
        // shielded. It swaps the visible trails and takes one turning step toward the player.
        stateSwitchEffect.Play();
        switchingStates = true;
        int stateIndex = 0;
        if (attackState == AttackState.DEFAULT)
        {
            stateIndex = 0;
        }
        else if (attackState == AttackState.CHARGE)
        {
            stateIndex = 1;
        }
        else if (attackState == AttackState.NORMALSHOT)
        {
            stateIndex = 2;
        }
        shielded = bossStates[stateIndex].shielded;
        if (shielded)
        {
            shieldAnimator.SetBool("SHIELDED", true);
        }
        else
        {
            shieldAnimator.SetBool("SHIELDED", false);
        }
        chaseEnemy = bossStates[stateIndex].chaseEnemy;
        chargeDistance = bossStates[stateIndex].chargeDistance;
        shootOnTeleport = bossStates[stateIndex].shootOnTeleport;
        shootNormally = bossStates[stateIndex].shootNormally;
        regularProjectile = bossStates[stateIndex].regularProjectile;
        fireRate = bossStates[stateIndex].fireRate;
        moveForce = bossStates[stateIndex].moveForce;
        maxVelocity = bossStates[stateIndex].maxVelocity;
        fireDistance = bossStates[stateIndex].fireDistance;
        patrolDistance = bossStates[stateIndex].patrolDistance;
        lookSpeed = bossStates[stateIndex].lookSpeed;
        teleportProjectile = bossStates[stateIndex].teleportProjectile;
        teleportRate = bossStates[stateIndex].teleportRate;
        shootEffect = bossStates[stateIndex].shootEffect;
        firePoints = bossStates[stateIndex].firePoints.ToList();
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sprite = bossStates[stateIndex].newSprite;
        }
        // Disables every trail object first, then enables only the new profile's list, so trails
        // from the previous profile don't stay visible.
        for(int r = 0; r < trailRenderers.Length; r++)
        {
            trailRenderers[r].gameObject.SetActive(false);
        }
        for(int t = 0; t < bossStates[stateIndex].trailRenderers.Length; t++)
        {
            bossStates[stateIndex].trailRenderers[t].SetActive(true);
        }
        FacePlayer();
        StartCoroutine(StateSwitch());
    }

    IEnumerator StateSwitch()
    {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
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

    void HandleTp()
    {
        if (readyToTp)
        {
            Teleport();
        }
    }

    /// <summary>
    /// Does the same turn as FixedUpdate in a single step; chase profiles rely on it because
    /// FixedUpdate skips turning for them.
    /// </summary>
    void FacePlayer()
    {
        if (player != null)
        {
            playerPos = player.transform.position;
        }
        Vector3 dir = playerPos - transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion targetRotation = Quaternion.Euler(0, 0, angle - 90);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);
    }

    void FixedUpdate()
    {
        if (player != null)
        {
            playerPos = player.transform.position;
        }
        Vector3 dir = playerPos - transform.position;

        if (!chaseEnemy)
        {
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            Quaternion targetRotation = Quaternion.Euler(0, 0, angle - 90);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);
        }

        // In range in a non-chase profile, readyToTp is re-evaluated each step and is true only
        // when the cooldown is over, the player is in sight and no switch is running.
        if (dir.magnitude <= fireDistance && !chaseEnemy)
        {
            if (!refreshing && lineOfSight && !switchingStates)
            {
                readyToTp = true;
            }
            else
            {
                readyToTp = false;
            }
            // Normal shots use their own reload timer driven by fireRate and fire on top of any
            // teleport shots.
            if (shootNormally && !reloading && lineOfSight && !switchingStates)
            {
                StartCoroutine(Reload());
                ShootPlayer(regularProjectile);
            }
        }
        else if (chaseEnemy && !refreshing && !switchingStates)
        {
            // A chase profile asks to teleport as soon as the cooldown and state switch allow,
            // without a range or sight check.
            readyToTp = true;
        }
        // Chase profiles never back off; they always thrust forward at full moveForce.
        if (dir.magnitude <= patrolDistance && lineOfSight && !chaseEnemy)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce);
        }
        if (rayHit && !rayHit.collider.CompareTag("Player"))
        {
            if (avoidDir == 0)
            {
                rb.AddRelativeForce(new Vector2(moveForce, -moveForce));
            }
            else
            {
                rb.AddRelativeForce(new Vector2(-moveForce, -moveForce));
            }
        }

        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    void Teleport()
    {
        // The teleporting flag stays set from a successful jump until RefreshTeleport ends, so
        // repeated polls can't jump again meanwhile.
        if (!teleporting)
        {
            // The integer Random.Range excludes its upper bound, so each roll is 0 or 1, mapped to
            // +1 or -1.
            int xmOdds = Random.Range(0, 2);
            int ymOdds = Random.Range(0, 2);

            switch (xmOdds)
            {
                case 0:
                    xSign = 1;
                    break;
                case 1:
                    xSign = -1;
                    break;
            }

            switch (ymOdds)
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

            Vector3 teleportLoc;

            if (!chaseEnemy)
            {
                // The x offset is 0.5 to 1 times the radius and the y offset is -0.5 to 1 times
                // it. For example, patrolDistance 4, signs (-1, 1) and rolls 0.75 and 0.25 give an
                // offset of (-3, 1) from the player.
                teleportLoc = new Vector3(lastPlayerPos.x + Random.Range(0.5f, 1f) * patrolDistance * xSign,
                lastPlayerPos.y + Random.Range(-0.5f, 1f) * patrolDistance * ySign, 0f);
            }
            else
            {
                teleportLoc = new Vector3(lastPlayerPos.x + Random.Range(0.5f, 1f) * chargeDistance * xSign,
                lastPlayerPos.y + Random.Range(-0.5f, 1f) * chargeDistance * ySign, 0f);
            }

            // A blocked spot leaves readyToTp set, so HandleTp tries a fresh random spot on its
            // next poll.
            if (CheckIfCanTeleport(teleportLoc))
            {
                readyToTp = false;
                teleporting = true;
                if (shootOnTeleport)
                {
                    // Fired before the move, so teleport projectiles leave from the old position.
                    ShootPlayer(teleportProjectile);
                }
                for (int i = 0; i < trailRenderers.Length; i++)
                {
                    trailRenderers[i].time = 0;
                }
                teleportSound.Play();
                Instantiate(teleportIn, transform.position, Quaternion.identity);
                transform.position = teleportLoc;
                Instantiate(teleportOut, transform.position, Quaternion.identity);
                StartCoroutine(ResetTrail());
                StartCoroutine(RefreshTeleport());
                if (chaseEnemy)
                {
                    // A chase landing drops all momentum and takes one turning step toward the
                    // player.
                    rb.velocity = Vector3.zero;
                    FacePlayer();
                }
            }
        }
    }

    IEnumerator ResetTrail()
    {
        // Waits 0.1 s after the jump before restoring the trail time.
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < trailRenderers.Length; i++)
        {
            trailRenderers[i].time = ogTrailTime;
        }
    }

    bool CheckIfCanTeleport(Vector3 location)
    {
        // With no layer mask, any collider within 0.5 units of the spot rejects it.
        Collider2D[] hit = Physics2D.OverlapCircleAll(location, 0.5f);
        if (hit.Length >= 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Used for both normal and teleport shots. The switch check comes after each spawn, so the
    /// first fire point still fires during a switch.
    /// </summary>
    private void ShootPlayer(GameObject projectile)
    {
        shootSound.Play();
        for (int i = 0; i < firePoints.Count; i++)
        {
            Instantiate(shootEffect, firePoints[i].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);
            Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            if (switchingStates)
            {
                break;
            }
        }
    }

    IEnumerator RefreshTeleport()
    {
        // Blocks HandleTp-driven jumps for 1/teleportRate seconds. For example, teleportRate 0.5
        // gives a 2 s cooldown.
        refreshing = true;
        yield return new WaitForSeconds(1f / teleportRate);
        refreshing = false;
        teleporting = false;
        // Re-arms a chase state at once, so the next poll teleports unless FixedUpdate clears the
        // flag first; other states wait for FixedUpdate's range and sight check.
        readyToTp = chaseEnemy;
    }

    IEnumerator Reload()
    {
        // Sets reloading true, waits 1/fireRate seconds and then clears it. For example, fireRate
        // 0.5 gives a 2 s gap.
        reloading = true;
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    void ChoseDir()
    {
        // Re-picks the sidestep side only after the 4-second hold ends; avoidDir 0 pushes toward
        // local +x and 1 toward local -x.
        if (!dirChosen)
        {
            RaycastHit2D rayHitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D rayHitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rayHitRight ? rayHitRight.distance : Mathf.Infinity;
            float left = rayHitLeft ? rayHitLeft.distance : Mathf.Infinity;
            // Prefers the side whose wall is farther; equal distances keep the previous side.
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
    /// Holds the side for 4 s so the 0.05 s polling doesn't flip it back and forth.
    /// </summary>
    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }
}
