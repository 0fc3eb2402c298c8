using UnityEngine;

/// <summary>
/// What one enemy gives when EnemyControl.Kill calls Drop: gold and power to the ship, XP and
/// crystals to the save.
/// </summary>
public class EnemyDrop : MonoBehaviour
{
    [Header("Drop Amounts")]
    public int gold;
    public int xp; // Before the kill streak's XP multiplier
    public int crystals;
    public float power;

    public void Drop()
    {
        PlayerController player = FindObjectOfType<PlayerController>();

        // No rewards once the ship is dead, like Eliminate and the barrels after death.
        if (player == null || player.dead)
        {
            return;
        }

        player.gold += gold;
        player.power += power;

        // xpMultiplier follows the kill streak (x1 to x5, kept by PlayerHud).
        int xpGained = xp * SaveManager.Instance.state.xpMultiplier;
        SaveManager.Instance.state.experience += xpGained;
        SaveManager.Instance.state.xpEarned += xpGained;
        SaveManager.Instance.state.crystals += crystals;
    }
}
