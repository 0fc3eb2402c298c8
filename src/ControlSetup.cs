/*
 * Moves the on-screen controls into the layout of the saved control mode when the scene starts.
 * Start reads the mode number from SaveManager's state and uses it as an index into five parallel
 * ControlMode arrays, one per widget, so every array needs an entry at that index.
 */
using UnityEngine;

public class ControlSetup : MonoBehaviour
{
    [Header("References")]
    public Transform moveStick;
    public Transform fireStick;
    public Transform weaponSwitch;
    public Transform specialAbility;
    public Transform specialAbilityBar;

    [Header("Settings")]
    public ControlMode[] moveStickModes;
    public ControlMode[] fireStickModes;
    public ControlMode[] weaponSwitchModes;
    public ControlMode[] specialAbilityModes;
    public ControlMode[] specialAbilityBarModes;

    // Start is called before the first frame update
    public void Start()
    {
        moveStick.position = moveStickModes[SaveManager.Instance.state.controlMode].transform.position;
        moveStick.localScale = moveStickModes[SaveManager.Instance.state.controlMode].size;
        fireStick.position = fireStickModes[SaveManager.Instance.state.controlMode].transform.position;
        fireStick.localScale = fireStickModes[SaveManager.Instance.state.controlMode].size;
        specialAbilityBar.position = specialAbilityBarModes[SaveManager.Instance.state.controlMode].transform.position;
        specialAbility.position = specialAbilityModes[SaveManager.Instance.state.controlMode].transform.position;
        weaponSwitch.position = weaponSwitchModes[SaveManager.Instance.state.controlMode].transform.position;
    }
    [System.Serializable]
    public class ControlMode
    {
        /// <summary>
        /// Only its world position is read; size becomes local scale for the two sticks alone.
        /// </summary>
        public Transform transform;
        public Vector3 size;
    }
}
