using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fired with an impulse in its local up direction, then destroyed on hit, when bounces run out, or
/// after lifetime seconds.
/// </summary>
public class PlayerProjectile : MonoBehaviour
{
    [Header("Projectile Attributes")]
    public float damage = 20f;
    public float speed = 1f;
    public float lifetime = 5f;

    [Header("Special Attributes")] // Relevant only to special weapons
    public bool piercing;
    public bool explosive;

    /// <summary>
    /// Counts down by one on every non-explosive collision; once it drops below zero, Update
    /// destroys the bullet. So 0 means the first collision also ends it, and 2 allows two bounce
    /// effects before the third collision.
    /// </summary>
    public float numberOfBounces;

    public float explosionRadius = 1f;

    [Header("Unity Setup")]
    // Unity setup
    public Rigidbody2D rb;
    public GameObject hitEffect; // The effect thats added when hitting something
    public GameObject bounceEffect; // The effect thats added when bouncing against something
    public Collider2D normalCollider; // Normal Bullet Collider (no trigger)
    public Collider2D piercingTrigger; // Trigger when the bullet is piercing and passes through enemies

    [Header("Old Cosmetic Arrays")]
    // Useless Arrays
    public GameObject[] hitEffects;
    public GameObject[] bounceEffects;

    // Private Variables
    private float stunChance;
    private float stunAtempt;

    private Vector3 impactPosition; // Where the bullet impacted the enemy
    private bool alreadyDestroyed; // If the bullet is already destroyed, prevents lifetime coroutine to run
    private bool stun; // If the bullet will stun a beetle or not
    private bool shieldHit; // If the bullet hit a shield 

    void Start()
    {
        // Sophisticated way to pass the gamemode effect to the damage
        damage = damage * SaveManager.Instance.state.damageMult;

        if (SaveManager.Instance.IsOffensiveSkillUnlocked(12))
        {
            // With offensive skill 12, mass is 15 and the impulse is speed * 30. The velocity gain
            // is impulse / mass, so it comes out at twice what a unit-mass body would get from
            // speed alone.
            rb.mass = 15f;
            rb.AddRelativeForce(Vector2.up * speed * 15f * 2, ForceMode2D.Impulse);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * speed, ForceMode2D.Impulse); // Automatically adding force without rb.velocity * force
        }

        // Those cause certain feel to be attached to the bullets and damage
        // to the rest of the enemies inside the hitbox if its a piercing bullet
        if (piercing)
        {
            // Piercing bullets keep only the trigger, so enemies are handled in OnTriggerEnter2D
            // instead of OnCollisionEnter2D.
            normalCollider.enabled = false;
        }
        else
        {
            // The others keep only the solid collider, so an enemy they hit takes damage once.
            piercingTrigger.enabled = false;
        }

        // Assignes stun chance
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(10))
        {
            // Skill 10 is checked before skill 7, so with both unlocked the chance is 0.05, not
            // the sum. With neither unlocked it stays 0, and since Random.Range can return 0,
            // stunning is still possible but very rare.
            stunChance = 0.05f;
        }
        else if (SaveManager.Instance.IsOffensiveSkillUnlocked(7))
        {
            stunChance = 0.025f;
        }

        // Assignes the random number for the stun attempt
        stunAtempt = Random.Range(0f, 1f);

        // A successfull attempt at stunning an enemy
        if (stunAtempt <= stunChance)
        {
            // The stun roll is made once per bullet, so every enemy hit through the collision path
            // gets the same result.
            stun = true;
        }

        StartCoroutine(StartLifetime());
    }

    private void Update()
    {
        // No more bounces left, hit the enemy and get destroyed
        if(numberOfBounces < 0 && !alreadyDestroyed)
        {
            // Checked every frame because the bounce counter is lowered in the collision callback;
            // this destroys the bullet on the frame after its last allowed collision, unless that
            // collision already ended it with Hit().
            Hit();
        }
    } // Replaced Old Collision Algorithm
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Stored before branching so Hit() spawns the effect at the contact point, not at the
        // bullet's centre.
        impactPosition = collision.contacts[0].point;

        if (!explosive)
        {
            if (collision.collider.CompareTag("Enemy"))
            {
                collision.collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, stun);
                // Enemies, barrels and shields end the bullet at once. Blocks do not, so hitting a
                // block only uses up a bounce.
                Hit();
            }
            else if (collision.collider.CompareTag("Explosive Barrel"))
            {
                collision.collider.GetComponent<ExplosiveBarrel>().TakeDamage(damage);

                Hit();
            }
            else if (collision.collider.CompareTag("Destroyable Block"))
            {
                collision.collider.GetComponent<DestroyableBlock>().TakeDamage(damage);
            }
            // Small shield
            else if (SaveManager.Instance.IsOffensiveSkillUnlocked(11) && collision.collider.CompareTag("Enemy Shield"))
            {
                collision.collider.GetComponent<EnemyShield>().TakeDamage(damage);
                Hit();
            }

            // Bounces if there still are bounces left
            if (numberOfBounces != 0)
            {
                // Shows the bounce effect only while bounces remain. The decrement below still
                // runs after Hit(), because Destroy takes effect at the end of the frame.
                Instantiate(bounceEffect, impactPosition, Quaternion.identity);
            }
            numberOfBounces--;
        }
        else
        {
            
            // Explosive bullets damage everything with a matching tag inside explosionRadius
            // around the bullet, and never bounce.
            Collider2D[] objectsHit = Physics2D.OverlapCircleAll(transform.position, explosionRadius);

            foreach (Collider2D objectHit in objectsHit)
            {
                if (objectHit.CompareTag("Enemy"))
                {
                    objectHit.GetComponentInParent<EnemyControl>().TakeDamage(damage, stun);
                }
                else if (objectHit.CompareTag("Destroyable Block"))
                {
                    objectHit.GetComponentInParent<DestroyableBlock>().TakeDamage(damage);
                }
                else if (objectHit.CompareTag("Explosive Barrel"))
                {
                    objectHit.GetComponent<ExplosiveBarrel>().TakeDamage(damage);
                }
                // Kills small shield
                else if (SaveManager.Instance.IsOffensiveSkillUnlocked(11) && objectHit.CompareTag("Enemy Shield"))
                {
                    objectHit.gameObject.GetComponent<EnemyShield>().TakeDamage(damage);
                }

            }
            
            Hit();
            
        }

        
    }
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.CompareTag("Enemy Shield"))
        {
            if (SaveManager.Instance.IsOffensiveSkillUnlocked(11)) // Unlocks the ability to dispell shields
            {
                // With skill 11 the shield takes damage and the bullet carries on. Without it, the
                // bullet is consumed and enemies behind the shield are spared by the shieldHit
                // flag.
                collider.GetComponent<EnemyShield>().TakeDamage(damage);
            }
            else // Triggers a hit in the projectile and triggers the break animation in the shield
            {
                shieldHit = true;
                TriggerHitShield(null);
            }
            return;
        }

        if (collider.CompareTag("Enemy") && !shieldHit)
        {
            // Assignes the random number for the stun attempt
            stunAtempt = Random.Range(0f, 1f);

            // A successfull attempt at stunning an enemy
            if (stunAtempt <= stunChance)
            {
                collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, true);
            }
            else
            {
                collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, false);
            }
            Instantiate(hitEffect, transform.position, Quaternion.identity);
        }
        else if (collider.CompareTag("Explosive Barrel"))
        {
            collider.GetComponent<ExplosiveBarrel>().TakeDamage(damage);
        }
        else if (collider.CompareTag("Destroyable Block"))
        {
            collider.GetComponent<DestroyableBlock>().TakeDamage(damage);
        }

        // This if statement allows the combination of piercing
        // shots and explosive shots
        if (!collider.CompareTag("Enemy"))
        {
            // Turns the solid collider back on when the trigger touches anything that is not an
            // enemy, so piercing bullets still stop at or bounce off walls, blocks and barrels.
            normalCollider.enabled = true;
        }
    }

    public void TriggerHitShield(EnemyShield shield)
    {
        if(shield != null)
        {
            shield.TakeDamage(damage);
        }
        // Marks the bullet as consumed so the lifetime coroutine does not spawn a second hit
        // effect.
        alreadyDestroyed = true;
        Instantiate(hitEffect, transform.position, Quaternion.identity);

        Destroy(gameObject);
    }


    public void Hit()
    {
        alreadyDestroyed = true;
            Instantiate(hitEffect, impactPosition, Quaternion.identity);
        
        Destroy(gameObject);
    }

    IEnumerator StartLifetime()
    {
        yield return new WaitForSeconds(lifetime);

        // Guards against a double effect if a hit has already called Destroy but the object is
        // still alive this frame.
        if (!alreadyDestroyed)
        {
            Instantiate(hitEffect, transform.position, Quaternion.identity);

            Destroy(gameObject); // Destroys the bullet after it reached its lifetime
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
