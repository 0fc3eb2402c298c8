/*
 * Switch for menu hints that writes SaveManager's hintsOn directly and moves the circle and label
 * to match; it does not save, so storing the flag is left to other save calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsToggle : MonoBehaviour
{
    [Header("Circle")]
    public Transform circle;

    [Header("Text")]
    public Text hintsText;

    [Header("Positions")]
    public Transform on;
    public Transform off;
    // Start is called before the first frame update
    public void Start()
    {
        SaveManager.Instance.Load("save");
        SaveManager.Instance.LoadGameInfo("gameInfo");

        // Shows off only when hints are off and this is not the first launch; on a first launch,
        // On() forces hintsOn to true.
        if(SaveManager.Instance.state.hintsOn == false && SaveManager.Instance.gameInfo.firstTimeLaunching == false)
        {
            Off();
        }
        else
        {
            On();
        }
    }

    public void ToggleHints()
    {
        if (SaveManager.Instance.state.hintsOn == true)
        {
            Off();
        }
        else
        {
            On();
        }
    }

    public void On()
    {
        SaveManager.Instance.state.hintsOn = true;
        hintsText.text = "菜单提示 - 开";
        circle.position = on.position;
    }

    public void Off()
    {
        SaveManager.Instance.state.hintsOn = false;
        hintsText.text = "菜单提示 - 关";
        circle.position = off.position;
    }
}
