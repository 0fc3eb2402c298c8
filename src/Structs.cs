/*
 * Serializable holders: an enemy array, and one enemy with its spawn count.
 */
using UnityEngine;
using System;

[Serializable]
public class EnemyLevel
{
    public GameObject[] enemies;
}

[Serializable]
public class SpawnList
{
    public GameObject enemy;
    public int amountToSpawn;
}
