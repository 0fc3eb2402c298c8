/*
 * Per-weapon name, saved index and base dps, read by SelectedWeaponsPanel.
 */
using UnityEngine;

public class WeaponItem : MonoBehaviour
{
    public string weaponName;
    public int weaponIndex;

    public int weaponDps;
}
