/*
 * Drives a boss enemy that turns toward the player and fires projectile prefabs. It moves through
 * three attack states in a cycle, and each state loads its tuning, projectile, shoot effect, fire
 * points and sprite from bossStates. Start schedules CastRays every 0.05 s to refresh the obstacle
 * probe, line of sight and dodge side, and ChooseState every stateDuration seconds. FixedUpdate
 * aims, moves and calls ShootPlayer when its gates pass. ShootPlayer fires either one volley, with
 * one projectile per fire point, or a burst of volleys through FireBurst, and a state switch cuts
 * either one short.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SeekshotEnemyBOSS : MonoBehaviour 
{
    [Header("Unique Boss Settings")]
    public SeekshotBossState[] bossStates;
    public GameObject enemyToReplace;

    /// <summary>
    /// UpdateState overwrites this group, and numberOfRounds and burstRate only when the new state
    /// uses burst fire. A non-burst state keeps the previous burst values.
    /// </summary>
    [Header("Type & Type Settings")]
    public bool burstFire;
    public int numberOfRounds = 3;
    public float burstRate = 6f;
    [HideInInspector]
    public GameObject projectile;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4f;
    public float patrolDistance = 4f;
    public float fireRate = 1f;
    public float lookSpeed = 8;
    /// <summary>
    /// Replaced from the current state as a new list, so each volley spawns one projectile per
    /// entry.
    /// </summary>
    [HideInInspector]
    public List<Transform> firePoints = new List<Transform>();
    public float stateDuration = 15f;
    public float stateSwitchTime = 0.5f;
    private AttackState attackState;
    private bool switchingStates = false;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;

    public GameObject shootEffect;

    public ParticleSystem stateSwitchEffect;

    public SpriteRenderer[] spriteRenderers;

    GameObject player;

    /// <summary>
    /// Starts true. WaitToAttack clears it after enemyControl.timeBeforeAttacking.
    /// </summary>
    bool reloading = true;

    /// <summary>
    /// 999 means no state has been chosen yet. ChooseState moves it to 0, then 1, then 2, then back
    /// to 0.
    /// </summary>
    int currentStateIndex = 999;
    int avoidDir;
    bool dirChosen = false;

    int layerMask;
    int playerCheckLayerMask;
    Vector3 playerPos;

    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;
    bool lineOfSight = false;

    void Start()
    {
        layerMask = 27344896;
        layerMask = ~layerMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        player = GameObject.Find("Player");
        InvokeRepeating("CastRays", 0, 0.05f);

        InvokeRepeating("ChooseState", 0f, stateDuration);

        // attackState still holds DEFAULT, so this loads bossStates[0] before the first scheduled
        // ChooseState.
        UpdateState();

        // Only one boss may run at a time. A second one spawns enemyToReplace and destroys itself
        // at the end of the frame.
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

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    void ChooseState()
    {
        if (currentStateIndex == 999 || currentStateIndex == 2)
        {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }

        else if (currentStateIndex == 0)
        {
            attackState = AttackState.BURSTFIRE;
            currentStateIndex = 1;
        }

        else if (currentStateIndex == 1)
        {
            attackState = AttackState.BIGSHOT;
            currentStateIndex = 2;
        }

        UpdateState();
    }

    void UpdateState()
    {
        stateSwitchEffect.Play();

        switchingStates = true;

        int index = 0;

        if (attackState == AttackState.DEFAULT)
        {
            index = 0;
            
        }
        else if (attackState == AttackState.BURSTFIRE)
        {
            index = 1;
        }
        else if (attackState == AttackState.BIGSHOT)
        {
            index = 2;
        }

        // Only a burst state replaces the round count and rate. Other states leave them unchanged.
        burstFire = bossStates[index].burstFire;
        if (burstFire)
        {
            numberOfRounds = bossStates[index].numberOfRounds;
            burstRate = bossStates[index].burstRate;
        }
        moveForce = bossStates[index].moveForce;
        maxVelocity = bossStates[index].maxVelocity;
        fireDistance = bossStates[index].fireDistance;
        patrolDistance = bossStates[index].patrolDistance;
        fireRate = bossStates[index].fireRate;
        lookSpeed = bossStates[index].lookSpeed;
        projectile = bossStates[index].projectile;
        shootEffect = bossStates[index].shootEffect;
        firePoints = bossStates[index].firePoints.ToList();

        // Every renderer listed gets the new state's sprite.
        for (int i = 0; i < spriteRenderers.Length; i++)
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
        if (player != null)
        {
            playerPos = player.transform.position;
        }

        Vector3 dir = playerPos - transform.position;
        float angle = (Mathf.Atan2(dir.y, dir.x)) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.Euler(0, 0, angle - 90f);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);
        // Unlike the laser boss, there is no startup delay here beyond WaitToAttack, and firing
        // ignores whether a previous burst is still running.
        if (dir.magnitude <= fireDistance && reloading == false && lineOfSight == true && switchingStates == false)
        {
            ShootPlayer();
        }
        if (dir.magnitude <= patrolDistance && lineOfSight == true)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }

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

        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }
    void ShootPlayer()
    {
        // Reload starts when the volley starts, so the 1/fireRate interval is counted from the
        // first round, not the last.
        StartCoroutine(Reload());

        if (burstFire)
        {
            StartCoroutine(FireBurst());
        }
        else
        {
            shootSound.Play();
            for(int i = 0; i < firePoints.Count; i++)
            {   
                // A state switch ends the volley at the current fire point, so later fire points
                // do not fire.
                if (switchingStates == true)
                {
                    break;
                }
                Instantiate(shootEffect, firePoints[i].position + new Vector3 (0, 0, 0.1f), Quaternion.identity);
                GameObject bullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            }
        }
    }

    /// <summary>
    /// Fires numberOfRounds volleys, waiting 1/burstRate seconds after each one. For example, 3
    /// rounds at a rate of 6 fire at about 0, 0.17 and 0.33 s. The inner break only leaves the
    /// fire-point loop, and the check after it ends the whole burst.
    /// </summary>
    IEnumerator FireBurst()
    {
        for (int i = 0; i < numberOfRounds; i++)
        {
            shootSound.Play();
            for(int a = 0; a < firePoints.Count; a++)
            {
                if (switchingStates == true)
                {
                    break;
                }
                Instantiate(shootEffect, firePoints[a].position + new Vector3 (0, 0, 0.1f), Quaternion.identity);
                GameObject bullet = Instantiate(projectile, firePoints[a].position, firePoints[a].rotation);
            }
            if (switchingStates == true)
            {
                break;
            }
            yield return new WaitForSeconds(1f / burstRate);
        }
    }

    /// <summary>
    /// Lasts 1/fireRate seconds. For example, fireRate 1 allows one volley or burst start per
    /// second.
    /// </summary>
    IEnumerator Reload()
    {
        reloading = true;
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    void ChoseDir() //Chooses a direction to move based on the most open space
    {
        if(dirChosen == false)
        {
            RaycastHit2D rightHit = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D leftHit = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = rightHit ? rightHit.distance : Mathf.Infinity;
            float left = leftHit ? leftHit.distance : Mathf.Infinity;
            // On a tie, including both rays missing, avoidDir keeps its previous value. The choice
            // is then locked for 4 s.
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
        BURSTFIRE,
        BIGSHOT
    }
}
