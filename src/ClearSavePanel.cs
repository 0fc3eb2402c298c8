/*
 * Drives a confirmation panel that is shown and hidden through its CanvasGroup. On confirm it
 * wipes the save but keeps the hints setting, unlocks the first item of each kind again, refreshes
 * the menu panels that read the save, and writes the save back to disk.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class ClearSavePanel : MonoBehaviour
{
    [Header("Canvas Setup")]
    public CanvasGroup canvasGroup;

    public void ShowPanel()
    {
        // All three settings change together: with alpha alone at 0, a hidden panel would still
        // catch clicks.
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1;
    }

    public void ClearSaveConfirm()
    {
        // The hints preference is read before ResetSave and written back after Load, so the reload
        // cannot overwrite it.
        bool hintsOnCheck = SaveManager.Instance.state.hintsOn;
        SaveManager.Instance.ResetSave();
        SaveManager.Instance.Load("save");
        SaveManager.Instance.state.hintsOn = hintsOnCheck;

        StageButton[] stageButtons = FindObjectsOfType<StageButton>();

        for (int i = 0; i < stageButtons.Length; i++)
        {
            stageButtons[i].UpdateButton();
        }

        // Index 0 of weapons, ships, towers, trails and abilities is unlocked again before the
        // selection panel refreshes below from the save.
        SaveManager.Instance.UnlockWeapon(0);
        SaveManager.Instance.UnlockShip(0);
        SaveManager.Instance.UnlockTower(0);
        SaveManager.Instance.UnlockTrail(0);
        SaveManager.Instance.UnlockAbility(0);

        FindObjectOfType<SelectedWeaponsPanel>().UpdateCurrentAbility();
        FindObjectOfType<SelectedWeaponsPanel>().UpdateCurrentTower();
        FindObjectOfType<SelectedWeaponsPanel>().UpdateDps();
        FindObjectOfType<SelectedWeaponsPanel>().UpdateAbility();
        FindObjectOfType<SelectedWeaponsPanel>().UpdateTower();

        FindObjectOfType<SelectedWeaponsPanel>().ClearSaveUpdate();
        FindObjectOfType<SelectedWeaponsPanel>().FirstWeaponSlotUpdate();
        FindObjectOfType<SelectedWeaponsPanel>().UpdateEquipedWeapons();

        FindObjectOfType<StoreControl>().MainButtonUpdate();
        FindObjectOfType<MainMenuControl>().UpdateLevelXp();
        // Saved only after every reset and unlock, so the file holds the starter state.
        SaveManager.Instance.Save("save");

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;
    }

    public void ClearSaveCancel()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;
    }
}
