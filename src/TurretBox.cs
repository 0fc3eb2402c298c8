/*
 * A purchase spot for one turret. It prices the next purchase from the levels table, with 20% off
 * when defensive skill 3 is unlocked. It enables its select button while the player can afford
 * that price, and it flags TurretManager when the player is within buyRange. The first BuildTurret
 * spawns the turret with level 0 stats; later calls go to UpgradeTurret, which advances
 * turretLevel and reapplies the stats. Defensive skills scale damage (8), fire rate (6) and range
 * (5, or else 2).
 */
using UnityEngine;
using UnityEngine.UI;

public class TurretBox : MonoBehaviour
{
    [Header("Tutorial Settings")]
    public bool isTutorialLevel;

    [Header("Turret Settings")]
    public GameObject turretPrefab;
    public string turretName;
    public TurretLevels[] levels;

    [Header("Unity Setup")]
    public Button selectButton;
    public float buyRange;
    public GameObject buildEffect;

    [HideInInspector]
    public int cost;
    /// <summary>
    /// Set when the last entry in levels has been applied; Update and TurretManager then stop
    /// offering this box.
    /// </summary>
    public bool maxLevelReached;
    Turret turret;

    [HideInInspector]
    public int turretLevel;
    private bool turretBuilt;

    private PlayerController player;
    private TurretManager turretManager;

    [HideInInspector]
    public string turretLevelText = "$";

    [System.Serializable]
    public class TurretLevels
    {
        public int cost;
        public int newDamage;
        public float newFireRate;
        public int newLookSpeed;
        public float newRange;
        public Sprite newSprite;
    }

    private void Start()
    {
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(3))
        {
            // RoundToInt on the discounted price: for example, a cost of 13 becomes 10.4 and
            // rounds to 10.
            cost = Mathf.RoundToInt(levels[0].cost * 0.8f);
        }
        else
        {
            cost = levels[0].cost;
        }

        turretManager = FindObjectOfType<TurretManager>();
        player = FindObjectOfType<PlayerController>();
    }

    public void Update()
    {
        if (player != null)
        {
            // Affordability is checked against cost, which is the price of the next purchase.
            if (player.gold >= cost && turretLevel < levels.Length && !maxLevelReached)
            {
                if ((player.transform.position - transform.position).magnitude < buyRange)
                {
                    // This only ever sets the flag; TurretManager.GetClosestTurret clears it each
                    // pass, so it means an affordable box was in range since the last check.
                    turretManager.turretInRange = true;
                }

                // The button is enabled whenever the player can afford it, even out of buyRange.
                selectButton.interactable = true;
            }
            else
            {
                selectButton.interactable = false;
            }
        }
    }

    public void BuildTurret()
    {
        if (isTutorialLevel)
        {
            FindObjectOfType<TutorialManager>().turretCount += 1;
        }

        Instantiate(buildEffect, transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);

        // turretBuilt separates the first purchase, which spawns the turret and applies levels[0],
        // from upgrades.
        if (!turretBuilt)
        {
            turretBuilt = true;

            // The next price comes from levels[turretLevel + 1]; with a one-entry table the box is
            // maxed right after the first build.
            if (turretLevel < levels.Length - 1)
            {
                if (SaveManager.Instance.IsDefensiveSkillUnlocked(3))
                {
                    cost = Mathf.RoundToInt(levels[turretLevel + 1].cost * 0.8f);
                }
                else
                {
                    cost = levels[turretLevel + 1].cost;
                }   
            }
            else
            {
                maxLevelReached = true;
            }

            turretName = "Upgrade";
            // Labels are 1-based and name the next level: after building index 0 the label reads
            // Lv2.
            turretLevelText = "Lv" + (turretLevel + 2);

            GameObject newTurret = Instantiate(turretPrefab, transform.position, Quaternion.identity);

            turret = newTurret.GetComponent<Turret>();
            turretLevelText = "Lv" + (turretLevel + 2);

            turret.lookSpeed = levels[turretLevel].newLookSpeed;

            // Damage skill 8 multiplies by 1.25 and rounds, so 10 becomes 12.5, which rounds to
            // even: 12.
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(8))
            {
                turret.damage = Mathf.RoundToInt(levels[turretLevel].newDamage * 1.25f);
            }
            else
            {
                turret.damage = levels[turretLevel].newDamage;
            }

            if (SaveManager.Instance.IsDefensiveSkillUnlocked(6))
            {
                turret.fireRate = levels[turretLevel].newFireRate * 1.25f;
            }
            else
            {
                turret.fireRate = levels[turretLevel].newFireRate;
            }

            // Range skill 5 overrides skill 2 rather than stacking. These are the same factors
            // used for the projectile blast radius in Turret and for the range marker in
            // TurretManager.
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(5))
            {
                turret.range = levels[turretLevel].newRange * 1.5f;
            }
            else if (SaveManager.Instance.IsDefensiveSkillUnlocked(2))
            {
                turret.range = levels[turretLevel].newRange * 1.2f;
            }
            else
            {
                turret.range = levels[turretLevel].newRange;
            }

            // The first SpriteRenderer found on the turret or its children gets the level's
            // sprite.
            turret.GetComponentInChildren<SpriteRenderer>().sprite = levels[turretLevel].newSprite;
        }
        else
        {
            UpgradeTurret();
        }
    }

    /// <summary>
    /// Needs turret to be set, so it may only run after the first build. With three levels: after
    /// the build turretLevel is 0 and cost is levels[1]; the first upgrade gives level 1, cost
    /// levels[2] and Lv3; the next gives level 2, which is not below 2, so the box becomes maxed
    /// with LvMAX.
    /// </summary>
    public void UpgradeTurret()
    {
        turretLevel += 1;

        if (turretLevel < levels.Length - 1)
        {
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(3))
            {
                cost = Mathf.RoundToInt(levels[turretLevel + 1].cost * 0.8f);
            }
            else
            {
                cost = levels[turretLevel + 1].cost;
            }

            turretLevelText = "Lv" + (turretLevel + 2);
        }
        else
        {
            maxLevelReached = true;
            turretLevelText = "LvMAX";
        }

        turret.lookSpeed = levels[turretLevel].newLookSpeed;

        if (SaveManager.Instance.IsDefensiveSkillUnlocked(8))
        {
            turret.damage = Mathf.RoundToInt(levels[turretLevel].newDamage * 1.25f);
        }
        else
        {
            turret.damage = levels[turretLevel].newDamage;
        }

        if (SaveManager.Instance.IsDefensiveSkillUnlocked(6))
        {
            turret.fireRate = levels[turretLevel].newFireRate * 1.25f;
        }
        else
        {
            turret.fireRate = levels[turretLevel].newFireRate;
        }

        if (SaveManager.Instance.IsDefensiveSkillUnlocked(5))
        {
            turret.range = levels[turretLevel].newRange * 1.5f;
        }
        else if (SaveManager.Instance.IsDefensiveSkillUnlocked(2))
        {
            turret.range = levels[turretLevel].newRange * 1.2f;
        }
        else
        {
            turret.range = levels[turretLevel].newRange;
        }

        turret.GetComponentInChildren<SpriteRenderer>().sprite = levels[turretLevel].newSprite;
    }
}
