/*
 * Each frame, shows this panel button's check circle only while its abilityIndex equals the
 * equipped ability index in the save state. PlayEffects plays the attached particle system.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class AbilityPanelButton : MonoBehaviour
{
    [Header("Unity Setup")]
    public CanvasGroup circleCheck;
    public int abilityIndex;

    public void PlayEffects()
    {
        GetComponent<ParticleSystem>().Play();
    }

    void Update()
    {
        if (abilityIndex == SaveManager.Instance.state.equipedAbilityIndex)
        {
            circleCheck.alpha = 1;
        }
        else
        {
            circleCheck.alpha = 0;
        }
    }
}
