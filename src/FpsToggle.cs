/*
 * Drives a two-position switch for the framerate setting: the label and the circle's position show
 * the state, GameManager's ToggleFramerate makes the change, and SaveManager's highFps flag
 * decides which position is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;

public class FpsToggle : MonoBehaviour
{
    [Header("Circle")]
    public Transform circle;

    [Header("Text")]
    public Text fps;

    [Header("Positions")]
    public Transform on;
    public Transform off;

    // Start is called before the first frame update
    public void Start()
    {
        if (SaveManager.Instance.state.highFps == false)
        {
            SaveManager.Instance.state.highFps = true;
            GameManager.gameManagerInstance.ToggleFramerate();
            On();
        }
    }

    public void ToggleFramerate()
    {
        GameManager.gameManagerInstance.ToggleFramerate();
        // Read after the game manager's toggle, so the display follows the flag as that call left
        // it.
        if (SaveManager.Instance.state.highFps == false)
        {
            On();
        }
        else
        {
            Off();
        }
    }

    public void On()
    {
        fps.text = "节能 开";
        circle.position = on.position;
    }

    public void Off()
    {
        fps.text = "节能 关";
        circle.position = off.position;
    }
}
