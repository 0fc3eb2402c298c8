/*
 * Cycles one tower button's display through its configured levels, showing the sprite, damage per
 * second, range and level every 2 seconds in a loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerButtonController : MonoBehaviour
{
    [Header("Turret Setup")]
    public Image towerImage;
    public Text towerDps;
    public Text towerLevel;
    public Text towerRange;
    [Header("Levels")]
    public TowerButtonLevel[] levels;

    /// <summary>
    /// Index of the level shown next; ChangeLevel wraps it back to 0 once it reaches levels.Length.
    /// </summary>
    private int currentLevel;

    [System.Serializable]
    public class TowerButtonLevel
    {
        public Sprite towerImage;
        public int towerDps;
        public int towerLevel;
        public float towerRange;
    }

    public void Start()
    {
        InvokeRepeating("ChangeLevel", 0f, 2f);
    }

    /// <summary>
    /// With 3 levels, calls show levels 0, 1 and 2. On the next call currentLevel is 3, so the else
    /// branch resets it to 0 and shows level 0, and the final increment makes the following call
    /// show level 1. An empty array only increments the counter.
    /// </summary>
    public void ChangeLevel() 
    {
        for (int i = 0; i < levels.Length; i++)
        {
            if (currentLevel < levels.Length)
            {
                if (i == currentLevel)
                {
                    towerImage.sprite = levels[i].towerImage;
                    towerDps.text = levels[i].towerDps.ToString();
                    towerRange.text = levels[i].towerRange.ToString();
                    // The level text is "Lv" followed by the number, as in Lv2.
                    towerLevel.text = "Lv" + (levels[i].towerLevel).ToString();
                }
            }
            else
            {
                currentLevel = 0;
                towerImage.sprite = levels[0].towerImage;
                towerDps.text = levels[0].towerDps.ToString();
                towerRange.text = levels[i].towerRange.ToString();
                towerLevel.text = "Lv" + (levels[0].towerLevel).ToString();
            }
        }
        currentLevel++;
    }
}
