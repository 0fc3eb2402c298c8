/*
 * Moves a 2D rigidbody toward a random point chosen every one to three seconds. While that point
 * is within chargeDistance, it fires an impulse along its facing, plays a sound and starts every
 * booster particle system. ChargePlayer raises maxVelocity to maxVelocityWhileCharge, and after
 * 1/chargeRate seconds the RechargeBoost coroutine restores the value saved in ogMaxVelocity and
 * clears the recharging flag that blocks the next charge. Inside patrolDistance the body backs off
 * at a third of moveForce, and obstacle avoidance holds a chosen side for four seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MMEnemy2 : MonoBehaviour
{
    public ParticleSystem[] boosters;

    [Header("Sound Setup")]
    public AudioSource chargeSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float maxVelocityWhileCharge = 7f;
    float ogMaxVelocity;
    public float chargeRate = 1f;
    public float chargeDistance = 4f;
    public float patrolDistance = 4f;
    public float chargeForce = 50f;
    public float lookSpeed = 8f;
    bool recharging;
    int avoidDir = 0;
    bool dirChosen;

    int layerMask;
    Vector3 target;
    float targetUpdateRate;

    void Start()
    {
        // Raycasts use every layer except layer 14.
        layerMask = 1 << 14;
        layerMask = ~layerMask;

        // Stored before any charge can change maxVelocity, so RechargeBoost has the configured cap
        // to restore.
        ogMaxVelocity = maxVelocity;

        targetUpdateRate = Random.Range(1f, 3f);
        // Each call schedules the next after its own new random interval.
        Invoke("ChangeTargetPos", 0f);
    }

    public void ChangeTargetPos()
    {
        float posX = Random.Range(-22f, 22f);
        float posY = Random.Range(-4.5f, 4.5f);

        target = new Vector3(posX, posY, 0f);
        targetUpdateRate = Random.Range(1f, 3f);
        Invoke("ChangeTargetPos", targetUpdateRate);
    }

    private void FixedUpdate()
    {
        Vector3 lookPos = target - transform.position;

        float angle = Mathf.Atan2(lookPos.y, lookPos.x) * Mathf.Rad2Deg;
        Quaternion targetRotation = Quaternion.Euler(0f, 0f, angle - 90);
        // The 90 degree offset turns local up toward the target. Lerp by lookSpeed *
        // Time.deltaTime turns 16 percent of the remaining angle per step with lookSpeed 8 and the
        // default 0.02 s fixed step, since Time.deltaTime in FixedUpdate is the fixed step.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);

        // This is the same as a distance of at most chargeDistance to the current target point.
        if (lookPos.magnitude < chargeDistance || lookPos.magnitude == chargeDistance)
        {
            if (!recharging)
            {
                ChargePlayer();
            }
        }

        if (lookPos.magnitude < patrolDistance || lookPos.magnitude == patrolDistance)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }

        RaycastHit2D hit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);
        Debug.DrawRay(rayPos.position, rayPos.up, Color.blue);

        if (hit && !hit.collider.CompareTag("Player"))
        {
            ChoseDir();

            if (avoidDir == 0)
            {
                rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
            }
        }

        // ClampMagnitude keeps the direction and scales the length: a velocity of (6, 8), length
        // 10, becomes (3, 4) under a cap of 5.
        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }

        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    void ChargePlayer()
    {
        StartCoroutine(RechargeBoost());
        // Raising the cap first keeps the clamp later in this FixedUpdate from cutting the impulse
        // back to the normal speed; with defaults the charge tops out at 7 instead of 5.
        maxVelocity = maxVelocityWhileCharge;

        // An impulse changes momentum at once, so with mass 1 and the default 50 the speed jumps
        // by 50 before the clamp.
        rb.AddRelativeForce(Vector2.up * chargeForce, ForceMode2D.Impulse);

        chargeSound.Play();

        for (int i = 0; i < boosters.Length; ++i)
        {
            boosters[i].Play();
        }
    }

    IEnumerator RechargeBoost()
    {
        recharging = true;
        // A chargeRate of 0.5 gives a 2 s charge window at the raised cap.
        yield return new WaitForSeconds(1f / chargeRate);
        maxVelocity = ogMaxVelocity;
        recharging = false;
    }

    void ChoseDir()
    {
        if (!dirChosen)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, rayPos.right, Color.red);

            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, -rayPos.right, Color.blue);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = hitRight ? hitRight.distance : Mathf.Infinity;
            float left = hitLeft ? hitLeft.distance : Mathf.Infinity;
            if (right > left)
            {
                avoidDir = 0;
            }

            if (left > right)
            {
                avoidDir = 1;
            }


            StartCoroutine(CheckIfDirWorks());
        }
    }

    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;

        yield return new WaitForSeconds(4);

        dirChosen = false;
    }
}
