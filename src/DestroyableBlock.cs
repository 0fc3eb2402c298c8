using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A destructible block that hides itself at zero health and reappears after about respawnDelay
/// seconds, but only once nothing tagged Enemy or Player is within 0.5 units.
/// </summary>
public class DestroyableBlock : MonoBehaviour
{
    [Header("Audio")]
    public AudioSource breakSound;
    public AudioSource spawnSound;

    [Header("Unity Setup")]
    public SpriteRenderer graphics;
    public BoxCollider2D blockCollider;
    public GameObject breakEffect;
    public GameObject respawnEffect;

    private bool destroyed;
    private float maxHealth;
    private Animator animator;
    private PlayerController player;
    private CameraController camControl;
    private bool readyToRespawn;

    [Header("Attributes")]
    public float health = 250f;
    public float respawnDelay = 60f;

    public void Start()
    {
        animator = GetComponent<Animator>();
        player = FindObjectOfType<PlayerController>();
        camControl = FindObjectOfType<CameraController>();
        maxHealth = health;
        // Polled four times a second from the start; readyToRespawn begins false, so an intact
        // block is not respawned until Regenerate has run after a break.
        InvokeRepeating("CheckIfCanSpawn", 0f, 0.25f);
    }

    private void Update()
    {
        if (!destroyed)
        {
            // Explodes when health reaches zero
            if(health <= 0)
            {
                // Set before Explode so that further damage this frame does not trigger a second
                // explosion.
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
            // Cleared so the block respawns only once per destroy cycle.
            readyToRespawn = false;
            Respawn();
        }
    }

    public void Explode()
    {
        Instantiate(breakEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);

        graphics.enabled = false;
        blockCollider.enabled = false;

        breakSound.Play();

        StartCoroutine(Regenerate());
    }

    public void Respawn()
    {
        Instantiate(respawnEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);

        graphics.enabled = true;
        blockCollider.enabled = true;

        spawnSound.Play();

        health = maxHealth;
        destroyed = false; // Makes the barrel hurtable again

    }

    IEnumerator Regenerate()
    {
        // A random offset of up to plus or minus 2 s, so blocks destroyed together do not all
        // reappear at once. Example: a 60 s delay becomes 58 to 62 s.
        float modifier = Random.Range(-2f, 2f);

        // Time for the barrel to respawn
        yield return new WaitForSeconds(respawnDelay + modifier);
        readyToRespawn = true;
    }

    public void TakeDamage(float damage)
    {
        health -= damage;

        // Plays a small animation of th barrel taking small damage
        animator.Play("Destroyable Block Hit", -1, 0);
    }
}
