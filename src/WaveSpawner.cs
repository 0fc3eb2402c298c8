/*
 * Runs endless enemy waves as a small state machine kept in state. COUNTING counts waveCountdown
 * down, then SpawnWave starts a spawn coroutine that sets SPAWNING and later WAITING. WAITING
 * lasts until no object tagged Enemy is found, when WaveCompleted returns to COUNTING and advances
 * nextWave. A wave is either random, drawing from the enemies pool, or scripted by a Wave entry
 * whose ControlledWave number matches; that entry can also rewrite spawn timing, the cap, the
 * enemy level and the auto-progression flags. spawnedEnemies tracks live spawns against
 * maxActiveAtOnce, and each wave writes a difficulty multiplier into the SaveManager state that
 * Update reads back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveSpawner : MonoBehaviour
{
    [HideInInspector] public enum SpawnState { SPAWNING, WAITING, COUNTING };

    [HideInInspector] public SpawnState state = SpawnState.COUNTING;
    PlayerHud playerHud;
    PlayerController player;
    float newHealth;
    [HideInInspector] public bool bossFight = false;
    int currentMaxActive;
    int currentControlledWave;

    int enemyLevel = 1;
    public EnemyLevel[] enemyLevels;

    [Space]
    public bool autoChangeEnemyLevel = false;
    public int wavesBeforeNewEnemy = 5;
    int wavesPastTillNextLevel = 0;
    public int waveToBeginIncreasingEnemytDifficulty = 1;
    public float difficultyIncreasePerWave = .05f;

    [Space]
    [Header("Special Settings")]
    public bool ignoreSpawnChance = false;
    public bool ignoreBossEnemyLimits = false;

    [HideInInspector] public List<GameObject> enemies = new List<GameObject>();

    [Header("Active at once settings")]
    public int maxActiveAtOnce = 10;
    public bool autoChangeEnemyCount = false;
    public int wavesBeforeNewCount = 5;
    public int changeInEnemyCount = 1;
    int wavesPastTillNextCount = 0;

    [Header("Spawn time settings")]
    public float timeBetweenSpawns = 1f;
    public bool useMultiplier = false;
    public float spawnTimeMultiplier = .995f;

    [Header("Wave settings")]
    public int startingWave = 1;
    public float timeBetweenWaves = 5f;
    public bool replenishHealthBetweenWaves;
    public int healthGainedBetweenWaves = 10;
    [HideInInspector] public int nextWave = 0;
    [HideInInspector] public float waveCountdown;
    private float searchCountdown = 1f;

    [HideInInspector] public float difficultyMultiplier;
    List<GameObject> spawnedEnemies = new List<GameObject>();

    [System.Serializable] public class Wave
    {
        public ControlledWave controlledWave;
        public SpawnList[] spawnList;
    }

    [SerializeField] private List<Wave> waves = new List<Wave>();

    [System.Serializable]
    public class EnemyLevel
    {
        public GameObject[] enemies;
    }

    [Space]
    public Transform[] spawnPoints;

    void Start()
    {
        // Reset so the multiplier stays 1 until a wave reaches
        // waveToBeginIncreasingEnemytDifficulty.
        SaveManager.Instance.state.enemyDifficultyMult = 1;

        player = FindObjectOfType<PlayerController>();
        playerHud = FindObjectOfType<PlayerHud>();
        newHealth = player.health;
        // nextWave is a zero-based index while the HUD shows index plus one, so startingWave 1
        // gives index 0.
        nextWave = startingWave - 1;

        waveCountdown = timeBetweenWaves;

        // With enemyLevel 1 the pool starts with only the enemies of enemyLevels[0], so at least
        // one level must be set.
        for (int i = 0; i < enemyLevel; ++i)
        {
            for (int d = 0; d < enemyLevels[i].enemies.Length; ++d)
            {
                enemies.Add(enemyLevels[i].enemies[d]);
            }
        }

        currentMaxActive = maxActiveAtOnce;

        if (ignoreBossEnemyLimits) InvokeRepeating("NullifyBoss", 0f, 0.5f);
    }

    /// <summary>
    /// Remembers the last maxActiveAtOnce above 4 and puts it back whenever the cap drops to 4 or
    /// below; a cap of 10 lowered to 2 is 10 again within half a second.
    /// </summary>
    void NullifyBoss()
    {
        if(maxActiveAtOnce <= 4)
        {
            maxActiveAtOnce = currentMaxActive;
        }
        else
        {
            currentMaxActive = maxActiveAtOnce;
        }
    }

    void Update() //check whether or not enemy is alive!
    {
        difficultyMultiplier = SaveManager.Instance.state.enemyDifficultyMult;

        // Destroyed Unity objects compare equal to null, so killed enemies leave the list and free
        // slots for CanSpawnEnemies.
        spawnedEnemies.RemoveAll(item => item == null);

        if (state == SpawnState.WAITING)
        {
            if (!EnemyIsAlive()) //enemy is dead!
            {
                WaveCompleted();
            }
            else //still things left to do!
            {
                // Returning keeps waveCountdown frozen until the wave is cleared.
                return;
            }
        }

        if (waveCountdown <= 0)
        {
            // waveCountdown stays at or below zero while spawning, so this check stops a second
            // wave from starting every frame.
            if (state != SpawnState.SPAWNING)
            {
                // newHealth is the target set by WaveCompleted, capped here at maxHealth.
                if (replenishHealthBetweenWaves)
                {
                    if (this.newHealth > player.maxHealth)
                    {
                        player.health = player.maxHealth;
                    }
                    else
                    {
                        player.health = this.newHealth;
                    }
                }

                SpawnWave(nextWave);
            }
        }
        else
        {
            waveCountdown -= Time.deltaTime;
        }
    }

    void WaveCompleted() //Reset everything, initiate new wave for next time!
    {
        if (replenishHealthBetweenWaves)
        {
            newHealth = player.health + healthGainedBetweenWaves;
            StartCoroutine(RegenHealth());
        }

        // Runs before nextWave advances, so the progress counters count completed waves.
        CheckEnemySettings();
        playerHud.WaveComplete();
        state = SpawnState.COUNTING;
        waveCountdown = timeBetweenWaves;
        nextWave++;
    }

    IEnumerator RegenHealth()
    {
        // Ticks every 0.1 s over the wait: with timeBetweenWaves 5 and a gain of 10, that is 50
        // ticks of 0.2 health. Adding stops once health reaches newHealth or maxHealth, which one
        // last tick can pass slightly.
        for (int i = 0; i < timeBetweenWaves / .1f; ++i)
        {
            if(player.health < newHealth)
            {
                if (player.health < player.maxHealth)
                {
                    player.health += (healthGainedBetweenWaves / timeBetweenWaves / 10f);
                }
            }

            yield return new WaitForSeconds(.1f);
        }
    }

    void CheckEnemySettings()
    {
        if (autoChangeEnemyLevel)
        {
            // The counter climbs to wavesBeforeNewEnemy - 1, then the level rises and the counter
            // resets: with 5 that is every fifth completed wave, with 1 every wave, with 0 never.
            // Only the level number moves here; enemies gains new types where a controlled wave
            // sets updateEnemyLevel.
            if (wavesPastTillNextLevel < wavesBeforeNewEnemy - 1)
            {
                wavesPastTillNextLevel++;
            }
            else if (wavesPastTillNextLevel == wavesBeforeNewEnemy - 1)
            {
                enemyLevel++;
                wavesPastTillNextLevel = 0;
            }
        }

        if (autoChangeEnemyCount)
        {
            // The cap uses the same counting and grows by one each time.
            if (wavesPastTillNextCount < wavesBeforeNewCount - 1)
            {
                wavesPastTillNextCount++;
            }
            else if (wavesPastTillNextCount == wavesBeforeNewCount - 1)
            {
                maxActiveAtOnce++;
                wavesPastTillNextCount = 0;
            }
        }
    }

    bool EnemyIsAlive()
    {
        // The scene is searched at most once per second and the method answers true between
        // searches, so a cleared wave is noticed up to a second late.
        searchCountdown -= Time.deltaTime;

        if (searchCountdown <= 0f)
        {
            searchCountdown = 1f;

            // Any object tagged Enemy keeps the wave open, whether or not this spawner made it.
            if (GameObject.FindGameObjectWithTag("Enemy") == null)
            {
                return false;
            }
        }

        return true;
    }

    public void SpawnWave(int waveIndex)
    {
        // CheckForControlledWave also sets currentControlledWave, which every following waves[...]
        // access relies on.
        if (CheckForControlledWave(waveIndex))
        {
            // With onlyUpdateVariables the entry just changes settings, and the wave itself is a
            // random one.
            if(waves[currentControlledWave].controlledWave.onlyUpdateVariables)
            {
                if(waves[currentControlledWave].controlledWave.updateEnemyLevel)
                {
                    enemyLevel = waves[currentControlledWave].controlledWave.newEnemyLevel;

                    // Adds every type from levels 0 through newEnemyLevel - 1 that isn't in the
                    // pool yet; lowering the level removes nothing, and newEnemyLevel must not
                    // exceed enemyLevels.Length.
                    for (int i = 0; i < enemyLevel; ++i)
                    {
                        for (int d = 0; d < enemyLevels[i].enemies.Length; ++d)
                        {
                            if(!enemies.Contains(enemyLevels[i].enemies[d]))
                            enemies.Add(enemyLevels[i].enemies[d]);
                        }
                    }
                }

                if (waves[currentControlledWave].controlledWave.updateTimeBetweenSpawns)
                {
                    timeBetweenSpawns = waves[currentControlledWave].controlledWave.newTimeBetweenSpawns;
                }

                if (waves[currentControlledWave].controlledWave.updateMaxEnemyCount)
                {
                    maxActiveAtOnce = waves[currentControlledWave].controlledWave.newMaxEnemyCount;
                }

                // The auto flags are only ever switched on here: a false in the ControlledWave
                // leaves the current setting as it is.
                if (waves[currentControlledWave].controlledWave.autoChangeEnemyCount)
                {
                    autoChangeEnemyCount = waves[currentControlledWave].controlledWave.autoChangeEnemyCount;
                }

                if (waves[currentControlledWave].controlledWave.autoChangeEnemyLevel)
                {
                    autoChangeEnemyLevel = waves[currentControlledWave].controlledWave.autoChangeEnemyLevel;
                }

                if (waves[currentControlledWave].controlledWave.useMultiplierOnTimeBetweenSpawns)
                {
                    useMultiplier = waves[currentControlledWave].controlledWave.useMultiplierOnTimeBetweenSpawns;
                }

                StartCoroutine(SpawnRegularWave(waveIndex));
            }
            else
            {
                StartCoroutine(SpawnControlledWave(waveIndex));
            }
        }
        else
        {
            StartCoroutine(SpawnRegularWave(waveIndex));
        }
    }

    IEnumerator SpawnControlledWave(int waveIndex)
    {
        playerHud.NewWave(waveIndex + 1);
        state = SpawnState.SPAWNING;

        // enemiesInWave and inWaveCount are parallel lists, with one entry per spawn list in
        // order.
        SpawnList[] spawnLists = waves[currentControlledWave].spawnList;
        List<GameObject> enemiesInWave = new List<GameObject>();

        for (int i = 0; i < spawnLists.Length; ++i)
        {
            enemiesInWave.Add(spawnLists[i].enemy);
        }

        List<int> inWaveCount = new List<int>();

        for (int i = 0; i < spawnLists.Length; ++i)
        {
            inWaveCount.Add(spawnLists[i].amountToSpawn);
        }

        // Set before the gap is computed, so the new timing holds from this wave on.
        if (waves[currentControlledWave].controlledWave.updateTimeBetweenSpawns)
        {
            timeBetweenSpawns = waves[currentControlledWave].controlledWave.newTimeBetweenSpawns;
        }

        float newTimeBetweenSpawns = timeBetweenSpawns;

        if (useMultiplier)
        {
            // The gap shrinks geometrically with the wave index but not below 0.25 s: a base of 1
            // s, multiplier 0.995 and index 100 give about 0.61 s.
            newTimeBetweenSpawns = Mathf.Clamp(timeBetweenSpawns * Mathf.Pow(spawnTimeMultiplier, waveIndex), .25f, timeBetweenSpawns);
        }

        // With a starting wave of 1 and an increase of 0.05, wave index 9 (wave 10) sets 1 + 9 *
        // 0.05 = 1.45.
        if (waveIndex + 1 >= waveToBeginIncreasingEnemytDifficulty)
        SaveManager.Instance.state.enemyDifficultyMult = 1 + ((waveIndex + 1) - waveToBeginIncreasingEnemytDifficulty) * difficultyIncreasePerWave;

        if (waves[currentControlledWave].controlledWave.updateEnemyLevel)
        {
            enemyLevel = waves[currentControlledWave].controlledWave.newEnemyLevel;

            for (int i = 0; i < enemyLevel; ++i)
            {
                for (int d = 0; d < enemyLevels[i].enemies.Length; ++d)
                {
                    if (!enemies.Contains(enemyLevels[i].enemies[d]))
                        enemies.Add(enemyLevels[i].enemies[d]);
                }
            }
        }

        if (waves[currentControlledWave].controlledWave.updateMaxEnemyCount)
        {
            maxActiveAtOnce = waves[currentControlledWave].controlledWave.newMaxEnemyCount;
        }

        // A nonzero per-wave timeBetweenSpawns replaces the computed gap for this wave only,
        // multiplier included, while updateTimeBetweenSpawns changes the base for later waves.
        if(waves[currentControlledWave].controlledWave.timeBetweenSpawns != 0)
        {
            newTimeBetweenSpawns = waves[currentControlledWave].controlledWave.timeBetweenSpawns;
        }

        if (waves[currentControlledWave].controlledWave.autoChangeEnemyCount)
        {
            autoChangeEnemyCount = waves[currentControlledWave].controlledWave.autoChangeEnemyCount;
        }

        if (waves[currentControlledWave].controlledWave.autoChangeEnemyLevel)
        {
            autoChangeEnemyLevel = waves[currentControlledWave].controlledWave.autoChangeEnemyLevel;
        }

        if (waves[currentControlledWave].controlledWave.useMultiplierOnTimeBetweenSpawns)
        {
            useMultiplier = waves[currentControlledWave].controlledWave.useMultiplierOnTimeBetweenSpawns;
        }

        StartCoroutine(SpawnControlledEnemies(enemiesInWave.Count, enemiesInWave, inWaveCount, newTimeBetweenSpawns));
        // State stays SPAWNING; SpawnControlledEnemies sets WAITING when it finishes.
        yield break;
    }

    IEnumerator SpawnRegularWave(int waveIndex)
    {
        playerHud.NewWave(waveIndex + 1);
        state = SpawnState.SPAWNING;

        // Wave index 0 gives 3 enemies; index 9 draws a float from 30 to 35, floored to 30 through
        // 35.
        int numberOfEnemies = Mathf.FloorToInt(UnityEngine.Random.Range((waveIndex + 1) * 3f, (waveIndex + 1) * 3.5f));

        if (waveIndex + 1 >= waveToBeginIncreasingEnemytDifficulty)
        SaveManager.Instance.state.enemyDifficultyMult = 1 + ((waveIndex + 1) - waveToBeginIncreasingEnemytDifficulty) * difficultyIncreasePerWave;

        float newTimeBetweenSpawns = timeBetweenSpawns;

        if(useMultiplier)
        {
            newTimeBetweenSpawns = Mathf.Clamp(timeBetweenSpawns * Mathf.Pow(spawnTimeMultiplier, waveIndex), .25f, timeBetweenSpawns);
        }

        int extraAttempts = 0;
        // The bound is re-read each pass, so every rejected pick adds a pass and exactly
        // numberOfEnemies enemies spawn; a rejected pick still waits the full gap.
        for (int i = 0; i < numberOfEnemies + extraAttempts; ++i)
        {
            // Only an exact match with maxActiveAtOnce pauses here, and CanSpawnEnemies lets
            // spawning resume once a destroyed enemy lowers the count.
            if (spawnedEnemies.Count == maxActiveAtOnce)
                yield return new WaitUntil(CanSpawnEnemies);

            GameObject enemyToSpawn = enemies[UnityEngine.Random.Range(0, enemies.Count)];

            if (CheckEnemy(enemyToSpawn.GetComponent<EnemyControl>())) //Check the enemy for their spawn chance, and whether or not they should even spawn!
            {
                SpawnEnemy(enemyToSpawn);
                
            }
            else
            {
                extraAttempts++;
            }

            yield return new WaitForSeconds(newTimeBetweenSpawns);
        }

        state = SpawnState.WAITING;
        yield break;
    }

    bool CheckEnemy(EnemyControl enemy)
    {
        if (!ignoreSpawnChance)
        {
            float randomChance = UnityEngine.Random.Range(0f, .99f);

            // Passes when a roll from 0 to 0.99 is at most percentChanceToSpawn percent times the
            // pool size. For example, 20 percent with 3 types gives 0.6, about 61 percent of
            // rolls; with 5 or more types the threshold reaches 1 and every roll passes.
            if (randomChance <= 0.01 * enemy.percentChanceToSpawn * enemies.Count)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    public bool CheckForControlledWave(int waveIndex)
    {
        if (waves != null)
        {
            for (int i = 0; i < waves.Count; ++i)
            {
                // waveNumber is one-based. The first matching entry wins, and when nothing
                // matches, currentControlledWave keeps its old value.
                if (waves[i].controlledWave.waveNumber == waveIndex + 1)
                {
                    currentControlledWave = i;
                    return true;
                }
            }
        }

        return false;
    }

    bool CanSpawnEnemies()
    {
        if (spawnedEnemies.Count == maxActiveAtOnce)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    void SpawnEnemy(GameObject _enemy)
    {
        if(spawnPoints.Length == 0)
        {
            Debug.LogError("No Spawnpoints referenced!");
        }

        Transform spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)];
        GameObject spawnedEnemy = Instantiate(_enemy, spawnPoint.position, Quaternion.identity); //Instantiate the enemy!
        // Counting the new enemy here is what lets the active cap hold back further spawns.
        spawnedEnemies.Add(spawnedEnemy);
    }

    IEnumerator SpawnControlledEnemies(int numberOfSpawnLists, List<GameObject> enemies, List<int> enemyCounts, float spawnGap)
    {
        int currentEnemyBeingSpawned = 0;

        // The condition reads the count of the current spawn list, so the loop walks the lists one
        // after another.
        for (int i = 0; i < enemyCounts[currentEnemyBeingSpawned]; ++i)
        {
            if (spawnedEnemies.Count == maxActiveAtOnce)
                yield return new WaitUntil(CanSpawnEnemies);

            // Recomputed before every spawn with the configured increase, as SpawnControlledWave set it.
            if ((nextWave+1) >= waveToBeginIncreasingEnemytDifficulty)
            SaveManager.Instance.state.enemyDifficultyMult = 1 + (((nextWave + 1) - waveToBeginIncreasingEnemytDifficulty) * difficultyIncreasePerWave);

            Transform spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)];
            // enemies here is the parameter, the wave's own list, not the random pool field.
            GameObject spawnedEnemy = Instantiate(enemies[currentEnemyBeingSpawned], spawnPoint.position, Quaternion.identity); //Instantiate the enemy!
            spawnedEnemies.Add(spawnedEnemy);

            yield return new WaitForSeconds(spawnGap);

            // After the last enemy of a list, i is set to -1 so the loop increment brings it to 0
            // for the next list: counts [2, 3] spawn two of the first type, then three of the
            // second. A list with a count of 0 ends the loop when reached, and the lists after it
            // don't spawn.
            if(enemyCounts[currentEnemyBeingSpawned]-1 == i && currentEnemyBeingSpawned != numberOfSpawnLists - 1)
            {
                i = -1;
                currentEnemyBeingSpawned ++;
            }
        }

        // Set one spawn gap after the last enemy, since each spawn is followed by a wait.
        state = SpawnState.WAITING;
    }
}
