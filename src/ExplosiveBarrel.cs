using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A barrel that explodes at zero health, damaging enemies and blocks within explosionRadius, then
/// respawns like DestroyableBlock.
/// </summary>
public class ExplosiveBarrel : MonoBehaviour
{
    [Header("Audio")]
    public AudioSource explodeSound;
    public AudioSource spawnSound;

    [Header("Unity Setup")]
    public SpriteRenderer graphics;
    public CircleCollider2D barrelCollider;
    public GameObject explosionEffect;
    public GameObject explosionForce;
    public GameObject respawnEffect;
    public GameObject bigExplosionEffect;
    public GameObject bigExplosionForce;

    private bool destroyed;
    private float maxHealth;
    private Animator animator;
    private PlayerController player;
    private CameraController camControl;

    [Header("Attributes")]
    public float health = 250f;
    public float explosionRadius = 2f;
    public float explosionDamage = 250f;
    public float respawnDelay = 60f;
    private bool readyToRespawn;

    public void Start()
    {
        // I think these should be done in some other way but I quickly changed
        // the explosion properties according to the skills
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(2))
        {
            // Skill 2 raises the radius by 25%, from 2 to 2.5 by default, and switches in the big
            // effect prefabs. This is applied once in Start, so it does not change for barrels
            // already in the scene.
            explosionRadius *= 1.25f;
            explosionForce = bigExplosionForce;
            explosionEffect = bigExplosionEffect;
        }
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(5))
        {
            // Skill 5 halves the delay, from 60 s to 30 s by default.
            respawnDelay /= 2;
        }

        animator = GetComponent<Animator>();
        player = FindObjectOfType<PlayerController>();
        camControl = FindObjectOfType<CameraController>();
        maxHealth = health;
        InvokeRepeating("CheckIfCanSpawn", 0f, 0.25f);
    }

    private void Update()
    {
        if (!destroyed)
        {
            // Explodes when health reaches zero
            if (health <= 0)
            {
                destroyed = true;
                Explode();
            }
        }
    }

    public void CheckIfCanSpawn() // Checks if anything is in the barrel hitbox when it prepares to respawn
    {
        var hits = new List<Collider2D>(); // Sets where we will get the number of hits inside the hitbox

        Collider2D[] objectsHit = Physics2D.OverlapCircleAll(transform.position, 0.5f); // Adds everything inside
        // hitbox area to OverlapCircleALL
        foreach (Collider2D objectHit in objectsHit)
        {
            if (objectHit.CompareTag("Enemy") || objectHit.CompareTag("Player")) // Registers everything inside the cirle
            {
                hits.Add(objectHit);
            }
        }

        if (readyToRespawn && hits.Count == 0) // Explodes if its not the player respawning or another barrel
        {
            readyToRespawn = false;
            Respawn();
        }
    }

    public void Explode()
    {
        camControl.CamShake();

        Instantiate(explosionEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
        Instantiate(explosionForce, transform.position, Quaternion.identity);

        graphics.enabled = false;
        barrelCollider.enabled = false;

        explodeSound.Play();

        StartCoroutine(Regenerate());

        // Barrels are not in the damage list, so this explosion does not chain to other barrels.
        Collider2D[] objectsHit = Physics2D.OverlapCircleAll(transform.position, explosionRadius);

        foreach (Collider2D objectHit in objectsHit)
        {
            if (objectHit.CompareTag("Enemy"))
            {
                // No damage is dealt after the player has died, so enemies killed this way cannot
                // give rewards then.
                if (!player.dead)
                {
                    objectHit.GetComponentInParent<EnemyControl>().TakeDamage(explosionDamage, false);
                }
            }
            else if (objectHit.CompareTag("Destroyable Block"))
            {
                if (!player.dead)
                {
                    objectHit.GetComponentInParent<DestroyableBlock>().TakeDamage(explosionDamage);
                }
            }

        }
    }

    public void Respawn()
    {
        Instantiate(respawnEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);

        graphics.enabled = true;
        barrelCollider.enabled = true;

        spawnSound.Play();

        health = maxHealth;
        destroyed = false; // Makes the barrel hurtable again

    }

    IEnumerator Regenerate()
    {
        // Time for the barrel to respawn
        yield return new WaitForSeconds(respawnDelay);
        readyToRespawn = true;
    }

    public void TakeDamage(float damage)
    {
        health -= damage;

        // Plays a small animation of th barrel taking small damage
        animator.Play("Explosive Barrel Hit", -1, 0);
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
