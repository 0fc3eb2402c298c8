/*
 * Shows or hides the credits panel by switching its CanvasGroup fully on or off, so visibility,
 * clicks and raycast blocking change together.
 */
using UnityEngine;

public class CreditsUI : MonoBehaviour
{
    [Header("Canvas Setup")]
    public CanvasGroup canvasGroup;

    public void LoadCredits()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1;
    }
    public void BackToOptions()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0;
    }
}
