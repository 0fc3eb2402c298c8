using UnityEngine;

/// <summary>
/// Per-wave overrides, matched to a wave by its one-based waveNumber.
/// </summary>
[System.Serializable]
public class ControlledWave
{
    public bool onlyUpdateVariables = false; //just update variables like enemyLevel, timeBetweenSpawns, etc.

    public int waveNumber; //wave number updated

    public bool updateMaxEnemyCount = false;
    public int newMaxEnemyCount = 0;

    /// <summary>
    /// Zero means the wave uses the normal computed spawn gap.
    /// </summary>
    public float timeBetweenSpawns;

    public bool updateEnemyLevel = false;
    public int newEnemyLevel = 0;

    public bool updateTimeBetweenSpawns = false;
    /// <summary>
    /// Whole seconds only, since this is an int copied into a float gap.
    /// </summary>
    public int newTimeBetweenSpawns = 0;

    //Activate automatic settings for whole game after this wave.

    public bool autoChangeEnemyLevel = false; //should automatically update enemy levels after this point
    /// <summary>
    /// Only true switches the spawner setting on; false leaves it as it was.
    /// </summary>
    public bool autoChangeEnemyCount = false; //increase enemy count overtime after this point
    public bool useMultiplierOnTimeBetweenSpawns = false; //lower time between enemy spawns overtime
}
