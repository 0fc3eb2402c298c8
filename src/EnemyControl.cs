/*
 * Holds an enemy's shared combat state: health, damage values, the stun flag that the movement
 * scripts read, and death handling. Start scales health and damage by the saved difficulty
 * multiplier. For bosses, Start also raises the wave spawner's active-enemy limit. Update counts
 * down stuns and calls Kill once health reaches zero. Kill counts the kill, spawns death
 * projectiles, forces and effects, restores the spawner after a boss, removes laser effects and
 * destroys the object. Eliminate only plays the death effect, removes laser effects and destroys
 * the object, with no kill count, drop or heal.
 */
using UnityEngine;

public class EnemyControl : MonoBehaviour
{
    //Main menu stuff
    [Header("Main Menu Settings")]
    public bool isMainMenuEnemy;

    [Header("Boss Settings")]
    public bool isBossEnemy;

    [Header("Pasive Time")]
    public float timeBeforeAttacking = 2;

    [Header("Special Attributes")]
    public bool usePickupExplosionForce;
    public bool useDeathForce;
    public bool explosive;
    public GameObject projectile;
    public Transform[] firePoints;

    [Header("Difficulty mult stuff")]
    public ParticleSystem difficultyParticles;
    public SpriteRenderer difficultyGlow;
    public int maxEnemiesWithBoss = 3;

    [Header("Check for laser enemies")]
    public bool isLaser;

    [Header("General Settings")]
    public float impactDamage = 10;
    public float bulletDamage = 10;
    public float health = 100;
    public string damageAnimation;

    [Range(0f, 100f)]
    [Header("Spawn Chance")]
    public float percentChanceToSpawn = 100;

    [HideInInspector]
    public bool stunned;
    /// <summary>
    /// Seconds of stun remaining. Update counts it down, and TakeDamage resets it.
    /// </summary>
    private float stunTime;

    public GameObject deathEffect;
    public GameObject deathForce;
    public GameObject pickupEplosionForce;
    public Color deathDecalColor;

    public GameObject[] deathDecals;

    public Component enemyComponent;

    /// <summary>
    /// Guards Kill, which Update calls every frame while health is at or below zero, including the
    /// frames before Destroy takes effect. Without it, the streak and kill count would rise more
    /// than once.
    /// </summary>
    private bool isDead;

    /// <summary>
    /// The spawner limit saved before a boss raises it, and written back in Kill.
    /// </summary>
    private int ogMaxEnemiesActiveAtOnce;

    //Enemy drop component
    [Header("Enemy Drop Component")]
    public EnemyDrop enemyDrop;

    private WaveSpawner waveSpawner;
    private CameraController camControl;

    public void Start()
    {
        camControl = FindObjectOfType<CameraController>();

        waveSpawner = FindObjectOfType<WaveSpawner>();

        if (!isMainMenuEnemy)
        {
            // The visuals scale with the multiplier, with limits. At 2, the emission rate is 20,
            // particle alpha is 0.5 and glow alpha is 0.4. At 5, they clamp to 40, 1 and 0.5.
            if (SaveManager.Instance.state.enemyDifficultyMult > 1)
            {
                var main = difficultyParticles.main;
                var emision = difficultyParticles.emission;

                emision.rateOverTime = Mathf.Clamp(SaveManager.Instance.state.enemyDifficultyMult * 10, 1, 40);

                main.startColor = new Color(main.startColor.color.r, main.startColor.color.g, main.startColor.color.b, Mathf.Clamp(SaveManager.Instance.state.enemyDifficultyMult * 0.25f, 0.1f, 1));

                difficultyParticles.Play();

                difficultyGlow.color = new Color(difficultyGlow.color.r, difficultyGlow.color.g, difficultyGlow.color.b, Mathf.Clamp(SaveManager.Instance.state.enemyDifficultyMult * 0.2f, 0.1f, 0.5f));
            }

            // Scaling runs for any multiplier, including values at or below 1. With 1.5, health
            // 100 becomes 150 and damage 10 becomes 15.
            health *= SaveManager.Instance.state.enemyDifficultyMult;
            impactDamage *= SaveManager.Instance.state.enemyDifficultyMult;
            bulletDamage *= SaveManager.Instance.state.enemyDifficultyMult;
        }

        if (isBossEnemy)
        {
            ogMaxEnemiesActiveAtOnce = waveSpawner.maxActiveAtOnce;
            // With maxEnemiesWithBoss 3, the spawner allows 4 active at once until this boss dies.
            waveSpawner.maxActiveAtOnce = maxEnemiesWithBoss + 1;
        }
    }

    void Update()
    {
        if (health <= 0)
        {
            Kill();
        }

        // A stun lasts until stunTime falls to zero or below. The flag clears on the frame after
        // that, not on the same one.
        if (stunned && stunTime > 0)
        {
            stunTime -= 1 * Time.deltaTime;
        }
        else if (stunned)
        {
            stunned = false;
        }
    }

    public void TakeDamage(float damage, bool stun)
    {
        if (stun)
        {
            // A new stun resets the timer to 1 s rather than adding time, so repeated hits never
            // stack a longer stun.
            stunTime = 1;
            stunned = true;
        }

        // Restarts the damage state from its beginning on every hit, even when it is already
        // playing.
        GetComponent<Animator>().Play(damageAnimation, -1, 0f);

        health -= damage;
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            // With defensive skill 4 unlocked, ramming also hurts the enemy by 10% of the saved
            // average DPS, without a stun. An averageDps of 50 deals 5 damage.
            if(SaveManager.Instance.IsDefensiveSkillUnlocked(4))
            {
                collision.gameObject.GetComponent<PlayerController>().TakeDamage(impactDamage);
                TakeDamage(SaveManager.Instance.state.averageDps * 0.1f, false);
            }
            else
            {
                collision.gameObject.GetComponent<PlayerController>().TakeDamage(impactDamage);
            }
        }
        else if (collision.collider.CompareTag("Destroyable Block"))
        {
            // Blocks take double impact damage, so 10 becomes 20.
            collision.gameObject.GetComponent<DestroyableBlock>().TakeDamage(impactDamage * 2);
        }
    }

    public void Kill()
    {
        if (!isDead)
        {
            SaveManager.Instance.state.currentKillStreak++;

            isDead = true;

            // Explosive enemies fire one projectile per fire point on death, carrying the
            // difficulty-scaled bulletDamage.
            if (explosive)
            {
                for (int i = 0; i < firePoints.Length; i++)
                {
                    GameObject bullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
                    bullet.GetComponent<EnemyProjectile>().damage = bulletDamage;
                }
            }
            if (isBossEnemy)
            {
                // Ends the boss fight state and puts back the limit saved in Start.
                waveSpawner.bossFight = false;
                waveSpawner.maxActiveAtOnce = ogMaxEnemiesActiveAtOnce;
            }

            camControl.CamShake();

            if (useDeathForce)
            {
                Instantiate(deathForce, transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);
            }

            if (usePickupExplosionForce)
            {
                Instantiate(pickupEplosionForce, transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);
            }

            enemyDrop.Drop();

            Instantiate(deathEffect, transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);

            // The laser component type depends on isBossEnemy. Each of its four stored effect
            // objects is removed through FX only when it is present.
            if (isLaser)
            {
                if (!isBossEnemy)
                {
                    LaserEnemy laserEnemy = GetComponent<LaserEnemy>();

                    if (laserEnemy.HE != null)
                    {
                        laserEnemy.HE.GetComponent<FX>().Destroy();
                    }

                    if (laserEnemy.SE != null)
                    {
                        laserEnemy.SE.GetComponent<FX>().Destroy();
                    }

                    if (laserEnemy.HE2 != null)
                    {
                        laserEnemy.HE2.GetComponent<FX>().Destroy();
                    }

                    if (laserEnemy.SE2 != null)
                    {
                        laserEnemy.SE2.GetComponent<FX>().Destroy();
                    }
                }
                else
                {
                    LaserEnemyBOSS laserEnemy = GetComponent<LaserEnemyBOSS>();

                    if (laserEnemy.HE != null)
                    {
                        laserEnemy.HE.GetComponent<FX>().Destroy();
                    }

                    if (laserEnemy.SE != null)
                    {
                        laserEnemy.SE.GetComponent<FX>().Destroy();
                    }

                    if (laserEnemy.HE2 != null)
                    {
                        laserEnemy.HE2.GetComponent<FX>().Destroy();
                    }

                    if (laserEnemy.SE2 != null)
                    {
                        laserEnemy.SE2.GetComponent<FX>().Destroy();
                    }
                }
            }

            FindObjectOfType<GameOverMenu>().enemiesKilled += 1;

            // Only while an ability is active and the equipped ability index is 6 does each kill
            // heal the player.
            if (FindObjectOfType<AbilityManager>().abilityActive && SaveManager.Instance.state.equipedAbilityIndex == 6)
            {
                PlayerController player = FindObjectOfType<PlayerController>();

                // Heals 0.5 a kill, up to maxHealth.
                if (player.health <= player.maxHealth)
                {
                    // With health 9.8 and maxHealth 10, health becomes min(10.3, 10) = 10.
                    FindObjectOfType<PlayerController>().health = Mathf.Min(player.health + 0.5f, player.maxHealth);
                }
            }

            // Unity destroys the object at the end of the frame, and isDead keeps the steps above
            // from running again before then.
            Destroy(gameObject);
        }
    }
        
    /// <summary>
    /// Has no isDead guard and does not touch the spawner, the streak, drops or the kill counter.
    /// </summary>
    public void Eliminate()
    {
        Instantiate(deathEffect, transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);

        if (isLaser)
        {
            if (!isBossEnemy)
            {
                LaserEnemy laserEnemy = GetComponent<LaserEnemy>();

                if (laserEnemy.HE != null)
                {
                    laserEnemy.HE.GetComponent<FX>().Destroy();
                }

                if (laserEnemy.SE != null)
                {
                    laserEnemy.SE.GetComponent<FX>().Destroy();
                }

                if (laserEnemy.HE2 != null)
                {
                    laserEnemy.HE2.GetComponent<FX>().Destroy();
                }

                if (laserEnemy.SE2 != null)
                {
                    laserEnemy.SE2.GetComponent<FX>().Destroy();
                }
            }
            else
            {
                LaserEnemyBOSS laserEnemy = GetComponent<LaserEnemyBOSS>();

                if (laserEnemy.HE != null)
                {
                    laserEnemy.HE.GetComponent<FX>().Destroy();
                }

                if (laserEnemy.SE != null)
                {
                    laserEnemy.SE.GetComponent<FX>().Destroy();
                }

                if (laserEnemy.HE2 != null)
                {
                    laserEnemy.HE2.GetComponent<FX>().Destroy();
                }

                if (laserEnemy.SE2 != null)
                {
                    laserEnemy.SE2.GetComponent<FX>().Destroy();
                }
            }
        }

        Destroy(gameObject);

    }
}
