/*
 * A turret shot. On Start it gets an impulse along its local up; a blast shot instead damages
 * every Enemy-tagged collider within blastRadius right away and is destroyed. Otherwise, hitting
 * an enemy or an explosive barrel deals damage and ends the shot, other collisions use up
 * numberOfBounces, and the lifetime coroutine removes the shot if nothing else has.
 * alreadyDestroyed is shared between these paths so that later checks don't end the shot a second
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurretProjectile : MonoBehaviour
{
    [Header("Projectile Attributes")]
    public float damage = 20f;
    public float speed = 1f;
    public float lifetime = 5f;
    public float numberOfBounces;
    public float blastRadius = 1;

    [Header("Special Attributes")]
    public bool blast;
    public GameObject bigBlastEffect;
    public GameObject bigestBlastEffect;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public GameObject hitEffect;
    public GameObject bounceEffect;

    [Header("Old Cosmetic Arrays")]
    public GameObject[] hitEffects;
    public GameObject[] bounceEffects;

    Vector3 impactPosition;

    private bool alreadyDestroyed = false;
    
    void Start()
    {
        StartCoroutine(StartLifetime());

        if (SaveManager.Instance.IsDefensiveSkillUnlocked(11))
        {
            // Skill 11 sets mass 15 and multiplies the impulse by 30. Velocity change is impulse /
            // mass, so the shot moves at 2 × speed instead of speed / mass, which for a mass of 1
            // doubles it, and it also pushes harder on what it hits.
            rb.mass = 15;
            rb.AddRelativeForce(Vector2.up * speed * 15 * 2, ForceMode2D.Impulse);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * speed, ForceMode2D.Impulse);
        }

        // A blast is applied at the spawn position in Start, so this shot never travels.
        if (blast)
        {
            Blast();
        }
    }

    void Blast()
    {
        alreadyDestroyed = true;

        Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.position, blastRadius);

        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i].CompareTag("Enemy"))
            {
                // GetComponentInParent finds the EnemyControl even when the tagged collider sits
                // on a child object.
                enemies[i].GetComponentInParent<EnemyControl>().TakeDamage(damage, false);
            }
        }

        // The size of the effect follows the same skill 5 / skill 2 choice that scaled blastRadius
        // in Turret.
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(5))
        {
            Instantiate(bigestBlastEffect, transform.position, Quaternion.identity);
        }
        else if (SaveManager.Instance.IsDefensiveSkillUnlocked(2))
        {
            Instantiate(bigBlastEffect, transform.position, Quaternion.identity);
        }
        else
        {
            Instantiate(hitEffect, transform.position, Quaternion.identity);
        }

        Destroy(gameObject);
    }

    void Update()
    {
        // Goes below zero only after a collision with numberOfBounces already at 0, so 0 means one
        // bounce-free hit; a collision that already ended the shot with Hit() is not ended twice.
        if (numberOfBounces < 0 && !alreadyDestroyed)
        {
            Hit();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Stored first so that Hit and the bounce effect spawn where the contact happened.
        impactPosition = collision.contacts[0].point;

        if (collision.collider.CompareTag("Enemy"))
        {
            collision.collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, false);
            Hit();
        }
        else if (collision.collider.CompareTag("Explosive Barrel"))
        {
            collision.collider.GetComponent<ExplosiveBarrel>().TakeDamage(damage);
            Hit();
        }

        // With numberOfBounces 2: the first wall hit spawns an effect and leaves 1, the second
        // spawns one and leaves 0, and the third spawns none and leaves -1, which Update then ends
        // with Hit.
        if (numberOfBounces != 0)
        {
            Instantiate(bounceEffect, impactPosition, Quaternion.identity);
        }

        numberOfBounces--;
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

        if (!alreadyDestroyed)
        {
            // On expiry the effect appears at the current position, not at impactPosition.
            Instantiate(hitEffect, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, blastRadius);
    }
}
