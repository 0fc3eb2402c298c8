using UnityEngine;

// Attach this to any object in the scene, to have a sound play on command
public class SoundPlayer : MonoBehaviour
{
    /// <summary>
    /// Every clip lives on SaveManager.Instance, so one must exist when these are called.
    /// </summary>
    public void ButtonClickSound()
    {
        SaveManager.Instance.buttonClickSound.Play();
    }
    public void EquipSound()
    {
        SaveManager.Instance.equipSound.Play();
    }

    public void EquipSound2()
    {
        SaveManager.Instance.equipSound2.Play();
    }
    
    public void SkillUnlockSound()
    {
        SaveManager.Instance.skillUnlockSound.Play();
    }
    public void SkillSellSound()
    {
        SaveManager.Instance.skillSellSound.Play();
    }
}
