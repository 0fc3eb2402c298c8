/*
 * Aims at the nearest enemy in range whose line of sight is clear, meaning the ray's first hit is
 * a collider tagged Enemy. It turns toward that enemy unless static, fires one projectile from
 * every fire point, then waits 1 / fireRate seconds before it can fire again. Update does the
 * targeting each frame and calls CastRays once per candidate, sharing enemyCollider and
 * targetCheck with the repeating call started in Start. Projectiles take this turret's damage, and
 * defensive skills scale their blast radius.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Turret : MonoBehaviour
{
    [Header("Turret Settings")]
    public int damage;
    public int lookSpeed;
    public float fireRate;
    public float range;

    [Header("Special Settings")]
    public bool isStatic;

    [Header("Unity Setup")]
    public Transform[] firePoints;
    public GameObject projectile;
    public AudioSource shootSound;

    /// <summary>
    /// Kept between frames. If enemies are in range but none is visible, the turret keeps turning
    /// toward the previous aim point, which is the world origin before any enemy has been seen.
    /// </summary>
    private Vector3 target;
    /// <summary>
    /// True while the Reload coroutine waits; Update fires only when it is false.
    /// </summary>
    private bool reloading;

    private RaycastHit2D targetCheck;
    private Collider2D enemyCollider;

    int layerMask;

    private void Start()
    {
        // Sets one bit per listed layer; inverting on the next line makes the raycast ignore
        // exactly those layers and hit every other one.
        layerMask = 1 << 8 | 1 << 10 | 1 << 11 | 1 << 12 | 1 << 15 | 1 << 16 | 1 << 17 | 1 << 18 | 1 << 19 | 1 << 21 | 1 << 23;
        layerMask = ~layerMask;

        // Line of sight is also refreshed every 0.05 s toward the last enemy recorded; Update casts
        // it afresh for each candidate before using it.
        InvokeRepeating("CastRays", 0, 0.05f);
    }

    private void CastRays()
    {
        if (enemyCollider != null)
        {
            // One ray, toward the enemy recorded last.
            targetCheck = Physics2D.Raycast(transform.position, enemyCollider.transform.position - transform.position, Mathf.Infinity, layerMask);
        }
    }

    private void Update()
    {
        // Becomes true only when some candidate's ray first hits an Enemy-tagged collider; it
        // gates firing for this frame only.
        bool noTerrainBetween = false;

        // OverlapCircleAll returns every collider in range, not only enemies, which is why each
        // one is checked by tag below.
        Collider2D[] enemiesInRange = Physics2D.OverlapCircleAll(transform.position, range);

        if (enemiesInRange.Length > 0)
        {
            float shortestDistance = Mathf.Infinity;

            foreach (var enemy in enemiesInRange)
            {
                float distanceFromEnemy = Vector3.Distance(enemy.transform.position, transform.position);

                if (enemy.CompareTag("Enemy"))
                {
                    // Records every tagged enemy in turn, so after the loop it holds the last one
                    // found, not the nearest; the ray is cast toward this one, so its result is its own.
                    enemyCollider = enemy;
                    CastRays();

                    if (distanceFromEnemy < shortestDistance && targetCheck.collider != null)
                    {
                        if (targetCheck.collider.CompareTag("Enemy"))
                        {
                            noTerrainBetween = true;
                            target = enemy.transform.position;
                            shortestDistance = distanceFromEnemy;
                        }
                    }
                }
            }

            // Projectiles are pushed along their local up, so 90 degrees is subtracted from the
            // atan2 angle. An enemy straight to the right (diff 1, 0) gives angle 0 and a z
            // rotation of -90.
            if (!isStatic)
            {
                Vector3 diff = target - transform.position;

                float angle = (Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);
                Quaternion rot = Quaternion.Euler(0f, 0f, angle - 90);

                // t = lookSpeed × deltaTime eases toward the aim. For example, lookSpeed 5 at 60
                // fps covers about 8% of the remaining turn per frame. Quaternion.Lerp clamps t
                // above 1, which gives an instant snap.
                transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);
            }
        }

        if (!reloading && noTerrainBetween)
        {
            ShootEnemy();
        }
    }

    private void ShootEnemy()
    {
        // The coroutine runs up to its first yield right away, so reloading is already true before
        // any later Update.
        StartCoroutine(Reload());
        shootSound.Play();

        for (int i = 0; i < firePoints.Length; i++)
        {
            GameObject newProjectile = Instantiate(projectile, firePoints[i].position, firePoints[i].transform.rotation);

            // These fields are set right after Instantiate and before the projectile's Start runs,
            // so a blast projectile already uses this damage and radius.
            newProjectile.GetComponent<TurretProjectile>().damage = damage;

            // Skills 5 and 2 do not stack. With both unlocked only the 1.5 factor applies, so a
            // radius of 1 becomes 1.5, not 1.8.
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(5))
            {
                newProjectile.GetComponent<TurretProjectile>().blastRadius *= 1.5f;
            }
            else if (SaveManager.Instance.IsDefensiveSkillUnlocked(2))
            {
                newProjectile.GetComponent<TurretProjectile>().blastRadius *= 1.2f;
            }
        }
    }

    IEnumerator Reload()
    {
        reloading = true;

        // fireRate is shots per second: 2 gives a 0.5 s wait. fireRate is a float, so this is
        // float division, and 0 gives an infinite wait.
        yield return new WaitForSeconds((1 / fireRate));

        reloading = false;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, range);
    }
}
