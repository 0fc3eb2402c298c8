/*
 * Keeps the three equipped-weapon slots, the weapon picker and the dps labels in step with saved
 * state. FirstWeaponSlotUpdate places owned weapons by their saved indices and opens slots for the
 * owned count, then starts two 0.1 second polls: CheckForUpdates shows newly owned weapons, and
 * UpdateEquipedWeapons packs the slots, writes the equipped indices back and redraws names and
 * dps. That update is skipped while ShipSetup sets inUpgradeMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedWeaponsPanel : MonoBehaviour
{
    [Header("Displayed Weapon Info")]
    public Text[] weaponNames;
    public Text[] weaponDps;

    [Header("Displayed Stats")]
    public Text avgDps;
    public Text equipedAbility;
    public Text equipedTower;

    [Header("Unity Setup")]
    public GameObject[] availableSlots;
    public Transform[] equipedWeaponSlots;
    public GameObject[] weaponSelectSlots;
    /// <summary>
    /// Shares its index with weaponSelectSlots and the ownership checks, so weapons[w] parks in
    /// weaponSelectSlots[w].
    /// </summary>
    public Transform[] weapons;
    public bool inUpgradeMenu;
    /// <summary>
    /// Counted during FirstWeaponSlotUpdate and reset at its end, so each call counts from zero.
    /// </summary>
    private int ownedWeaponCount;


    private void Start()
    {
        UpdateCurrentAbility();
        UpdateCurrentTower();
    }

    /// <summary>
    /// Resets the layout for a cleared save: weapon 0 goes into the first equipped slot and every
    /// other weapon back into its own picker slot, which is hidden. Slots two and three end up
    /// empty.
    /// </summary>
    public void ClearSaveUpdate()
    {
        for (int w = 0; w < weapons.Length; w++)
        {
            if (w == 0)
            {
                weapons[w].SetParent(equipedWeaponSlots[0]);
                weapons[w].localPosition = Vector3.zero;
            }
            else
            {
                weapons[w].SetParent(weaponSelectSlots[w].transform);
                weaponSelectSlots[w].SetActive(false);
            }
        }
        
 
    }

   public void FirstWeaponSlotUpdate()
    {
        for (int w = 0; w < weapons.Length; w++)
        {
            if (SaveManager.Instance.IsWeaponOwned(w))
            {
                ownedWeaponCount++;
                // If a weapon matches more than one saved index, the last matching check decides
                // its slot, since each SetParent moves it again.
                if (w == SaveManager.Instance.state.equipedWeaponFirstIndex)
                {
                    weapons[w].SetParent(equipedWeaponSlots[0]);
                    weapons[w].localPosition = Vector3.zero;
                }
                if (w == SaveManager.Instance.state.equipedWeaponSecondIndex)
                {
                    weapons[w].SetParent(equipedWeaponSlots[1]);
                    weapons[w].localPosition = Vector3.zero;
                }
                if (w == SaveManager.Instance.state.equipedWeaponThirdIndex)
                {
                    weapons[w].SetParent(equipedWeaponSlots[2]);
                    weapons[w].localPosition = Vector3.zero;
                }

                // Weapon 0's picker slot is hidden in both branches; only when no saved index is 0
                // is its first child moved first, under the picker slot of the first equipped
                // weapon.
                if(w == 0)
                {
                    if (SaveManager.Instance.state.equipedWeaponFirstIndex != 0 && SaveManager.Instance.state.equipedWeaponSecondIndex != 0 && SaveManager.Instance.state.equipedWeaponThirdIndex != 0)
                    {
                        weaponSelectSlots[w].transform.GetChild(0).SetParent(weaponSelectSlots[SaveManager.Instance.state.equipedWeaponFirstIndex].transform);
                        weaponSelectSlots[w].SetActive(false);
                    }
                    else
                    {
                        weaponSelectSlots[w].SetActive(false);
                    }
                }

            }
            else if (!SaveManager.Instance.IsWeaponOwned(w))
            {
                weaponSelectSlots[w].SetActive(false);
            }
        }

        // Owning no weapons matches no branch and leaves the slot panels unchanged.
        if(ownedWeaponCount == 1)
        {
            availableSlots[1].SetActive(false);
            availableSlots[2].SetActive(false);
        }
        else if(ownedWeaponCount == 2)
        {
                availableSlots[1].SetActive(true);
                availableSlots[2].SetActive(false);
        }
        else if (ownedWeaponCount > 2)
        {
            availableSlots[1].SetActive(true);
            availableSlots[2].SetActive(true);

        }

        ownedWeaponCount = 0;
        // Both polls start at once and repeat every 0.1 seconds; the strings must match the method
        // names.
        InvokeRepeating("CheckForUpdates", 0, 0.1f);
        InvokeRepeating("UpdateEquipedWeapons", 0, 0.1f);
    }

    /// <summary>
    /// Picks up weapons gained since the last tick: each owned weapon other than weapon 0 gets its
    /// picker slot shown, and the slot panels follow the owned count as in FirstWeaponSlotUpdate.
    /// Picker slots are only shown here, never hidden.
    /// </summary>
    public void CheckForUpdates()
    {
        int tempCount = 0;
        for (int w = 0; w < weapons.Length; w++)
        {
            if (SaveManager.Instance.IsWeaponOwned(w))
            {
                tempCount++;
                if (w != 0)
                {
                    weaponSelectSlots[w].SetActive(true);
                }
            }
        }
        if (tempCount == 1)
        {
            availableSlots[1].SetActive(false);
            availableSlots[2].SetActive(false);
        }
        if(tempCount == 2)
        {
            availableSlots[1].SetActive(true);
            availableSlots[2].SetActive(false);
        }
        else if (tempCount > 2)
        {
            availableSlots[1].SetActive(true);
            availableSlots[2].SetActive(true);

        }
        tempCount = 0;
    }

    public void UpdateEquipedWeapons()
    {
        //Stops if in upgrade menu
        if (inUpgradeMenu)
            return;

        //sorting weapons
        if (DragHandler.ItemBeingDragged == null)
        {
            //First Weapon
            if (equipedWeaponSlots[0].childCount == 0)
            {

                // Runs only when nothing is being dragged. SetParent takes effect at once, so
                // after slot two moves up into slot one the check below sees slot two empty and
                // pulls slot three up; with one item per slot, filled slots end packed from the
                // first.
                if (equipedWeaponSlots[1].childCount == 1)
                {
                    equipedWeaponSlots[1].GetChild(0).SetParent(equipedWeaponSlots[0]);
                }
                else if (equipedWeaponSlots[2].childCount == 1)
                {
                    equipedWeaponSlots[2].GetChild(0).SetParent(equipedWeaponSlots[0]);
                }
            }
            //Second Weapon
            if (equipedWeaponSlots[1].childCount == 0 && equipedWeaponSlots[2].childCount == 1)
                {
                equipedWeaponSlots[2].GetChild(0).SetParent(equipedWeaponSlots[1]);
                }
        }

        //Setting weapon references
        WeaponItem firstWeapon = equipedWeaponSlots[0].GetComponentInChildren<WeaponItem>();
        // Null for an empty slot, which the dps and label code below handles.
        WeaponItem secondWeapon = equipedWeaponSlots[1].GetComponentInChildren<WeaponItem>();
        WeaponItem thirdWeapon = equipedWeaponSlots[2].GetComponentInChildren<WeaponItem>();

        //Adjusting amount of active slots and updating stats in save
        if (DragHandler.ItemBeingDragged == null)
        {
            float averageDpsCounter;
            float averageDpsCounterTwo;
            float averageDpsCounterThree;
            // Ends as the number of the last filled slot, which after packing is the count of
            // equipped weapons; starting at 1 keeps the divisor non-zero, so three empty slots
            // give 0.
            int weaponCount = 1;

            if (firstWeapon != null)
            {
                averageDpsCounter = (firstWeapon.weaponDps * SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult);
                weaponCount = 1;
            }
            else
            {
                averageDpsCounter = 0;
            }
            if (secondWeapon != null)
            {
                averageDpsCounterTwo = (secondWeapon.weaponDps * SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult);
                weaponCount = 2;
            }
            else
            {
                averageDpsCounterTwo = 0;
            }
            if (thirdWeapon != null)
            {
                
                averageDpsCounterThree = (thirdWeapon.weaponDps * SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult);
                weaponCount = 3;
            }
            else
            {
                averageDpsCounterThree = 0;
            }

            // Each weapon counts as base dps times both saved multipliers, then the mean is
            // rounded: base 100 and 50 with damageMult 1.2 and fireRateMult 1.5 give (180 + 90) /
            // 2 = 135, which is saved and shown.
            SaveManager.Instance.state.averageDps = Mathf.RoundToInt((averageDpsCounter + averageDpsCounterTwo + averageDpsCounterThree) / weaponCount);
            avgDps.text = Mathf.RoundToInt((averageDpsCounter + averageDpsCounterTwo + averageDpsCounterThree) / weaponCount).ToString();
        }
        else
        {
            // During a drag the slots may be mid-move, so no average is computed or saved.
            avgDps.text = "---";
        }

        #region Weapon Update
        //Update First Slot
        if (firstWeapon != null)
        {
            // Indices are written back on every poll, so a weapon dropped into a slot reaches save
            // state by the next poll.
            SaveManager.Instance.state.equipedWeaponFirstIndex = firstWeapon.weaponIndex;
            weaponNames[0].text = firstWeapon.weaponName;
            weaponDps[0].text = Mathf.RoundToInt((firstWeapon.weaponDps * SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult)).ToString() + "dps";

        }
        else
        {
            weaponNames[0].text = string.Empty;
            weaponDps[0].text = string.Empty;
        }

        //Update Second Slot
        if (secondWeapon != null)
        {
            SaveManager.Instance.state.equipedWeaponSecondIndex = secondWeapon.weaponIndex;
            weaponNames[1].text = secondWeapon.weaponName;
            weaponDps[1].text = Mathf.RoundToInt((secondWeapon.weaponDps * SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult)).ToString() + "dps";
        }
        else
        {
            // An empty second or third slot stores 999, which UpdateDps checks to skip that slot's
            // animation. An empty first slot has no such branch and keeps its last saved index.
            SaveManager.Instance.state.equipedWeaponSecondIndex = 999;
            weaponNames[1].text = string.Empty;
            weaponDps[1].text = string.Empty;
        }

        //Update Third Slot
        if (thirdWeapon != null)
        {
            SaveManager.Instance.state.equipedWeaponThirdIndex = thirdWeapon.weaponIndex;
            weaponNames[2].text = thirdWeapon.weaponName;
            weaponDps[2].text = Mathf.RoundToInt((thirdWeapon.weaponDps * SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult)).ToString() + "dps";
        }
        else
        {
            SaveManager.Instance.state.equipedWeaponThirdIndex = 999;
            weaponNames[2].text = string.Empty;
            weaponDps[2].text = string.Empty;
        }
        #endregion
    }

    /// <summary>
    /// The saved ability and tower indices must lie inside SaveManager's name arrays.
    /// </summary>
    public void UpdateCurrentAbility()
    {
        equipedAbility.text = SaveManager.Instance.abilityNames[SaveManager.Instance.state.equipedAbilityIndex];
    }

    public void UpdateCurrentTower()
    {
        equipedTower.text = SaveManager.Instance.towerNames[SaveManager.Instance.state.equipedTowerIndex];
    }


    #region Stat Effects
    /// <summary>
    /// Restarts the dps pulse animations from time 0 on any layer, so repeated calls replay them:
    /// the first slot always, the second and third only when their saved index is not 999, then the
    /// average label.
    /// </summary>
    public void UpdateDps()
    {
        for(int i = 0; i < weaponDps.Length; i++)
        {
            if(i == 0)
            {
                weaponDps[i].gameObject.GetComponent<Animator>().Play("Weapon Slot Dps Update", -1, 0);
            }
            if (i == 1)
            {
                if(SaveManager.Instance.state.equipedWeaponSecondIndex != 999)
                {
                    weaponDps[i].gameObject.GetComponent<Animator>().Play("Weapon Slot Dps Update", -1, 0);
                }
            }
            if (i == 2)
            {
                if(SaveManager.Instance.state.equipedWeaponThirdIndex != 999)
                {
                    weaponDps[i].gameObject.GetComponent<Animator>().Play("Weapon Slot Dps Update", -1, 0);
                }
            }
        }
        avgDps.gameObject.GetComponent<Animator>().Play("Average Dps Update", -1, 0);
    }
    /// <summary>
    /// Restarts the ability label animation; ShipSetup calls it only when closing the ability menu
    /// after the equipped ability changed.
    /// </summary>
    public void UpdateAbility()
    {
        equipedAbility.gameObject.GetComponent<Animator>().Play("Equipped Ability Update", -1, 0);
    }
    public void UpdateTower()
    {
        equipedTower.gameObject.GetComponent<Animator>().Play("Equipped Tower Update", -1, 0);
    }
    #endregion
}
