using UnityEngine;

/// <summary>
/// Tower button of the ship setup; holds its tower's figures, which TowerButtonManager also reads
/// for the equipped tower at start.
/// </summary>
public class TowerPanelButton : MonoBehaviour
{
    [Header("Unity Setup")]
    public SelectedTower towerInfo;

    /// <summary>
    /// Called by the button's click. SelectTower takes a SelectedTower, which a click can't pass,
    /// so the button hands over its own.
    /// </summary>
    public void ShowTowerInfo()
    {
        FindObjectOfType<SelectedTowerInfo>().SelectTower(towerInfo);
    }
}
