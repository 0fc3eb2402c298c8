/*
 * Drives a boss that turns toward the player, pushes forward, steers around obstacles and charges
 * or fires when close, while cycling through three attack states. Start sets up repeating calls:
 * CastRays runs every 0.05 s and refreshes the forward obstacle ray, line of sight and the dodge
 * side, and ChooseState runs every stateDuration seconds to step DEFAULT, SHOOTCHARGE, MINEDROPPER
 * and back. UpdateState copies the matching bossStates entry over the movement, charge and
 * shooting fields. FixedUpdate reads those fields, plus the flags recharging, switchingStates and
 * lineOfSight that short coroutines clear after a delay, to decide when to charge and how to move.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChargeEnemyBOSS : MonoBehaviour
{
    /// <summary>
    /// UpdateState maps these values in order to bossStates indices 0, 1 and 2.
    /// </summary>
    enum AttackState {DEFAULT, SHOOTCHARGE, MINEDROPPER};
    AttackState attackState;

    /// <summary>
    /// Set on each state change and cleared by StateSwitch stateSwitchTime seconds later;
    /// FixedUpdate starts no charge while it is true.
    /// </summary>
    bool switchingStates;
    [Header("Unique Boss Settings")]
    public ChargeBossState[] bossStates;
    /// <summary>
    /// Spawned at this boss's position in its place when a boss fight is already running.
    /// </summary>
    public GameObject enemyToReplace;

    [Header("Special Properties")]
    public bool disableCharge;
    public bool ghostEnemy;
    public bool shooting;
    [Header("Shooting Settings")]
    [HideInInspector]
    public List<Transform> firePoints = new List<Transform>();
    private GameObject projectile;
    public AudioSource shootSound;
    public GameObject shootEffect;
    public ParticleSystem[] boosters;

    [Header("Sound Setup")]
    public AudioSource chargeSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public ParticleSystem stateSwitchEffect;
    public SpriteRenderer[] spriteRenderers;
    
    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float maxVelocityWhileCharge = 7;
    public float chargeRate = 1;
    public float chargeDistance = 4;
    public float chargeDuration = 0.5f;
    public float patrolDistance = 4;
    public float chargeForce = 50;
    public float lookSpeed = 8;
    public float stateDuration = 15;
    public float stateSwitchTime = 0.5f;

    /// <summary>
    /// Speed cap of the current state, kept so ChargeDuration can undo the higher cap a charge
    /// sets.
    /// </summary>
    float ogMaxVelocity;

    /// <summary>
    /// Starts true so no charge happens until WaitToAttack clears it; RechargeBoost sets it again
    /// after each charge.
    /// </summary>
    bool recharging = true;

    GameObject player;

    /// <summary>
    /// Side used to slide past an obstacle: 0 pushes toward local +x, 1 toward local -x.
    /// </summary>
    int avoidDir = 0;
    /// <summary>
    /// True while a dodge side is locked in; CheckIfDirWorks clears it after 4 s.
    /// </summary>
    bool dirChosen = false;
    int rayHitLayerMask;
    int playerCheckLayerMask;

    /// <summary>
    /// 999 means no state has been chosen yet, so the first ChooseState call picks DEFAULT.
    /// </summary>
    int currentStateIndex = 999;

    private void Start()
    {
        // Inverting the constant's bits makes the obstacle rays hit every layer except those set
        // in it; the player check uses its own inverted mask.
        rayHitLayerMask = 27344896;
        rayHitLayerMask = ~rayHitLayerMask;
        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        ogMaxVelocity = maxVelocity;
        player = GameObject.Find("Player");

        if (ghostEnemy)
        {
            lineOfSight = true;
        }

        // Rays run in every state, since each state sets ghostEnemy; a ghost skips the sight check.
        InvokeRepeating("CastRays", 0, 0.05f);

        InvokeRepeating("ChooseState", 0, stateDuration);

        // Applies the DEFAULT entry from Start, since attackState begins at its first enum value.
        UpdateState();

        // Only one boss fight runs at a time: a second boss spawns enemyToReplace at its spot and
        // removes itself, while the first boss marks the fight as started.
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

    /// <summary>
    /// Holds off charging for the EnemyControl delay after spawning.
    /// </summary>
    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        recharging = false;
    }

    /// <summary>
    /// Advances the cycle from DEFAULT to SHOOTCHARGE to MINEDROPPER and back to DEFAULT; with
    /// stateDuration 15, each state lasts 15 s.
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
            attackState = AttackState.SHOOTCHARGE;
            currentStateIndex = 1;
        }
        else if (currentStateIndex == 1)
        {
            attackState = AttackState.MINEDROPPER;
            currentStateIndex = 2;
        }

        UpdateState();
    }

    /// <summary>
    /// Copies the chosen entry's settings over this boss's fields. Because Start calls it,
    /// inspector values on the boss itself are overwritten from the first frame.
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
        else if (attackState == AttackState.SHOOTCHARGE)
        {
            index = 1;
        }
        else if (attackState == AttackState.MINEDROPPER)
        {
            index = 2;
        }

        disableCharge = bossStates[index].disableCharge;
        ghostEnemy = bossStates[index].ghostEnemy;
        shooting = bossStates[index].shooting;
        // Projectile and fire points change only for shooting states. A non-shooting state keeps
        // the previous ones, and ShootPlayer is not called while shooting is false.
        if (shooting)
        {
            projectile = bossStates[index].projectile;
            firePoints = bossStates[index].firePoints.ToList();
        }

        moveForce = bossStates[index].moveForce;
        maxVelocity = bossStates[index].maxVelocity;
        ogMaxVelocity = maxVelocity;
        maxVelocityWhileCharge = bossStates[index].maxVelocityWhileCharge;
        chargeDistance = bossStates[index].chargeDistance;
        patrolDistance = bossStates[index].patrolDistance;
        chargeRate = bossStates[index].chargeRate;
        chargeDuration = bossStates[index].chargeDuration;
        chargeForce = bossStates[index].chargeForce;
        lookSpeed = bossStates[index].lookSpeed;

        // Every renderer gets the same sprite from the state entry.
        for(int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sprite = bossStates[index].newSprite;
        }

        StartCoroutine(StateSwitch());
    }

    IEnumerator StateSwitch()
    {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
    }

    void CastRays()
    {
        // A short forward ray, 1.25 units along rayPos's up axis, which FixedUpdate uses to detect
        // an obstacle ahead.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, rayHitLayerMask);

        if (player != null && !ghostEnemy)
        {
            CheckLineOfSight();
        }
        else
        {
            // A ghost sees the player through walls. With no player left, line of sight is forced
            // true so movement keeps its patrol behaviour.
            lineOfSight = true;
        }

        ChoseDir();
    }

    RaycastHit2D playerCheck;
    bool lineOfSight = false;
    void CheckLineOfSight()
    {
        // Casts toward the player with no distance limit. Sight counts only when the first
        // collider hit on the unmasked layers is tagged Player, so a wall in between blocks it.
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

    Vector3 playerPos;
    RaycastHit2D rayHit;

    void FixedUpdate()
    {
        // If the player is gone, playerPos keeps its last value, so the boss keeps facing and
        // moving toward that spot.
        if (player != null)
        {
            playerPos = player.transform.position;
        }

        #region Rotation
        Vector3 difference = playerPos - transform.position;
        // Atan2 gives the angle from +x, and subtracting 90 aligns local up with the player. For
        // example, a player straight above gives 90, so the target rotation is 0 and up already
        // points at it.
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;

        Quaternion rot = Quaternion.Euler(0, 0, rotationZ - 90);
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so with a 0.02 s step and
        // lookSpeed 8 the boss turns 16% of the remaining angle each step.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);
        #endregion

        #region Charger

        // A charge needs the player within chargeDistance, the cooldown over, a clear line of
        // sight and no state switch in progress.
        if (difference.magnitude <= chargeDistance && !recharging && lineOfSight && !switchingStates)
        {
            ChargePlayer();
        }

        #endregion

        #region Movement
        // Inside patrolDistance with sight, the boss backs off at a third of moveForce (moveForce
        // 3 gives 1); otherwise it pushes forward along local up.
        if (difference.magnitude <= patrolDistance && lineOfSight)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }

        // When the forward ray hits anything but the player, a sideways push toward avoidDir plus
        // a backward push steers the boss around it; ghosts skip this.
        if (rayHit && !ghostEnemy && !rayHit.collider.CompareTag("Player"))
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

        // The cap applies every step, including during charges, which is why ChargePlayer raises
        // maxVelocity first.
        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
        #endregion
    }

    /// <summary>
    /// StartCoroutine runs RechargeBoost up to its first yield at once, so recharging is already
    /// true at the next FixedUpdate and a charge fires only once per cooldown. Shooting happens
    /// even when disableCharge stops the dash.
    /// </summary>
    void ChargePlayer()
    {
        StartCoroutine(RechargeBoost());

        if (shooting)
        {
            ShootPlayer();
        }

        if (disableCharge)
        {
            return;
        }

        // Without the higher cap, the next FixedUpdate would clip the impulse back to maxVelocity;
        // ChargeDuration lowers the cap again after chargeDuration seconds.
        maxVelocity = maxVelocityWhileCharge;
        StartCoroutine(ChargeDuration());
        rb.AddRelativeForce(Vector2.up * chargeForce, ForceMode2D.Impulse);

        chargeSound.Play();
        for (int i = 0; i < boosters.Length; i++)
        {
            boosters[i].Play();
        }
    }

    void ShootPlayer()
    {
        shootSound.Play();

        // In DEFAULT, only the sound plays, even if that state's entry sets shooting.
        if (attackState == AttackState.SHOOTCHARGE)
        {
            // Fires one projectile from every fire point, aimed along that point's rotation.
            for (int i = 0; i < firePoints.Count; i++)
            {
                // The effect spawns 0.1 further along z than the fire point.
                GameObject effect = Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, 0.1f), Quaternion.identity);
                GameObject proj = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
                proj.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
            }
        }  
        else if (attackState == AttackState.MINEDROPPER)
        {
            // Integer Random.Range excludes its upper bound, so one mine comes from points 0 to 7
            // and one from 8 to 15.
            int rand = Random.Range(0, 8);
            GameObject effect1 = Instantiate(shootEffect, firePoints[rand].position + new Vector3(0, 0, 0.1f), Quaternion.identity);
            GameObject proj1 = Instantiate(projectile, firePoints[rand].position, firePoints[rand].rotation);
            proj1.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;

            rand = Random.Range(8, 16);
            GameObject effect2 = Instantiate(shootEffect, firePoints[rand].position + new Vector3(0, 0, 0.1f), Quaternion.identity);
            GameObject proj2 = Instantiate(projectile, firePoints[rand].position, firePoints[rand].rotation);
            proj2.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
        }
    }

    IEnumerator RechargeBoost()
    {
        recharging = true;
        // The cooldown is the inverse of chargeRate: 1 gives 1 s between charges, 2 gives 0.5 s.
        yield return new WaitForSeconds(1 / chargeRate);
        recharging = false;
    }

    IEnumerator ChargeDuration()
    {
        yield return new WaitForSeconds(chargeDuration);
        // Restores the current state's speed, kept by UpdateState.
        maxVelocity = ogMaxVelocity;
    }

    /// <summary>
    /// Picks the side with more room as the dodge side; equal distances leave avoidDir unchanged.
    /// </summary>
    void ChoseDir()
    {
        if (!dirChosen)
        {
            RaycastHit2D rightDir = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, rayHitLayerMask);
            RaycastHit2D leftDir = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, rayHitLayerMask);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightDir ? rightDir.distance : Mathf.Infinity;
            float left = leftDir ? leftDir.distance : Mathf.Infinity;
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
                // Locks the choice for 4 s through CheckIfDirWorks, so the side does not flip on
                // every 0.05 s ray pass.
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
}
