/*
 * Shows only the tower buttons whose index the save marks as owned, rechecking every 0.25 seconds.
 * At start it passes the equipped tower's info to the scene's SelectedTowerInfo.
 */
using UnityEngine;

public class TowerButtonManager : MonoBehaviour
{
    /// <summary>
    /// Button i stands for tower index i in the save.
    /// </summary>
    [Header("Tower Buttons")]
    public GameObject[] towerButtons;

    private void Start()
    {
        InvokeRepeating("TowerCheck", 0f, 0.25f);
        SetTowerInfo();
    }

    private void TowerCheck()
    {
        for (int i = 0; i < towerButtons.Length; i++)
        {
            if (SaveManager.Instance.IsTowerOwned(i))
            {
                towerButtons[i].SetActive(true);
            }
            else
            {
                towerButtons[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Needs a SelectedTowerInfo in the scene and a TowerPanelButton on the equipped tower's
    /// button.
    /// </summary>
    private void SetTowerInfo()
    {
        FindObjectOfType<SelectedTowerInfo>().
            SelectTower(towerButtons[SaveManager.Instance.state.equipedTowerIndex].GetComponent<
            TowerPanelButton>().towerInfo);
    }
}
