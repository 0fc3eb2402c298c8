/*
 * Steers a flying enemy that turns toward the player, or toward a random point on the main menu,
 * and pushes itself along its own up axis. CastRays runs every 0.05 s: it probes ahead and,
 * through ChoseDir, picks a dodge side that stays locked for four seconds. FixedUpdate reads the
 * probe and the side to add a sideways force. The stun flag on EnemyControl stops thrust, halves
 * the speed cap and switches the trails off, and blade enemies switch their speed cap on a
 * two-second cycle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

public class FloatingEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")] public bool mainMenuEnemy;
    private float targetUpdateRate;
    [Header("Special Attributes")] public bool blade;
    [Header("Enemy Settings")] public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float lookSpeed = 8f;
    public bool smartMovement = true;
    [Header("Unity Setup")] public Rigidbody2D rb;
    public Transform rayPos;
    public GameObject graphics;
    public EnemyControl enemyControl;
    public TrailRenderer[] trails;
    private GameObject player;
    private int avoidDir;
    private bool dirChosen;
    private int layerMask;
    private Vector3 playerPos;
    private RaycastHit2D rayHit;
    private Vector3 targetPos;
    private bool stunSet;

    private void Start()
    {
        // Sets the bits for layers 14, 16, 21, 23 and 24 and then inverts them, so every raycast
        // that uses this mask ignores exactly those layers.
        layerMask = 1 << 14 | 1 << 16 | 1 << 21 | 1 << 23 | 1 << 24;
        layerMask = ~layerMask;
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

        // Resets the graphics child to identity rotation about 120 times a second, so the body
        // turns toward the target while the graphics keep a fixed orientation.
        InvokeRepeating(nameof(FixRotation), 0f, 0.008333f);
        InvokeRepeating(nameof(CastRays), 0f, 0.05f);
        if(blade == true)
        {
            // Each 2 s cycle raises the cap to 8 for one second through BladeRefresh and then
            // drops it to 4.
            InvokeRepeating(nameof(BladeTime), 0f, 2f);
        }
    }

    private void RandomizeTarget()
    {
        // Targets fall within x of -22 to 22 and y of -4.5 to 4.5, and the next pick comes 1 to 3
        // seconds later.
        var randomX = Random.Range(-22f, 22f);
        var randomY = Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(randomX, randomY, 0f);
        targetUpdateRate = Random.Range(1.0f, 3.0f);
        Invoke(nameof(RandomizeTarget), targetUpdateRate);
    }

    private void CastRays()
    {
        // Looks 1.25 units ahead along the local up axis. FixedUpdate dodges only while this
        // stored hit is something other than the player.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);
        ChoseDir();
    }

    private void FixRotation()
    {
        graphics.transform.rotation = Quaternion.identity;
    }

    private void BladeTime()
    {
        StartCoroutine(BladeRefresh());
    }

    private IEnumerator BladeRefresh()
    {
        // A phase that begins while the enemy is stunned leaves maxVelocity unchanged, so a stun
        // can keep either 8 or 4 in place across the cycle.
        if (enemyControl.stunned == false)
        {
            maxVelocity = 8f;
        }
        yield return new WaitForSeconds(1f);
        if (enemyControl.stunned == false)
        {
            maxVelocity = 4f;
        }
    }

    private void FixedUpdate()
    {
        Vector3 playerDir = new Vector3();

        if(player != null)
        {
            playerPos = player.transform.position;
            playerDir = playerPos - transform.position;
        }
        else
        {
            // Outside the main menu with no player, playerPos keeps its last recorded value, which
            // is zero if the player was never found.
            if(mainMenuEnemy == true)
            {
                playerDir = targetPos - transform.position;
            }
            if(mainMenuEnemy == false)
            {
                playerDir = playerPos - transform.position;
            }
        }


        // Look at player
        var angle = Mathf.Atan2(playerDir.y, playerDir.x) * Mathf.Rad2Deg;
        // Atan2 measures from the x axis while the body moves along its up axis, hence the 90
        // degree offset: a target straight above gives 90, which becomes a rotation of 0. Each
        // step, Lerp covers lookSpeed times the step of the remaining turn, for example 8 × 0.02 =
        // 0.16 with a 0.02 s fixed step.
        var targetRotation = Quaternion.Euler(0, 0, angle - 90);
        transform.rotation =
            Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);

        // stunSet remembers the last stun state seen, so the trails switch only on the step a stun
        // begins or ends.
        if (enemyControl.stunned == true && stunSet == false)
        {
            stunSet = true;
            for(int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = false;
            }
        }
        else if (enemyControl.stunned == false && stunSet == true)
        {
            stunSet = false;
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = true;
            }
        }

        if (enemyControl.stunned == false)
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);

            if (rayHit)
            {
                if (!rayHit.collider.CompareTag("Player"))
                {
                    // Side 0 pushes right and backward and side 1 pushes left and backward, both
                    // at moveForce in local space.
                    if (avoidDir == 0)
                        rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
                    else if (avoidDir == 1)
                        rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
                }
            }
        }

        // Clamp their velocity
        if (rb.velocity.magnitude > maxVelocity || enemyControl.stunned)
        {
            if (enemyControl.stunned == true)
            {
                // Stunned enemies are clamped to half speed.
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity / 2);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
        }
    }

    private void ChoseDir()
    {
        if (!dirChosen)
        {
            if (smartMovement)
            {
                var rightHit = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
                var leftHit = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

                // A ray that hits nothing reports distance 0, yet its side is the open one.
                float right = rightHit ? rightHit.distance : Mathf.Infinity;
                float left = leftHit ? leftHit.distance : Mathf.Infinity;
                // The dodge goes toward the side whose wall is farther away. Equal distances,
                // including two misses, keep the previous side.
                if (right > left)
                    avoidDir = 0;
                if (left > right)
                    avoidDir = 1;
            }
            else
            {
                // Integer Random.Range excludes its maximum, so this returns 1 or 2 with an even
                // split.
                if (Random.Range(1, 3) == 1)
                    avoidDir = 0;
                else
                    avoidDir = 1;
            }

            // The coroutine sets dirChosen before its first wait, so no new side is picked for the
            // next four seconds.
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
