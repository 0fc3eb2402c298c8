/*
 * Shows or hides an info panel by playing its load or fade animation and switching whether its
 * CanvasGroup takes clicks and raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelController : MonoBehaviour
{
    [Header("Unity Setup")]
    public Canvas canvas;
    public GraphicRaycaster canvasGR;
    public Animator animator;
    public CanvasGroup cg;

    public Text item;
    public Text infoText;
    public void OpenInfoPanel(string type, string itemName, string info)
    {
        animator.Play("Info Canvas Load", -1, 0);
        // The title reads as type, colon, name, such as "Weapon: Laser".
        item.text = type + ": " + itemName;
        infoText.text = info;
        cg.interactable = true;
        cg.blocksRaycasts = true;
    }

    public void CloseInfoPanel()
    {
        animator.Play("Info Canvas Fade", -1, 0);
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }
}
