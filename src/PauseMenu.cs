/*
 * Runs the in-game pause menu: it restores the saved mute state of music and effects, lowers
 * unmuted audio while paused and raises it again on leaving, and flags the ability manager and HUD
 * as paused. Mute choices are kept in PlayerPrefs as 20 for on and -80 for off, and mixer levels
 * are set from those stored values. Quitting to the menu or out of the tutorial toggles time or
 * force-stops an active ability, then sets player health to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour {

    [Header("Audio")]
    public AudioMixerGroup sfxAudio;
    public AudioMixerGroup musicAudio;
    public Toggle sfxAudioToggle;
    public Toggle musicAudioToggle;

    [Header("Unity Setup")]
    public Animator animator;
    public Canvas pauseMenuCanvas;
    public GraphicRaycaster pauseMenuRaycaster;

    private SceneFader sceneFader;
    private GameManager gameManager;
    private PlayerHud playerHud;
    private AbilityManager abilityManager;

    // Use this for initialization
    public void Start ()
    {
        sceneFader = FindObjectOfType<SceneFader>();
        gameManager = GameManager.gameManagerInstance;
        playerHud = FindObjectOfType<PlayerHud>();
        abilityManager = FindObjectOfType<AbilityManager>();

        // Only the stored values 20 and -80 are handled; any other value leaves the toggle and
        // mixer as they are. A ticked toggle means muted.
        if(PlayerPrefs.GetFloat("SFXVOLUME",20) == 20)
        {
            sfxAudioToggle.isOn = false;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }
        else if (PlayerPrefs.GetFloat("SFXVOLUME", 20) == -80)
        {
            sfxAudioToggle.isOn = true;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80);
        }

        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) == 20)
        {
            musicAudioToggle.isOn = false;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }
        else if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) == -80)
        {
            musicAudioToggle.isOn = true;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80);
        }
    }

    /// <summary>
    /// An unmuted channel (stored 20) drops to 0 while paused; a muted one stays at -80.
    /// </summary>
    public void Pause()
    {
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) == 20)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 0);
        }

        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) == 20)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 0);
        }
        

        // Time is not changed here; Resume is the one that calls gameManager.ToggleTime.
        abilityManager.gamePaused = true;
        playerHud.gamePaused = true;
        pauseMenuCanvas.GetComponent<Animator>().Play("Pause Menu Load", -1, 0);
        pauseMenuCanvas.enabled = true;
        pauseMenuRaycaster.enabled = true;
    }

    public void Resume()
    {
        // Any stored value above -50 counts as unmuted, so 20 restores the mixer to 20 while -80
        // stays silent.
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) > -50)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }

        if(PlayerPrefs.GetFloat("SFXVOLUME", 20) > -50)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }
        
            
        abilityManager.gamePaused = false;
        playerHud.gamePaused = false;
        pauseMenuCanvas.enabled = false;
        pauseMenuRaycaster.enabled = false;
        gameManager.ToggleTime();
    }

    public void QuitToMenu()
    {
        if(PlayerPrefs.GetFloat("MUSICVOLUME",20) > -50)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }

        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) > -50)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }

        // The score is saved before health is zeroed below.
        FindObjectOfType<GameOverMenu>().SaveScore();

        // Time is toggled only when no ability is active; otherwise the ability is force-stopped
        // instead.
        if (abilityManager.abilityActive == false)
        {
            gameManager.ToggleTime();
        }
        else
        {
            abilityManager.ForceStopAbility();
        }
        
        pauseMenuCanvas.enabled = false;
        pauseMenuRaycaster.enabled = false;

        // Exit is signalled by zeroing the player's health rather than by loading a scene here.
        FindObjectOfType<PlayerController>().health = 0;
    }

    public void QuitTutorial()
    {
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) > -50)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }
            
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) > -50)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }
            

        if (abilityManager.abilityActive == false)
        {
            gameManager.ToggleTime();
        }
        else
        {
            abilityManager.ForceStopAbility();
        }

        pauseMenuCanvas.enabled = false;
        pauseMenuRaycaster.enabled = false;

        FindObjectOfType<PlayerController>().health = 0;
        // Unlike QuitToMenu, no score is saved and the save named "save" is reloaded afterwards.
        SaveManager.Instance.Load("save");
    }

    IEnumerator DisableCanvas()
    {
        yield return new WaitForSeconds(0.5f);
        pauseMenuCanvas.enabled = false;
    }

    /// <summary>
    /// The mixer is set to 0 when unmuted but the stored value is 20, which Start and Resume read
    /// as unmuted.
    /// </summary>
    public void sfxControl(bool mute) //When player click the button, make the value from -80(off) to 0(on) or reverse
    {
        if(mute == true)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80);
            PlayerPrefs.SetFloat("SFXVOLUME", -80);
            PlayerPrefs.Save();
        }
        else
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 0);
            PlayerPrefs.SetFloat("SFXVOLUME", 20);
            PlayerPrefs.Save();
        }
    }

    public void musicControl(bool mute)
    {
        if (mute == true)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80);
            PlayerPrefs.SetFloat("MUSICVOLUME", -80);
            PlayerPrefs.Save();
        }
        else
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 0);
            PlayerPrefs.SetFloat("MUSICVOLUME", 20);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Eliminates the enemies found when the coroutine starts, one every 0.1 seconds of scaled
    /// time; enemies spawned later are not included.
    /// </summary>
    public IEnumerator KillAllEnemies()
    {
        EnemyControl[] enemies = FindObjectsOfType<EnemyControl>();

        for(int i = 0; i < enemies.Length; i++)
        {
            enemies[i].Eliminate();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Pausing itself is delegated to the game manager.
    /// </summary>
    public void PauseGame()
    {
        gameManager.PauseGame();
    }
}
