/*
 * Drives a boss that always pushes toward the player, steers around obstacles ahead and alternates
 * between two states every stateDuration seconds. ChooseState flips between DEFAULT and BLADE, and
 * UpdateState copies the matching bossStates entry into the speed, turning, shield and blade
 * fields and the shield animator. Repeating calls from Start keep the graphics child unrotated,
 * refresh the forward ray and dodge side, and every 2 s give a blade state a one-second speed
 * burst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloatingEnemyBOSS : MonoBehaviour
{
    enum AttackState {DEFAULT, BLADE};
    AttackState attackState;

    bool switchingStates;
    [Header("Unique Boss Settings")]
    public FloatingBossState[] bossStates;
    public GameObject enemyToReplace;

    [Header("Special Attributes")]
    public bool shielded;
    public bool blade;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public Transform rayPos;
    public GameObject graphics;
    public SpriteRenderer[] spriteRenderers;
    public ParticleSystem stateSwitchEffect;
    public Animator shieldAnimator;
    public Rotator graphicRotator;

    [Header("Enemy Settings")]
    public float moveForce = 1;
    public float maxVelocity = 5;
    public float lookSpeed = 8;
    public bool smartMovement = true;
    public float stateDuration = 15;
    public float stateSwitchTime = 0.5f;

    GameObject player;

    int avoidDir = 0;
    bool dirChosen = false;
    int layerMask;

    /// <summary>
    /// 999 means no state has been chosen yet, so the first ChooseState call picks DEFAULT.
    /// </summary>
    int currentStateIndex = 999;

    private void Start()
    {
        // Inverting the constant's bits makes the rays hit every layer except those set in it.
        layerMask = 27344896;
        layerMask = ~layerMask;

        player = GameObject.Find("Player");

        // Resets the graphics child to identity rotation about 120 times a second, undoing the
        // body's turn toward the player.
        InvokeRepeating("FixRotation", 0, 0.008333f);
        InvokeRepeating("CastRays", 0, 0.05f);
        InvokeRepeating("BladeTime", 0, 2);

        InvokeRepeating("ChooseState", 0, stateDuration);
        UpdateState();

        // Only one boss fight runs at a time: a second boss spawns enemyToReplace at its spot and
        // removes itself.
        if (FindObjectOfType<WaveSpawner>().bossFight)
        {
            Instantiate(enemyToReplace, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
        else
        {
            FindObjectOfType<WaveSpawner>().bossFight = true;
        }
    }

    void ChooseState()
    {
        // Alternates the two states; with stateDuration 15, each lasts 15 s.
        if (currentStateIndex == 999 || currentStateIndex == 1)
        {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }
        else if (currentStateIndex == 0)
        {
            attackState = AttackState.BLADE;
            currentStateIndex = 1;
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
        else if (attackState == AttackState.BLADE)
        {
            index = 1;
        }

        graphicRotator.speed = bossStates[index].rotatorSpeed;

        shielded = bossStates[index].shielded;
        // The animator's SHIELDED bool mirrors the state's shielded flag.
        if (shielded)
        {
            shieldAnimator.SetBool("SHIELDED", true);
        }
        else
        {
            shieldAnimator.SetBool("SHIELDED", false);
        }

        blade = bossStates[index].blade;

        moveForce = bossStates[index].moveForce;
        maxVelocity = bossStates[index].maxVelocity;
        lookSpeed = bossStates[index].lookSpeed;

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

        ChoseDir();
    }

    void FixRotation()
    {
        graphics.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// While blade is set, every 2 s the cap jumps to 8 for 1 s and then drops to 4, replacing the
    /// BLADE entry's maxVelocity.
    /// </summary>
    void BladeTime()
    {
        if (blade)
        {
            StartCoroutine(BladeRefresh());
        }
    }

    IEnumerator BladeRefresh()
    {
        maxVelocity = 8;
        yield return new WaitForSeconds(1);
        // A switch to DEFAULT meanwhile has set that state's speed, which stays.
        if (blade)
        {
            maxVelocity = 4;
        }
    }

    Vector3 playerPos;
    RaycastHit2D rayHit;

    void FixedUpdate()
    {
        if (player != null)
        {
            playerPos = player.transform.position;
        }

        #region Rotation
        Vector3 difference = playerPos - transform.position;
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;

        Quaternion rot = Quaternion.Euler(0, 0, rotationZ - 90);
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);
        #endregion

        #region Movement
        // There is no backing-off range here: the boss pushes forward along local up on every
        // step.
        rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);

        // When the forward ray hits anything but the player, a sideways push toward avoidDir plus
        // a backward push steers the boss around it.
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

        // The velocity cap applies every step, so the blade burst works only by raising
        // maxVelocity.
        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
        #endregion
    }

    void ChoseDir()
    {
        if (!dirChosen)
        {
            // With smartMovement, the side with more room wins, and equal distances leave avoidDir
            // unchanged.
            if (smartMovement)
            {
                RaycastHit2D rightDir = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
                RaycastHit2D leftDir = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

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
            }
            else
            {
                // Random.Range(1, 3) returns 1 or 2, so each side has an even chance.
                if (Random.Range(1, 3) == 1)
                {
                    avoidDir = 0;
                }
                else
                {
                    avoidDir = 1;
                }
            }

            if (!dirChosen)
            {
                // Locks the chosen side for 4 s so it does not change on every 0.05 s ray pass.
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
