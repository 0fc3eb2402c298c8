/*
 * While the player's rigidbody moves faster than 0.25 units per second, a countdown runs; when it
 * reaches zero, the prefab is spawned at every spawnpoint and the countdown restarts.
 */
using UnityEngine;

public class TrailSpawner : MonoBehaviour
{
    public float startTimeBetweenSpawns; // between spawns
    public float timeBetweenSpawns; // Actual handler

    public GameObject prefab;

    public Transform[] spawnpoints;

    Rigidbody2D player;

    private void Start()
    {
        player = FindObjectOfType<PlayerController>().gameObject.GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // Below this speed the countdown pauses rather than resets.
        if (player.velocity.magnitude > 0.25f) {
            if (timeBetweenSpawns <= 0)
            {
                for (int i = 0; i < spawnpoints.Length; i++)
                {
                    Instantiate(prefab, spawnpoints[i].position, spawnpoints[i].rotation);

                    timeBetweenSpawns = startTimeBetweenSpawns;
                }
            }
            else
            {
                timeBetweenSpawns -= Time.deltaTime;
            }
        }
    }
}
