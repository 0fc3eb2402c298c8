/*
 * Runs the end-of-game screen. GameOver stops the music, records a new best wave, shows any level
 * gain and the medal requirements, opens the canvas and disables each active Turret. It then
 * starts a timed sequence that counts the wave and kill numbers up one step per call and lights
 * medals in order. Update keeps waveReached in step with the WaveSpawner and, once the game is
 * over, fades the player HUD out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverMenu : MonoBehaviour
{
    [Header("Unity Setup")]
    public Text wavesReachedText;
    public Text enemiesKilledText;
    public Text xpEarnedText;
    public Text levelUpText;
    public Text instanceNumberText;
    public Canvas canvas;
    public GraphicRaycaster canvasGR;
    public Animator canvasAnimator;
    public CanvasGroup playerHudCanvasGroup;
    public AudioSource waveCountSound;
    public AudioSource enemyCountSound;
    public GameObject newBestText;
    public GameObject newBestGlow;
    public GameObject levelUp;
    public GameObject levelUpGlow;

    [Header("Medal Setup")]
    public Medal[] medals;
    public Text highestRanking;
    public Image highestRankingGlow;

    [HideInInspector]
    public int enemiesKilled;

    StageInfo stageInfo;
    SceneFader sceneFader;
    WaveSpawner waveSpawner;

    bool gameIsOver;

    int waveReached;
    int displayedWavesReached;
    int displayedEnemiesKilled;
    int displayedXPEarned;
    /// <summary>
    /// Level at scene start, so GameOver can tell how many levels were gained during the run.
    /// </summary>
    int startPlayerLevel;


    public void Start()
    {
        stageInfo = FindObjectOfType<StageInfo>();
        startPlayerLevel = SaveManager.Instance.state.level;
        sceneFader = FindObjectOfType<SceneFader>();
        waveSpawner = FindObjectOfType<WaveSpawner>();
    }

    public void Update()
    {
        // Recomputed every frame as the spawner's nextWave plus one, so GameOver and SaveScore use
        // the value from the latest Update.
        waveReached = waveSpawner.nextWave + 1;

        if (gameIsOver && playerHudCanvasGroup.alpha > 0)
        {
            // Subtracts one alpha per second, so a fully visible HUD is gone after about one
            // second.
            playerHudCanvasGroup.alpha -= (1 * Time.deltaTime);
        }
    }

    public void UpdateWaveReachedText()
    {
        // Called repeatedly: each call adds one and plays the tick sound until the shown number
        // equals waveReached; later calls only rewrite the same text.
        if(displayedWavesReached < waveReached)
        {
            displayedWavesReached += 1;
            waveCountSound.Play();
        }
        wavesReachedText.text = "达到波数 : " + displayedWavesReached.ToString();
    }

    public void UpdateEnemiesKilledText()
    {
        // Same one-step count-up as the wave text, chasing enemiesKilled.
        if (displayedEnemiesKilled < enemiesKilled)
        {
            displayedEnemiesKilled += 1;
            enemyCountSound.Play();

        }
        enemiesKilledText.text = "击杀敌人 : " + displayedEnemiesKilled.ToString();
    }

    public void UpdateXPEarnedText()
    {
        if (displayedXPEarned < SaveManager.Instance.state.xpEarned)
        {
            displayedXPEarned += 1;
        }
        xpEarnedText.text = "获得 XP : " + displayedXPEarned.ToString();
    }

    public void GameOver()
    {
        FindObjectOfType<MusicManager>().StopMusic();
        // Runs first so the new-best markers are set up before the canvas is shown.
        SaveScore();

        if (SaveManager.Instance.state.level > startPlayerLevel)
        {
            levelUp.SetActive(true);
            levelUpGlow.SetActive(true);

            if ((SaveManager.Instance.state.level - startPlayerLevel) == 1)
            {
                // Gain is the current level minus the start level; for example, start 4 and now 6
                // shows +2.
                levelUpText.text = "升级! \n  +" + (SaveManager.Instance.state.level - startPlayerLevel).ToString() + " 升级点";
            }
            else
            {
                levelUpText.text = "升级! \n  +" + (SaveManager.Instance.state.level - startPlayerLevel).ToString() + " 升级点";
            }
        }

        // Loops over medals.Length, so medalWaveRequirement needs at least as many entries.
        for (int i = 0; i < medals.Length; i++)
        {
            medals[i].waveRequirement.text = stageInfo.medalWaveRequirement[i].ToString();
        }
        
        instanceNumberText.text = "死亡次数" + SaveManager.Instance.state.playerInstance.ToString();

        gameIsOver = true;
        // Layer -1 lets the Animator find the state by name; normalized time 0 restarts it from
        // the beginning.
        canvasAnimator.Play("Game Over Menu Load", -1, 0);
        canvas.enabled = true;
        canvasGR.enabled = true;
        StartCoroutine(UpdateText());

        // Disables each active Turret component so its Update no longer runs behind the menu.
        Turret[] turrets = FindObjectsOfType<Turret>();
        for (int i = 0; i < turrets.Length; i++)
        {
            turrets[i].enabled = false;
        }
    }

    /// <summary>
    /// Lights the medal tiers in order, 0.25 s apart. A tier is checked only after the one below it
    /// has passed, and each tier overwrites the highest-ranking text, colors and glow, so the last
    /// tier reached is what stays. With requirements 5, 10, 20, 30 and waveReached 12, bronze and
    /// then silver light up, and silver stays shown.
    /// </summary>
    IEnumerator UpdateMedals()
    {
        
        if (waveReached >= stageInfo.medalWaveRequirement[0])
        {
            highestRankingGlow.color = medals[0].mainColor;
            highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
            highestRanking.color = medals[0].mainColor;
            highestRanking.GetComponent<Shadow>().effectColor = medals[0].shadowColor;
            highestRanking.text = "青铜";
            medals[0].canvasGroup.alpha = 1f;
            medals[0].animator.Play("Medal Glow", -1, 0);

            medals[0].sound.Play();

            if (waveReached >= stageInfo.medalWaveRequirement[1])
            {
                yield return new WaitForSeconds(0.25f);

                highestRankingGlow.color = medals[1].mainColor;
                highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
                highestRanking.color = medals[1].mainColor;
                highestRanking.GetComponent<Shadow>().effectColor = medals[1].shadowColor;
                highestRanking.text = "白银";
                medals[1].canvasGroup.alpha = 1f;
                medals[1].animator.Play("Medal Glow", -1, 0);

                medals[1].sound.Play();

                if (waveReached >= stageInfo.medalWaveRequirement[2])
                {
                    yield return new WaitForSeconds(0.25f);

                    highestRankingGlow.color = medals[2].mainColor;
                    highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
                    highestRanking.color = medals[2].mainColor;
                    highestRanking.GetComponent<Shadow>().effectColor = medals[2].shadowColor;
                    highestRanking.text = "黄金";
                    medals[2].canvasGroup.alpha = 1f;
                    medals[2].animator.Play("Medal Glow", -1, 0);


                    medals[2].sound.Play();

                    if (waveReached >= stageInfo.medalWaveRequirement[3])
                    {
                        yield return new WaitForSeconds(0.25f);

                        highestRankingGlow.color = medals[3].mainColor;
                        highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
                        highestRanking.color = medals[3].mainColor;
                        highestRanking.GetComponent<Shadow>().effectColor = medals[3].shadowColor;
                        highestRanking.text = "铂金";
                        medals[3].canvasGroup.alpha = 1f;
                        medals[3].animator.Play("Medal Glow", -1, 0);

                        medals[3].sound.Play();
                    }
                }
            }
        }
        
    }

    IEnumerator UpdateText()
    {
        // Step intervals are set so the wave count-up lasts about 1 s and the kill count-up about
        // 3 s; for example, 20 waves gives 0.05 s per step and 150 kills gives 0.02 s.
        float wavesReachedUpdateTime = 1f / waveReached;
        float enemiesKilledUpdateTime = 3f / enemiesKilled;

        // Nothing counts during the first 2 s; after that, waves, medals and kills start 0.25 s
        // apart.
        yield return new WaitForSeconds(2);

        InvokeRepeating("UpdateWaveReachedText", 0, wavesReachedUpdateTime);

        yield return new WaitForSeconds(0.25f);

        StartCoroutine(UpdateMedals());

        yield return new WaitForSeconds(0.25f);

        InvokeRepeating("UpdateEnemiesKilledText", 0, enemiesKilledUpdateTime);

        // XP is written at its final value at once rather than counted up.
        xpEarnedText.text = "获得 XP : " + SaveManager.Instance.state.xpEarned.ToString();
    }

    public void QuitToMenu()
    {
        // Stops further button presses while the fade runs, so Quit or Retry cannot fire twice.
        canvas.GetComponent<CanvasGroup>().interactable = false;
        sceneFader.FadeTo("Main Menu");
    }

    public void Retry()
    {
        canvas.GetComponent<CanvasGroup>().interactable = false;
        sceneFader.FadeTo(SceneManager.GetActiveScene().name);
    }

    public void SaveScore()
    {
        StageInfo stageInfo = FindObjectOfType<StageInfo>();

        // stageNumber is 1-based, so stage 1 maps to bestWaves[0]. Only a strictly higher wave
        // replaces the record and shows the new-best markers.
        if (SaveManager.Instance.state.bestWaves[stageInfo.stageNumber-1] < waveReached)
        {
            newBestText.SetActive(true);
            newBestGlow.SetActive(true);
            SaveManager.Instance.state.bestWaves[stageInfo.stageNumber - 1] = waveReached;
        }

        SaveManager.Instance.Save("save");
    }

    /// <summary>
    /// Serializable so each array element's fields can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public class Medal
    {
        public Text waveRequirement;
        public Color mainColor;
        public Color shadowColor;
        public CanvasGroup canvasGroup;
        public Animator animator;
        public AudioSource sound;
    }
}
