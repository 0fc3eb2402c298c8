using UnityEngine;


public class StageInfo : MonoBehaviour
{
    [Header("Tutorial Settings")]
    public bool isTutorialStage;
    [Header("Info")]
    public int stageNumber;
    public int[] medalWaveRequirement;

    public void Start()
    {
        // these should only exist in Stage scene, so handle the data here
        if(isTutorialStage == false)
        {
            // -1 and any value of 1 or more reset to 0, and 0 counts up to 1, so non-tutorial runs
            // alternate 0 and 1.
            if(SaveManager.Instance.state.gamesBeforeAd == -1)
            {
                SaveManager.Instance.state.gamesBeforeAd = 0;
            }
            else if (SaveManager.Instance.state.gamesBeforeAd >= 1)
            {
                SaveManager.Instance.state.gamesBeforeAd = 0;
            }
            else
            {
                SaveManager.Instance.state.gamesBeforeAd++;
            }
        }
        // Per-run stats reset on every stage start, tutorial included, before any save or load.
        SaveManager.Instance.state.xpEarned = 0; 
        SaveManager.Instance.state.currentKillStreak = 0; 
        SaveManager.Instance.state.xpMultiplier = 1;
        SaveManager.Instance.state.enemyDifficultyMult = 1f;

        // increasing iteration of "instance" of the game
        // (just helps with loading new stages)
        SaveManager.Instance.state.playerInstance++;

        // Only real stages write the save; the tutorial loads its own slot instead.
        if(isTutorialStage == false)
        {
            SaveManager.Instance.Save("save");
        }
        else
        {
            SaveManager.Instance.Load("tutorial");
        }
        
    }
}
