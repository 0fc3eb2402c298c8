/*
 * Shows or hides each ability button depending on whether the save data owns the ability at the
 * same index. It rechecks every 0.25 s, so buttons follow ownership changes without being told.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AbilityButtonManager : MonoBehaviour
{
    [Header("Ability Buttons")]
    public GameObject[] abilityButtons;

    void Start()
    {
        InvokeRepeating("AbilityCheck", 0, 0.25f);
    }

    void AbilityCheck()
    {
        for (int i = 0; i < abilityButtons.Length; i++)
        {
            if (SaveManager.Instance.IsAbilityOwned(i))
            {
                abilityButtons[i].SetActive(true);
            }
            else
            {
                abilityButtons[i].SetActive(false);
            }
        }
    }
}
