using UnityEngine;
using UnityEngine.UI;

public class RegularButtonSCC : MonoBehaviour {

    [Header("Unity Setup")]
    public Shadow buttonShadow;

    private MainMenuColorControl colorControl;

    private void Start()
    {
        colorControl = FindObjectOfType<MainMenuColorControl>(); //This script is used to control all colors of the buttons and text in the main menu
    }

    void Update () {
        // Copies the shared color every frame so the shadow follows runtime changes on
        // MainMenuColorControl.
        buttonShadow.effectColor = colorControl.lowAlphaColor;
	}
}
