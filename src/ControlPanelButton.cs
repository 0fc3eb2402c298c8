/*
 * One button per control mode. Each frame its check circle shows only while controlIndex matches
 * the saved control mode. SetControlMode passes this button's index to
 * OptionsMenu.SelectControlMode, and PlayEffects plays the attached particle system.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class ControlPanelButton : MonoBehaviour
{
    [Header("Unity Setup")]
    public CanvasGroup circleCheck;
    public OptionsMenu optionsMenu;
    public int controlIndex;

    public void PlayEffects()
    {
        GetComponent<ParticleSystem>().Play();
    }

    void Update()
    {
        if (controlIndex == SaveManager.Instance.state.controlMode)
        {
            circleCheck.alpha = 1;
        }
        else
        {
            circleCheck.alpha = 0;
        }
    }

    public void SetControlMode()
    {
        optionsMenu.SelectControlMode(controlIndex);
    }
}
