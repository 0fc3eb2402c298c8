using UnityEngine;
using UnityEngine.UI;

public class QualityToggle : MonoBehaviour {

    [Header("Circle")]
    public Transform circle; //Moves to on or off position based on the selection
    [Header("Text")]
    public Text quality; //Affected by the setting display either high or low
    [Header("Positions")]
    public Transform on;
    public Transform off;

    /// <summary>
    /// Loads the save before reading highQuality. On() and Off() also apply the setting through
    /// GameManager, so the quality is re-applied at startup.
    /// </summary>
    public void Start()
    {
        SaveManager.Instance.Load("save"); //Load the save on start

        if (SaveManager.Instance.state.highQuality == false) 
        {
            Off();
        }
        else
        {
            On();
        }
    }

    /// <summary>
    /// Expects On() and Off() to update highQuality through GameManager. Otherwise repeated toggles
    /// keep choosing the same branch.
    /// </summary>
    public void ToggleQuality()
    {
        if (SaveManager.Instance.state.highQuality == false)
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
        GameManager.gameManagerInstance.ToggleQuality(true);
        quality.text = "画质 -高";
        circle.position = on.position;

    }

    public void Off()
    {
        GameManager.gameManagerInstance.ToggleQuality(false);
        quality.text = "画质-低";
        circle.position = off.position;
    }
}
