using UnityEngine;
using UnityEngine.UI;

public class SelectedTowerInfo : MonoBehaviour {

    [Header("Unity Setup")]
    public Image turretImage;
    public Text cost;
    public Text dps;
    public Text fireRate;
    public Text range;
    public Text level;
    public Text towerName;
    public AudioSource levelChangeSound; //Play a sound when we change the level of the selected tower

    /// <summary>
    /// Levels are indexed 0 to N-1 and shown as Lv1 to LvN.
    /// </summary>
    [HideInInspector] public SelectedTower selectedTower; //We use this class to get all data about the selected tower, this is important has we want to give each tower different stats across the 4 levels.
    private int currentLevel;

    //This class does not apply the tower or upgrade it, it's just here to show the player information about the tower

    public void SelectTower(SelectedTower tower)
    {
        currentLevel = 0;
        selectedTower = tower;
        towerName.text = selectedTower.towerName;
        turretImage.sprite = selectedTower.levelImages[0];
        cost.text = selectedTower.levelCosts[0].ToString() + " 金币";
        dps.text = selectedTower.levelDps[0].ToString();
        fireRate.text = selectedTower.levelFireRates[0].ToString();
        range.text = selectedTower.levelRange[0].ToString();
        level.text = "Lv1";

        GetComponent<Animator>().Play("Selected Tower Info Update", -1, 0); //Animation to make this a bit more animated
    }

    /// <summary>
    /// Wraps from the last level back to the first. The number of levels comes from levelImages, so
    /// the other arrays must be at least that long.
    /// </summary>
    public void NextLevel()
    {
        if (currentLevel == selectedTower.levelImages.Length - 1) //Cycle through the different levels
        {
            currentLevel = 0;
        }
        else
        {
            currentLevel++;
        }

        turretImage.sprite = selectedTower.levelImages[currentLevel];
        cost.text = selectedTower.levelCosts[currentLevel].ToString() + " 金币";
        dps.text = selectedTower.levelDps[currentLevel].ToString();
        fireRate.text = selectedTower.levelFireRates[currentLevel].ToString();
        range.text = selectedTower.levelRange[currentLevel].ToString();
        level.text = "Lv" + (currentLevel + 1).ToString();

        GetComponent<Animator>().Play("Selected Tower Info Update", -1, 0);
        levelChangeSound.Play();
    }

    /// <summary>
    /// Going back from level 0 wraps around to the last level.
    /// </summary>
    public void PreviousLevel()
    {
        if (currentLevel == 0)
        {
            currentLevel = selectedTower.levelImages.Length - 1;
        }
        else
        {
            currentLevel--;
        }

        turretImage.sprite = selectedTower.levelImages[currentLevel];
        cost.text = selectedTower.levelCosts[currentLevel].ToString() + " 金币";
        dps.text = selectedTower.levelDps[currentLevel].ToString();
        fireRate.text = selectedTower.levelFireRates[currentLevel].ToString();
        range.text = selectedTower.levelRange[currentLevel].ToString();
        level.text = "Lv" + (currentLevel + 1).ToString();

        GetComponent<Animator>().Play("Selected Tower Info Update", -1, 0);
        levelChangeSound.Play();
    }
}
