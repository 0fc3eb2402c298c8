using UnityEngine;

/// <summary>
/// Starts and ends the equipped special ability for PlayerHud. An ability with a time scale other
/// than 1 changes Time.timeScale while it runs.
/// </summary>
public class AbilityManager : MonoBehaviour
{
    [Header("Ability Settings")]
    // Indexed like SaveManager.abilityNames; 1 means the ability leaves time alone.
    public float[] abilityTimeScales;

    /// <summary>
    /// True from Ability(index, true) to Ability(index, false) or ForceStopAbility.
    /// </summary>
    [HideInInspector] public bool abilityActive;
    /// <summary>
    /// True while an ability has changed Time.timeScale, so GameManager.ToggleTime pauses and
    /// restores that scale instead of 1.
    /// </summary>
    [HideInInspector] public bool timeAltered;
    /// <summary>
    /// Set by PauseMenu.
    /// </summary>
    [HideInInspector] public bool gamePaused;

    /// <summary>
    /// Called by PlayerHud when the button is pressed at full power, and again when the power has
    /// drained.
    /// </summary>
    public void Ability(int index, bool activate)
    {
        if (activate)
        {
            abilityActive = true;

            // An ability without an entry counts as 1 and leaves time alone.
            if (index < abilityTimeScales.Length && abilityTimeScales[index] != 1)
            {
                Time.timeScale = abilityTimeScales[index];
                timeAltered = true;
            }
        }
        else
        {
            abilityActive = false;

            if (timeAltered)
            {
                timeAltered = false;
                Time.timeScale = 1;
            }
        }
    }

    /// <summary>
    /// Ends the ability at once, in place of GameManager.ToggleTime when quitting from the pause
    /// menu, so the game-over flow runs in normal time even though the game was paused.
    /// </summary>
    public void ForceStopAbility()
    {
        abilityActive = false;
        timeAltered = false;
        Time.timeScale = 1;
    }
}
