/*
 * Keeps one persistent GameManager across scenes and controls time scale, target frame rate and
 * screen resolution from saved settings. Awake records the full resolution and half of it for low
 * quality. A check 2.5 s after startup turns quality off when the measured average frame rate is
 * too low. Pause and quality changes also reach the pause menu, the joysticks and the save file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public float avgFrameRate;
    public static GameManager gameManagerInstance { get; set; }
    private PauseMenu pauseMenu;
    float previousTimeScale;
    public bool isFullRes = true;

    int fullScreenWidth;
    int fullScreenHeight;
    
    int newScreenWidth;
    int newScreenHeight;
    
    private void Awake()
    {
        // The first instance survives scene loads. Any later one destroys itself, so the stored
        // resolutions come from that first Awake.
        if (gameManagerInstance == null)
        {
            gameManagerInstance = this;
            DontDestroyOnLoad(gameObject);
            StartCoroutine(CheckPerformance());

            fullScreenWidth = Screen.currentResolution.width;
            fullScreenHeight = Screen.currentResolution.height;

            // Integer halving, so for example a 1920×1080 display gives 960×540 for low quality.
            newScreenWidth = Screen.currentResolution.width / 2;
            newScreenHeight = Screen.currentResolution.height / 2;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start() 
    {
        if(SaveManager.Instance.state.highFps) 
        {
            Application.targetFrameRate = 60;
        } 
        else 
        {
            Application.targetFrameRate = 30;
        }
    }

    void Update() 
    {
        // The pause menu is looked up again whenever the reference is missing, such as after a new
        // scene replaces it. PauseGame needs it to be set.
        if(pauseMenu == null) 
        {
            pauseMenu = FindObjectOfType<PauseMenu>();
        }

        // This is the average since startup, total frames over elapsed time, not the current frame
        // rate.
        avgFrameRate = Time.frameCount / Time.time;
    }

    public void ToggleTime() 
    {
        if(FindObjectOfType<AbilityManager>().timeAltered) 
        {
            // With time altered by an ability, the current scale is saved before pausing. A scale
            // of 0.5 resumes at 0.5 rather than 1.
            if(Time.timeScale > 0) 
            {
                previousTimeScale = Time.timeScale;
                Time.timeScale = 0;
            } 
            else 
            {
                Time.timeScale = previousTimeScale;
            }
        } 
        else  
        {
            // Without altered time, any scale other than 1, including 0, is set back to 1.
            if (Time.timeScale == 1) 
            {
                Time.timeScale = 0;
            } 
            else 
            {
                Time.timeScale = 1;
            }
        }
    }

    public void ToggleFramerate() 
    {
        if(SaveManager.Instance.state.highFps) 
        {
            Application.targetFrameRate = 30;
            SaveManager.Instance.state.highFps = false;
        } 
        else 
        {
            Application.targetFrameRate = 60;
            SaveManager.Instance.state.highFps = true;
        }
    }

    public void PauseGame() 
    {
        ToggleTime();
        pauseMenu.Pause();
    }

    IEnumerator CheckPerformance() 
    {
        yield return new WaitForSeconds(2.5f);

        // Runs once, 2.5 s after the first Awake, and only when high fps is saved on and the
        // average is under 25.
        if(avgFrameRate < 25 && SaveManager.Instance.state.highFps) 
        {
            FindObjectOfType<QualityToggle>().Off();
        }
    }

    public void ToggleQuality(bool highQuality)
    {
        if(!highQuality)
        {
            isFullRes = false;
            Screen.SetResolution(newScreenWidth, newScreenHeight, true, 60);
            FixedJoystick[] joysticks = FindObjectsOfType<FixedJoystick>();
            SaveManager.Instance.state.highQuality = false;
            SaveManager.Instance.Save("save");

            // Joysticks are set up again after the resolution changes, and the new setting is
            // saved under "save".
            for (int i = 0; i < joysticks.Length; i++)
            {
                joysticks[i].JoystickSetup();
            }
        }
        else if (highQuality)
        {
            isFullRes = true;
            Screen.SetResolution(fullScreenWidth, fullScreenHeight, true, 60);
            FixedJoystick[] joysticks = FindObjectsOfType<FixedJoystick>();
            SaveManager.Instance.state.highQuality = true;
            SaveManager.Instance.Save("save");

            for (int i = 0; i < joysticks.Length; i++)
            {
                joysticks[i].JoystickSetup();
            }
        }
    }
}
