/*
 * Drives the ship setup screen: the ship and trail pickers, spending and refunding upgrade points,
 * skill button availability and the upgrade, ability and tower panels. Every change is written
 * straight into SaveManager's state, and UpdateText redraws the labels from it afterwards. Each
 * menu toggle remembers a value when opening and, on closing, asks SelectedWeaponsPanel to play an
 * update animation only if that value changed; the upgrade toggle also sets the panel's
 * inUpgradeMenu so its polling leaves the slots alone while upgrades are edited.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipSetup : MonoBehaviour
{
    [Header("Upgrade Settings")]
    public float healthIncrease;
    public float damageMultIncrease;
    public float speedMultIncrease;
    public float fireRateMultIncrease;

    [Header("Sprite Arrays")]
    public Sprite[] shipSprites;
    public Sprite[] trailSprites;

    [Header("Button Images")]
    public Image buttonShip;
    public Image buttonTrail;

    [Header("Animators")]
    public Animator upgradeMenuAnimator;
    public Animator abilityMenuAnimator;
    public Animator towerMenuAnimator;

    [Header("Menus")]
    public GameObject upgradeMenu;
    public GameObject abilityMenu;
    public GameObject towerMenu;

    [Header("Upgrade Menu References")]
    public Text currentAvailabelUpgradePoints;
    public Text healthAmount;
    public Text damageMult;
    public Text speedMult;
    public Text fireRateMult;
    public Text pInvestedInHealth;
    public Text pInvestedInDamage;
    public Text pInvestedInSpeed;
    public Text pInvestedInFireRate;

    public bool applyUpgradePointHold;
    public bool removeUpgradePointHold;

    [Header("Others")]
    public Text middlePanelName;
    public Text trailLength;

    public GraphicRaycaster upgradePanelGR;
    public GraphicRaycaster abilityPanelGR;
    public GraphicRaycaster towerPanelGR;

    public SkillButton[] skillButtons;
    bool eventStarted;
    bool applyingPoints;
    bool removingPoints;
    bool startedApplying;
    bool startedRemoving;
    string currentType;

    /// <summary>
    /// Starts true, so the first WindowSwap call switches to the ability panel.
    /// </summary>
    bool upgradesActive = true;

    bool upgradeMenuActive;
    /// <summary>
    /// Product of the damage and fire-rate multipliers when the upgrade menu opened, compared
    /// against the new product on close.
    /// </summary>
    float previousDpsMultiplier;

    bool abilityMenuActive;
    int previousEquippedAbility;
    bool towerMenuActive;
    int previousEquippedTower;

    public void Start()
    {
        UpdateText();
        // Start assumes the saved ship and trail indices are within the sprite arrays.
        buttonShip.sprite = shipSprites[SaveManager.Instance.state.equipedShipIndex];
        buttonTrail.sprite = trailSprites[SaveManager.Instance.state.equipedTrailIndex];
    }

    public void UpgradeMenuToggle()
    {
        if (!upgradeMenuActive)
        {
            previousDpsMultiplier = SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult;
            upgradeMenuAnimator.SetBool("active", true);
            upgradeMenuActive = true;
            // FindObjectOfType finds the first active SelectedWeaponsPanel; setting inUpgradeMenu
            // makes its UpdateEquipedWeapons return early until the menu closes.
            FindObjectOfType<SelectedWeaponsPanel>().inUpgradeMenu = true;
        }
        else
        {
            // The two comparisons together mean the product changed: damageMult 1.2 and
            // fireRateMult 1 give 1.2 at opening, one damage point with a 0.1 step makes 1.3 and
            // the dps labels pulse, while spending and refunding that point returns 1.2 and they
            // stay still.
            if ((SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult) - previousDpsMultiplier > 0 ||
                (SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult) - previousDpsMultiplier < 0)
                FindObjectOfType<SelectedWeaponsPanel>().UpdateDps();
            upgradeMenuAnimator.SetBool("active", false);
            upgradeMenuActive = false;
            FindObjectOfType<SelectedWeaponsPanel>().inUpgradeMenu = false;
        }
    }

    public void AbilityMenuToggle()
    {
        if (!abilityMenuActive)
        {
            // Remembered so that closing can tell whether ChooseSpecial changed the equipped
            // ability.
            previousEquippedAbility = SaveManager.Instance.state.equipedAbilityIndex;
            abilityMenuAnimator.SetBool("active", true);
            abilityMenuActive = true;
        }
        else
        {
            // Only a changed index triggers the label animation, so opening and closing without
            // picking anything plays nothing.
            if (previousEquippedAbility != SaveManager.Instance.state.equipedAbilityIndex)
            {

                FindObjectOfType<SelectedWeaponsPanel>().UpdateAbility();
            }
            abilityMenuAnimator.SetBool("active", false);
            abilityMenuActive = false;
        }
    }

    public void TowerMenuToggle()
    {
        if (!towerMenuActive)
        {
            previousEquippedTower = SaveManager.Instance.state.equipedTowerIndex;
            towerMenuAnimator.SetBool("active", true);
            towerMenuActive = true;
        }
        else
        {
            if (previousEquippedTower != SaveManager.Instance.state.equipedTowerIndex)
            {

                FindObjectOfType<SelectedWeaponsPanel>().UpdateTower();
            }
            towerMenuAnimator.SetBool("active", false);
            towerMenuActive = false;
        }
    }


    /// <summary>
    /// Equips the next owned ship after the current one, wrapping around. With four sprites and
    /// index 2 it tries 3, then 0, 1 and finally 2 itself; the first owned one is saved and shown.
    /// If none is owned, nothing changes.
    /// </summary>
    public void CycleShip()
    {
        for (int i = 0; i < shipSprites.Length; i++)
        {
            int providedIndex = SaveManager.Instance.state.equipedShipIndex + i + 1;
            // Subtracting the length once is enough because providedIndex never exceeds the
            // current index plus the length, as long as the current index is below the length.
            if (providedIndex > shipSprites.Length - 1)
            {
                if (SaveManager.Instance.IsShipOwned(providedIndex - shipSprites.Length))
                {
                    SaveManager.Instance.state.equipedShipIndex = providedIndex - shipSprites.Length;
                    buttonShip.sprite = shipSprites[SaveManager.Instance.state.equipedShipIndex];
                    break;
                }
                else
                {
                    continue;
                }
            }
            else
            {
                if (SaveManager.Instance.IsShipOwned(providedIndex))
                {
                    SaveManager.Instance.state.equipedShipIndex = providedIndex;
                    buttonShip.sprite = shipSprites[SaveManager.Instance.state.equipedShipIndex];
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Same wrap-around search as CycleShip over owned trails; the trail length label is refreshed
    /// afterwards even when no trail changed.
    /// </summary>
    public void CycleTrail()
    {
        for (int i = 0; i < trailSprites.Length; i++)
        {
            int providedIndex = SaveManager.Instance.state.equipedTrailIndex + i + 1;
            if (providedIndex > trailSprites.Length - 1)
            {
                if (SaveManager.Instance.IsTrailOwned(providedIndex - trailSprites.Length))
                {
                    SaveManager.Instance.state.equipedTrailIndex = providedIndex - trailSprites.Length;
                    buttonTrail.sprite = trailSprites[SaveManager.Instance.state.equipedTrailIndex];
                    break;
                }
                else
                {
                    continue;
                }
            }
            else
            {
                if (SaveManager.Instance.IsTrailOwned(providedIndex))
                {
                    SaveManager.Instance.state.equipedTrailIndex = providedIndex;
                    buttonTrail.sprite = trailSprites[SaveManager.Instance.state.equipedTrailIndex];
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
        trailLength.text = "拖尾长度 " + SaveManager.Instance.trailLengths[SaveManager.Instance.state.equipedTrailIndex];
    }

    /// <summary>
    /// Redraws every upgrade label from save state; it runs at start and after each spend, refund
    /// or reset. Multipliers and point counts both get an x prefix.
    /// </summary>
    public void UpdateText()
    {
        trailLength.text = "拖尾长度 " + SaveManager.Instance.trailLengths[SaveManager.Instance.state.equipedTrailIndex];

        currentAvailabelUpgradePoints.text = "升级点 : " + SaveManager.Instance.state.upgradePoints.ToString();

        healthAmount.text = SaveManager.Instance.state.playerHealth.ToString();

        damageMult.text = "x" + SaveManager.Instance.state.damageMult.ToString();

        speedMult.text = "x" + SaveManager.Instance.state.speedMult.ToString();

        fireRateMult.text = "x" + SaveManager.Instance.state.fireRateMult.ToString();

        pInvestedInHealth.text = "x" + SaveManager.Instance.state.pointsInHealth.ToString();

        pInvestedInDamage.text = "x" + SaveManager.Instance.state.pointsInDamage.ToString();

        pInvestedInSpeed.text = "x" + SaveManager.Instance.state.pointsInSpeed.ToString();

        pInvestedInFireRate.text = "x" + SaveManager.Instance.state.pointsInFireRate.ToString();
    }

    /// <summary>
    /// Spends one point on the named stat when any points remain and that stat holds fewer than 100
    /// points. The type string must match one of the four names exactly; anything else logs an
    /// error and changes nothing. Labels are redrawn whenever a point was available, even if the
    /// cap blocked the spend.
    /// </summary>
    public void ApplyUpgradePoint(string type)
    {
        if (SaveManager.Instance.state.upgradePoints > 0)
        {
            if (type == "Health")
            {
                if (SaveManager.Instance.state.pointsInHealth < 100)
                {
                    SaveManager.Instance.state.upgradePoints -= 1;
                    SaveManager.Instance.state.spentUpgradePoints += 1;
                    SaveManager.Instance.state.pointsInHealth += 1;
                    // Health is added unrounded, unlike the multipliers.
                    SaveManager.Instance.state.playerHealth += healthIncrease;
                }
            }
            else if (type == "Damage")
            {
                if (SaveManager.Instance.state.pointsInDamage < 100)
                {
                    SaveManager.Instance.state.upgradePoints -= 1;
                    SaveManager.Instance.state.spentUpgradePoints += 1;
                    SaveManager.Instance.state.pointsInDamage += 1;
                    // Rounding to two decimals stops float drift: 1.1 + 0.05 can come out as
                    // 1.1500001, which times 100 rounds to 115 and back to 1.15, so with
                    // two-decimal steps a spend and a refund land on the same value.
                    SaveManager.Instance.state.damageMult = Mathf.Round((SaveManager.Instance.state.damageMult + damageMultIncrease) * 100f)/100f;

                }
            }
            else if (type == "Speed")
            {
                if (SaveManager.Instance.state.pointsInSpeed < 100)
                {
                    SaveManager.Instance.state.upgradePoints -= 1;
                    SaveManager.Instance.state.spentUpgradePoints += 1;
                    SaveManager.Instance.state.pointsInSpeed += 1;
                    SaveManager.Instance.state.speedMult = Mathf.Round((SaveManager.Instance.state.speedMult + speedMultIncrease) * 100f) / 100f;

                }
            }
            else if (type == "Fire Rate")
            {
                if (SaveManager.Instance.state.pointsInFireRate < 100)
                {
                    SaveManager.Instance.state.upgradePoints -= 1;
                    SaveManager.Instance.state.spentUpgradePoints += 1;
                    SaveManager.Instance.state.pointsInFireRate += 1;
                    SaveManager.Instance.state.fireRateMult = Mathf.Round((SaveManager.Instance.state.fireRateMult + fireRateMultIncrease) * 100f) / 100f;

                }
            }
            else
            {
                Debug.LogError("No type " + type + " found in upgrades!");
            }

            UpdateText();
        }
    }

    /// <summary>
    /// Refunds one point from the named stat if it has any; unlike ApplyUpgradePoint it needs no
    /// available points, and an unknown type silently changes nothing before the labels are
    /// redrawn.
    /// </summary>
    public void RemoveUpgradePoint(string type)
    {
        if (type == "Health")
        {
            if (SaveManager.Instance.state.pointsInHealth > 0)
            {
                SaveManager.Instance.state.upgradePoints += 1;
                SaveManager.Instance.state.spentUpgradePoints -= 1;
                SaveManager.Instance.state.pointsInHealth -= 1;
                SaveManager.Instance.state.playerHealth -= healthIncrease;
            }
        }
        else if (type == "Damage")
        {
            if (SaveManager.Instance.state.pointsInDamage > 0)
            {
                SaveManager.Instance.state.upgradePoints += 1;
                SaveManager.Instance.state.spentUpgradePoints -= 1;
                SaveManager.Instance.state.pointsInDamage -= 1;
                // Uses the same rounding as ApplyUpgradePoint so that a refund undoes a spend.
                SaveManager.Instance.state.damageMult = Mathf.Round((SaveManager.Instance.state.damageMult - damageMultIncrease) * 100f) / 100f;

            }
        }
        else if (type == "Speed")
        {
            if (SaveManager.Instance.state.pointsInSpeed > 0)
            {
                SaveManager.Instance.state.upgradePoints += 1;
                SaveManager.Instance.state.spentUpgradePoints -= 1;
                SaveManager.Instance.state.pointsInSpeed -= 1;
                SaveManager.Instance.state.speedMult = Mathf.Round((SaveManager.Instance.state.speedMult - speedMultIncrease) * 100f) / 100f;

            }
        }
        else if (type == "Fire Rate")
        {
            if (SaveManager.Instance.state.pointsInFireRate > 0)
            {
                SaveManager.Instance.state.upgradePoints += 1;
                SaveManager.Instance.state.spentUpgradePoints -= 1;
                SaveManager.Instance.state.pointsInFireRate -= 1;
                SaveManager.Instance.state.fireRateMult = Mathf.Round((SaveManager.Instance.state.fireRateMult - fireRateMultIncrease) * 100f) / 100f;

            }
        }

        UpdateText();
    }

    /// <summary>
    /// Refunds everything: each skill button is cleared, all four stat counters go to zero and the
    /// stats return to 100 health and 1x multipliers.
    /// </summary>
    public void ResetUpgrades()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].ClearSkill();
        }
        // Assumes one upgrade point per level; every point is returned, so none stay spent.
        SaveManager.Instance.state.upgradePoints = SaveManager.Instance.state.level;
        SaveManager.Instance.state.spentUpgradePoints = 0;
        SaveManager.Instance.state.pointsInHealth = 0;
        SaveManager.Instance.state.pointsInDamage = 0;
        SaveManager.Instance.state.pointsInSpeed = 0;
        SaveManager.Instance.state.pointsInFireRate = 0;
        SaveManager.Instance.state.playerHealth = 100;
        SaveManager.Instance.state.damageMult = 1;
        SaveManager.Instance.state.speedMult = 1;
        SaveManager.Instance.state.fireRateMult = 1;
        
        UpdateText();
        
    }

    /// <summary>
    /// Recomputes which skill buttons can be clicked: starter skills always, other skills only once
    /// purchased, and the children of any purchased skill. Everything is disabled first so the
    /// second pass only enables; a child enabled by its purchased parent stays enabled even when
    /// its own turn comes later and it is not purchased.
    /// </summary>
    public void UpdateSkillStates()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].button.interactable = false;
        }

        for (int i = 0; i < skillButtons.Length; i++)
        {
            if (!skillButtons[i].starterSkill)
            {
                if (skillButtons[i].purchased)
                {
                    skillButtons[i].button.interactable = true;

                    for (int o = 0; o < skillButtons[i].children.Length; o++)
                    {
                        skillButtons[i].children[o].button.interactable = true;
                    }
                }
            }
            else
            {
                skillButtons[i].button.interactable = true;
                if (skillButtons[i].purchased)
                {
                    for (int o = 0; o < skillButtons[i].children.Length; o++)
                    {
                        skillButtons[i].children[o].button.interactable = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flips between the upgrade and ability panels. For each panel the raycaster, the animator's
    /// active flag and the CanvasGroup's interactable are switched together, so only the shown
    /// panel takes clicks, and the middle heading is renamed to match.
    /// </summary>
    public void WindowSwap()
    {
        if (upgradesActive)
        {
            upgradesActive = false;

            middlePanelName.text = "Abilities";

            upgradePanelGR.enabled = false;
            abilityPanelGR.enabled = true;

            upgradeMenuAnimator.SetBool("active", false);
            abilityMenuAnimator.SetBool("active", true);
            upgradeMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = false;
            abilityMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = true;
        }
        else
        {
            upgradesActive = true;

            middlePanelName.text = "Upgrades";

            upgradePanelGR.enabled = true;
            abilityPanelGR.enabled = false;

            upgradeMenuAnimator.SetBool("active", true);
            abilityMenuAnimator.SetBool("active", false);
            upgradeMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = true;
            abilityMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = false;
        }



    }

    /// <summary>
    /// Equips the ability only if it is owned; otherwise the call is ignored. The label animation
    /// waits until AbilityMenuToggle closes the menu.
    /// </summary>
    public void ChooseSpecial(int index)
    {
        if (SaveManager.Instance.IsAbilityOwned(index))
        {
            SaveManager.Instance.state.equipedAbilityIndex = index;
        }

    }

    /// <summary>
    /// Same ownership check for towers; TowerMenuToggle reacts to the change on close.
    /// </summary>
    public void ChooseTower(int index)
    {
        if (SaveManager.Instance.IsTowerOwned(index))
        {
            SaveManager.Instance.state.equipedTowerIndex = index;
        }
    }
}
