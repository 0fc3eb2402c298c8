using System.Collections;
using UnityEngine;

/// <summary>
/// The player's ship in a stage: the move stick flies it, the fire stick turns it and fires the
/// current weapon, and health at zero ends the run through the game-over flow.
/// </summary>
public class PlayerController : MonoBehaviour
{
    [Header("Player Stats")]
    public float health;
    public float maxHealth;
    /// <summary>
    /// Charge for the special ability; 80 is a full bar.
    /// </summary>
    public float power;
    public int gold;
    [HideInInspector] public bool dead;

    [Header("Movement")]
    public float speed = 5f; // Before the hangar's speedMult

    [Header("Weapons")]
    // Indexed like the weapons the store sells (WeaponItem.weaponIndex, SaveManager.weaponsDps).
    public Weapon[] weapons;

    [Header("Unity Setup")]
    public FixedJoystick moveStick;
    public FixedJoystick fireStick;

    private Rigidbody2D rb;
    private Weapon currentWeapon;
    private bool reloading;

    [System.Serializable]
    public class Weapon
    {
        public string name;
        public GameObject projectile; // Carries a PlayerProjectile, which applies damageMult itself
        public float fireRate; // Shots per second before the hangar's fireRateMult
        public Transform[] firePoints; // Children of the ship, so they turn with it
    }

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // Health comes from the hangar upgrades, so every run starts full.
        maxHealth = SaveManager.Instance.state.playerHealth;
        health = maxHealth;

        UpdateWeapon(SaveManager.Instance.state.equipedWeaponFirstIndex);
    }

    void FixedUpdate()
    {
        // Velocity rather than a position change, so TrailSpawner sees the ship moving.
        rb.velocity = moveStick.Direction * speed * SaveManager.Instance.state.speedMult;
    }

    void Update()
    {
        // Death is checked here rather than in TakeDamage, because the pause menu's quit buttons
        // set health to 0 directly and rely on this to run the game-over flow.
        if (health <= 0 && !dead)
        {
            Die();
            return;
        }

        Vector2 aim = fireStick.Direction;

        if (aim.magnitude > 0)
        {
            // The -90 makes the sprite's up axis, which the projectiles fly along, face the stick.
            float angle = Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, angle - 90);

            if (!reloading)
            {
                Shoot();
            }
        }
    }

    void Shoot()
    {
        // Reload starts before spawning, so one volley per reload time.
        StartCoroutine(Reload());

        for (int i = 0; i < currentWeapon.firePoints.Length; i++)
        {
            Instantiate(currentWeapon.projectile, currentWeapon.firePoints[i].position, currentWeapon.firePoints[i].rotation);
        }
    }

    IEnumerator Reload()
    {
        reloading = true;

        // Example: a fire rate of 4 with fireRateMult 1.5 gives a shot every 1/6 s.
        yield return new WaitForSeconds(1 / (currentWeapon.fireRate * SaveManager.Instance.state.fireRateMult));

        reloading = false;
    }

    /// <summary>
    /// Makes the weapon at this store index the one the fire stick uses. Called by
    /// PlayerHud.SwitchWeapon.
    /// </summary>
    public void UpdateWeapon(int index)
    {
        currentWeapon = weapons[index];
    }

    public void TakeDamage(float damage)
    {
        health -= damage;

        // Only kills made without being hurt count toward the streak.
        SaveManager.Instance.state.currentKillStreak = 0;
    }

    /// <summary>
    /// Removes the ship, clears the remaining enemies without rewards and shows the game-over
    /// screen. Also called directly by TutorialManager when the tutorial ends.
    /// </summary>
    public void Die()
    {
        dead = true;

        if (FindObjectOfType<StageInfo>().isTutorialStage)
        {
            // The tutorial runs on its own save slot; the stored progress is put back first, so
            // GameOver's save never writes the tutorial's run over it.
            SaveManager.Instance.Load("save");
        }

        // A running ability would leave its time scale on for the game-over screen and the
        // scenes after it.
        AbilityManager abilityManager = FindObjectOfType<AbilityManager>();

        if (abilityManager.abilityActive)
        {
            abilityManager.ForceStopAbility();
        }

        // No wave is completed or spawned after the death, so the game-over screen and the saved
        // best wave show the wave the ship died in.
        FindObjectOfType<WaveSpawner>().enabled = false;

        Destroy(gameObject);

        // Started on the pause menu, since this ship is gone before the coroutine ends.
        PauseMenu pauseMenu = FindObjectOfType<PauseMenu>();
        pauseMenu.StartCoroutine(pauseMenu.KillAllEnemies());

        FindObjectOfType<GameOverMenu>().GameOver();
    }
}
