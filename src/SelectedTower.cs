/*
 * Serializable data for one tower, where each array holds one value per level.
 */
using UnityEngine;

[System.Serializable]
public class SelectedTower {

    public string towerName;
    public Sprite[] levelImages;
    public int[] levelCosts;
    public int[] levelDps;
    public int[] levelFireRates;
    public float[] levelRange;
}
