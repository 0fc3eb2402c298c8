/*
 * Drives a boss enemy that cycles through three attack profiles on a timer and copies each
 * profile's movement and firing settings from bossStates into its own fields. Start sets up
 * repeating calls. CastRays runs every 0.05 s to refresh the forward obstacle hit, line of sight
 * and sidestep side. ChooseState runs every stateDuration seconds to advance the cycle.
 * FixedUpdate reads those shared fields to turn toward the player, back off or advance, steer
 * around obstacles, cap speed and fire. Firing waits until reloading and switchingStates are both
 * false, and if a boss fight is already flagged the object spawns enemyToReplace and destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShootingEnemyBOSS : MonoBehaviour
{
    /// <summary>
    /// UpdateState maps DEFAULT, BURSTSPREAD and SNIPER to bossStates indices 0, 1 and 2, so the
    /// array needs at least three entries.
    /// </summary>
    private enum AttackState
    {
        DEFAULT,
        BURSTSPREAD,
        SNIPER
    }

    private AttackState attackState;

    /// <summary>
    /// Set true for stateSwitchTime seconds after each UpdateState; it blocks new shots and breaks
    /// out of volleys already in progress.
    /// </summary>
    private bool switchingStates;

    [Header("Unique Boss Settings")]
    public ShootingBossState[] bossStates;

    public GameObject enemyToReplace;

    [Header("Type & Type Settings")]
    public bool burstFire;
    public int numberOfRounds = 3;
    public float burstRate = 6f;
    [HideInInspector]
    public GameObject projectile;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4f;
    public float patrolDistance = 4f;
    public float fireRate = 1f;
    public float lookSpeed = 8f;
    public GameObject shootEffect;
    [HideInInspector]
    public List<Transform> firePoints = new List<Transform>();
    public float stateDuration = 15f;
    public float stateSwitchTime = 0.5f;

    public ParticleSystem stateSwitchEffect;
    public SpriteRenderer[] spriteRenderers;

    RaycastHit2D playerCheck;
    private bool lineOfSight;

    private GameObject player;
    bool reloading = true;
    int layerMask;
    int playerCheckLayerMask;
    Vector3 playerPos;
    RaycastHit2D rayHit;
    int avoidDir;
    bool dirChosen;
    /// <summary>
    /// 999 means no profile has been picked yet; ChooseState treats it like 2, so its first call
    /// lands on DEFAULT.
    /// </summary>
    int currentStateIndex = 999;

    // Start is called before the first frame update
    void Start()
    {
        // Both masks are built by inverting a fixed bit set, so the rays hit every layer except
        // those bits.
        layerMask = 27344896;
        layerMask = ~layerMask;
        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;
        player = GameObject.Find("Player");
        InvokeRepeating("CastRays", 0f, 0.05f);
        InvokeRepeating("ChooseState", 0f, stateDuration);
        // Applies index 0 right away, because attackState starts at DEFAULT, its default enum
        // value.
        UpdateState();
        // Only one boss may be active; a second one swaps itself for enemyToReplace.
        if (FindObjectOfType<WaveSpawner>().bossFight)
        {
            Instantiate(enemyToReplace, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
        else
        {
            FindObjectOfType<WaveSpawner>().bossFight = true;
        }
        // reloading starts true, so no shot fires before enemyControl.timeBeforeAttacking has
        // passed.
        StartCoroutine(WaitToAttack());
    }

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    /// <summary>
    /// Advances DEFAULT to BURSTSPREAD to SNIPER and back. For example, index 0 becomes 1 and
    /// selects BURSTSPREAD, while index 2 wraps to 0.
    /// </summary>
    void ChooseState()
    {
        if(currentStateIndex == 999 || currentStateIndex == 2)
        {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }
        else if(currentStateIndex == 0)
        {
            attackState = AttackState.BURSTSPREAD;
            currentStateIndex = 1;
        }
        else if(currentStateIndex == 1)
        {
            attackState = AttackState.SNIPER;
            currentStateIndex = 2;
        }
        UpdateState();
    }

    void UpdateState()
    {
        stateSwitchEffect.Play();
        switchingStates = true;
        int stateIndex = 0;
        if(attackState == AttackState.DEFAULT)
        {
            stateIndex = 0;
        }
        else if(attackState == AttackState.BURSTSPREAD)
        {
            stateIndex = 1;
        }
        else if(attackState == AttackState.SNIPER)
        {
            stateIndex = 2;
        }
        burstFire = bossStates[stateIndex].burstFire;
        // Burst values are copied only for a bursting profile, so a non-burst profile keeps the
        // previous profile's numbers.
        if (burstFire)
        {
            numberOfRounds = bossStates[stateIndex].numberOfRounds;
            burstRate = bossStates[stateIndex].burstRate;
        }
        moveForce = bossStates[stateIndex].moveForce;
        maxVelocity = bossStates[stateIndex].maxVelocity;
        fireDistance = bossStates[stateIndex].fireDistance;
        patrolDistance = bossStates[stateIndex].patrolDistance;
        fireRate = bossStates[stateIndex].fireRate;
        lookSpeed = bossStates[stateIndex].lookSpeed;
        projectile = bossStates[stateIndex].projectile;
        firePoints = bossStates[stateIndex].firePoints.ToList();
        for(int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sprite = bossStates[stateIndex].newSprite;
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
        // A 1.25-unit probe ahead of rayPos; FixedUpdate sidesteps when it hits anything not
        // tagged Player.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);
        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player, sight is assumed, so range checks use the last stored playerPos.
            lineOfSight = true;
        }
        ChoseDir();
    }

    void CheckLineOfSight()
    {
        // Sight counts only when the first collider on the unlimited ray toward the player is
        // tagged Player, so a wall in between blocks it.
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
        if (player != null)
        {
            playerPos = player.transform.position;
        }
        Vector3 dir = playerPos - transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // The 90-degree offset aims the local up axis at the player. Lerp by lookSpeed *
        // Time.deltaTime turns only part of the way each step.
        Quaternion targetRotation = Quaternion.Euler(0, 0, angle - 90);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);
        if(dir.magnitude <= fireDistance && !reloading && lineOfSight && !switchingStates)
        {
            ShootPlayer();
        }
        // Inside patrolDistance with sight, the boss backs off at a third of moveForce, otherwise
        // it thrusts forward. For example, moveForce 3 gives 1 backward versus 3 forward.
        if (dir.magnitude <= patrolDistance && lineOfSight)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce);
        }
        // The sidestep pushes along local x toward the side chosen in avoidDir and also backward,
        // away from the obstacle ahead.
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

        if (rb.velocity.magnitude > maxVelocity)
        {
            // ClampMagnitude keeps the direction but cuts the speed to maxVelocity.
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    private void ShootPlayer()
    {
        // Reload starts first so reloading is already true on the next step. Burst profiles fire
        // through FireBurst, and others fire one bullet from every fire point at once.
        StartCoroutine(Reload());
        if (burstFire)
        {
            StartCoroutine(FireBurst());
        }
        else
        {
            shootSound.Play();
            for (int i = 0; i < firePoints.Count; i++)
            {
                if (switchingStates)
                {
                    break;
                }
                Instantiate(shootEffect, firePoints[i].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);
                GameObject newBullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            }
        }
    }

    /// <summary>
    /// Fires numberOfRounds volleys from every fire point, 1/burstRate seconds apart. For example,
    /// 3 rounds at burstRate 6 span about 0.33 s. A state switch ends the volley and then the
    /// burst.
    /// </summary>
    IEnumerator FireBurst()
    {
        for (int i = 0; i < numberOfRounds; i++)
        {
            shootSound.Play();
            for (int d = 0; d < firePoints.Count; d++)
            {
                if (switchingStates)
                {
                    break;
                }
                Instantiate(shootEffect, firePoints[d].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);
                GameObject newBullet = Instantiate(projectile, firePoints[d].position, firePoints[d].rotation);
            }
            if (switchingStates)
            {
                break;
            }
            yield return new WaitForSeconds(1f / burstRate);
        }
    }

    /// <summary>
    /// Sets reloading true, waits 1/fireRate seconds and then clears it. For example, fireRate 0.5
    /// gives a 2 s gap between shots.
    /// </summary>
    IEnumerator Reload()
    {
        reloading = true;
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    void ChoseDir()
    {
        // Picks a side only after the 4-second hold from CheckIfDirWorks expires. It compares
        // full-length rays cast left and right; avoidDir 0 pushes toward local +x and 1 toward
        // local -x.
        if(!dirChosen)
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
    /// Holds the chosen side for 4 s so the 0.05 s polling doesn't flip it back and forth.
    /// </summary>
    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }
}
