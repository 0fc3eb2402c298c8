/*
 * Controls the main menu screens. The main menu, stage select, store and ship setup screens each
 * have a Canvas, GraphicRaycaster and Animator. A switch turns off the old screen's raycaster,
 * plays its fade, disables its canvas after 0.5 s, and enables the new canvas with its load
 * animation. Start restores the audio mute state from PlayerPrefs, caches these components, shows
 * level and XP, and starts timers that refresh the crystal count and save the game. ShipSetup
 * records which screen it came from so BTPMFromShipSetup can return to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class MainMenuControl : MonoBehaviour
{

    [Header("Audio")]
    public AudioMixerGroup sfxAudio;
    public AudioMixerGroup musicAudio;
    public Toggle sfxAudioToggle;
    public Toggle musicAudioToggle;
    public GameObject settingsCanvas;

    [Header("Screen Top UI")]
    public Image xpBar;
    public Text playerLevel;
    public Text crystalsText;
    public GameObject maxLevelGraphic;

    [Header("Buttons")]
    public Button shipSetupButton;

    [Header("Raycast Blocker UI")]
    public GameObject raycastBlocker;

    [Header("Main Menu UI")]
    public GameObject mainMenu;

    [Header("Stage Select UI")]
    public GameObject stageSelect;

    [Header("Store UI")]
    public GameObject store;
    public GameObject mainPanel;
    public GameObject weaponPanel;
    public GameObject trailPanel;
    public GameObject shipPanel;
    public GameObject abilityPanel;
    public GameObject towerPanel;
    public GameObject buyMenu;
    public GameObject optionsMenu;

    [Header("Ship Setup UI")]
    public GameObject shipSetup;

    [Header("Other Unity References")]
    public StoreControl storeControl;

    //Canvas
    Canvas mainMenuC;
    GraphicRaycaster mainMenuGR;
    Canvas stageSelectC;
    GraphicRaycaster stageSelectGR;
    Canvas storeC;
    GraphicRaycaster storeGR;
    Canvas shipSetupC;
    GraphicRaycaster shipSetupGR;
    CanvasGroup optionsMenuCG;

    //Animation
    Animator mainMenuA;
    Animator stageSelectA;
    Animator mainPanelA;
    Animator shipSetupA;
    Animator optionsMenuA;
    Animator weaponPanelA;
    Animator trailPanelA;
    Animator shipPanelA;
    Animator abilityPanelA;
    Animator towerPanelA;
    Animator buyMenuA;
    Animator settingsCanvasA;

    //Misc Values
    bool alreadyInSetup;
    /// <summary>
    /// Screen to return to from ship setup: 1 main menu, 2 stage select, 3 store, matching
    /// MenuCheck's codes.
    /// </summary>
    int lastMenuIndex = 1;
    /// <summary>
    /// Starts true, so the SettingsToggle call in Start plays the fade and leaves settings hidden.
    /// </summary>
    bool isSettingsActive = true;

    // Start is called before the first frame update
    void Start()
    {
        SaveManager.Instance.Load("save");
        SaveManager.Instance.Save("save");

        //sfx
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20f) == 20f)
        {
            sfxAudioToggle.isOn = false;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20f);
        }
        else if (PlayerPrefs.GetFloat("SFXVOLUME", 20f) == -80f)
        {
            sfxAudioToggle.isOn = true;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80f);
        }

        //music
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20f) == 20f)
        {
            musicAudioToggle.isOn = false;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20f);
        }
        else if (PlayerPrefs.GetFloat("MUSICVOLUME", 20f) == -80f)
        {
            musicAudioToggle.isOn = true;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80f);
        }

        //canvas
        mainMenuC = mainMenu.GetComponent<Canvas>();
        mainMenuGR = mainMenu.GetComponent<GraphicRaycaster>();
        stageSelectC = stageSelect.GetComponent<Canvas>();
        stageSelectGR = stageSelect.GetComponent<GraphicRaycaster>();
        storeC = store.GetComponent<Canvas>();
        storeGR = store.GetComponent<GraphicRaycaster>();
        shipSetupC = shipSetup.GetComponent<Canvas>();
        shipSetupGR = shipSetup.GetComponent<GraphicRaycaster>();
        optionsMenuCG = optionsMenu.GetComponent<CanvasGroup>();

        //animation
        mainMenuA = mainMenu.GetComponent<Animator>();
        stageSelectA = stageSelect.GetComponent<Animator>();
        mainPanelA = mainPanel.GetComponent<Animator>();
        shipSetupA = shipSetup.GetComponent<Animator>();
        weaponPanelA = weaponPanel.GetComponent<Animator>();
        trailPanelA = trailPanel.GetComponent<Animator>();
        shipPanelA = shipPanel.GetComponent<Animator>();
        abilityPanelA = abilityPanel.GetComponent<Animator>();
        towerPanelA = towerPanel.GetComponent<Animator>();
        buyMenuA = buyMenu.GetComponent<Animator>();
        settingsCanvasA = settingsCanvas.GetComponent<Animator>();
        optionsMenuA = optionsMenu.GetComponent<Animator>();

        UpdateLevelXp();
        // The crystal text refreshes every 0.1 s and the game saves every 0.25 s, both starting at
        // once.
        InvokeRepeating("UpdateMenu", 0, 0.1f);
        InvokeRepeating("AutoSave", 0, 0.25f);
        SettingsToggle();

        // Any positive gamesBeforeAd is reset to -1, then saved below.
        if (SaveManager.Instance.state.gamesBeforeAd >= 1)
        {
            SaveManager.Instance.state.gamesBeforeAd = -1;
        }

        SaveManager.Instance.Save("save");
    }

    public void UpdateLevelXp()
    {
        float experienceToNextLevel = SaveManager.Instance.state.xpToNextLevel;

        // Below level 200 the bar shows experience divided by xpToNextLevel; for example, 30 of
        // 120 gives 0.25. At exactly 200 the number is hidden, the max-level graphic is shown and
        // the bar is full. Above 200 nothing changes.
        if (SaveManager.Instance.state.level < 200)
        {
            playerLevel.text = SaveManager.Instance.state.level.ToString();
            xpBar.fillAmount = SaveManager.Instance.state.experience / experienceToNextLevel;
        }
        else if (SaveManager.Instance.state.level == 200)
        {
            playerLevel.gameObject.SetActive(false);
            maxLevelGraphic.SetActive(true);
            xpBar.fillAmount = 1;
        }
    }

    public void AutoSave()
    {
        SaveManager.Instance.Save("save");
    }



    public void UpdateMenu()
    {
        crystalsText.text = SaveManager.Instance.state.crystals.ToString();
    }

    /// <summary>
    /// Returns the first enabled canvas in the order main menu, stage select, store, or 0 if none
    /// of them is enabled.
    /// </summary>
    int MenuCheck()
    {
        if (mainMenuC.enabled)
        {
            return 1;
        }
        else if (stageSelectC.enabled)
        {
            return 2;
        }
        else if (storeC.enabled)
        {
            return 3;
        }
        else
        {
            return 0;
        }
    }

    public void Play()
    {
        // The raycaster goes off at once so the fading screen takes no clicks, while its canvas
        // stays on for the 0.5 s fade. The new screen is enabled immediately, so both overlap
        // during the crossfade.
        mainMenuGR.enabled = false;
        //animation
        mainMenuA.Play("Main Menu Fade", -1, 0);
        StartCoroutine(DisableCanvas(mainMenuC, 0.5f));

        //stagesSelectMenu
        stageSelectC.enabled = true;
        stageSelectA.Play("Stage Select Load", -1, 0);
        stageSelectGR.enabled = true;
    }

    public void Store()
    {
        // Same crossfade as Play, into the store's main panel.
        mainMenuGR.enabled = false;
        //animation
        mainMenuA.Play("Main Menu Fade", -1, 0);
        StartCoroutine(DisableCanvas(mainMenuC, 0.5f));
        //storeMenu
        storeC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0);
        storeGR.enabled = true;
    }

    public void Options()
    {
        // Options is a CanvasGroup overlay: alpha goes to 1 and the load animation plays over the
        // current screen without disabling it.
        optionsMenuCG.alpha = 1f;
        optionsMenuA.Play("Options Menu Load", -1, 0);
    }

    public void BTMFromStageSelect()
    {
        stageSelectGR.enabled = false;
        //animation
        stageSelectA.Play("Stage Select Fade", -1, 0);
        StartCoroutine(DisableCanvas(stageSelectC, 0.5f));

        //mainMenu
        mainMenuC.enabled = true;
        mainMenuA.Play("Main Menu Load", -1, 0);
        mainMenuGR.enabled = true;
    }

    public void BTMFromStore()
    {
        storeGR.enabled = false;
        // Only the main panel fade plays here; the other store panels are not faded.
        mainPanelA.Play("Main Panel Fade", -1, 0);
        StartCoroutine(DisableCanvas(storeC, 0.5f));
        //mainMenu
        mainMenuC.enabled = true;
        mainMenuA.Play("Main Menu Load", -1, 0);
        mainMenuGR.enabled = true;
    }

    public void BTMFOptions()
    {
        // Only the fade animation is played; alpha and the other screens are not changed here.
        optionsMenuA.Play("Options Menu Fade", -1, 0);
    }

    public void ShipSetup()
    {
        // Re-entry guard; the button is also made non-interactable until the return path
        // re-enables it.
        if (!alreadyInSetup)
        {
            shipSetupButton.interactable = false;

            alreadyInSetup = true;
            // MenuCheck decides the origin screen; if it returns 0, no branch runs, yet the button
            // and flag stay locked until BTPMFromShipSetup.
            if (MenuCheck() == 1)
            {
                lastMenuIndex = 1;

                mainMenuGR.enabled = false;
                //animation
                mainMenuA.Play("Main Menu Fade", -1, 0);
                StartCoroutine(DisableCanvas(mainMenuC, 0.5f));
                //shipSetup
                shipSetupC.enabled = true;
                shipSetupA.Play("Ship Setup Load", -1, 0);
                shipSetupGR.enabled = true;
            }
            else if (MenuCheck() == 2)
            {
                lastMenuIndex = 2;

                stageSelectGR.enabled = false;
                //animation
                stageSelectA.Play("Stage Select Fade", -1, 0);
                StartCoroutine(DisableCanvas(stageSelectC, 0.5f));
                //shipSetup
                shipSetupC.enabled = true;
                shipSetupA.Play("Ship Setup Load", -1, 0);
                shipSetupGR.enabled = true;
            }
            else if (MenuCheck() == 3)
            {
                lastMenuIndex = 3;

                storeGR.enabled = false;
                //animation
                mainPanelA.Play("Main Panel Fade", -1, 0);
                weaponPanelA.Play("Weapon Panel Fade", -1, 0);
                trailPanelA.Play("Trail Panel Fade", -1, 0);
                shipPanelA.Play("Ship Panel Fade", -1, 0);
                abilityPanelA.Play("Ability Panel Fade", -1, 0);
                towerPanelA.Play("Tower Panel Fade", -1, 0);
                buyMenuA.Play("Buy Menu Fade", -1, 0);
                StartCoroutine(DisableCanvas(storeC, 0.5f));

                //shipSetup
                shipSetupC.enabled = true;
                shipSetupA.Play("Ship Setup Load", -1, 0);
                shipSetupGR.enabled = true;
            }
        }
    }

    public void BTPMFromShipSetup()
    {
        // Saves first, then unlocks the setup button and flag so ShipSetup can run again.
        SaveManager.Instance.Save("save");
        shipSetupButton.interactable = true;
        alreadyInSetup = false;

        // Returns to the screen recorded in lastMenuIndex, which defaults to 1, the main menu.
        if (lastMenuIndex == 1)
        {
            shipSetupGR.enabled = false;
            shipSetupA.Play("Ship Setup Fade", -1, 0);
            StartCoroutine(DisableCanvas(shipSetupC, 0.5f));
            //mainMenu
            mainMenuC.enabled = true;
            mainMenuA.Play("Main Menu Load", -1, 0);
            mainMenuGR.enabled = true;
        }

        else if (lastMenuIndex == 2)
        {
            shipSetupGR.enabled = false;
            shipSetupA.Play("Ship Setup Fade", -1, 0);
            StartCoroutine(DisableCanvas(shipSetupC, 0.5f));
            //stageSelect
            stageSelectC.enabled = true;
            stageSelectA.Play("Stage Select Load", -1, 0);
            stageSelectGR.enabled = true;
        }

        else if (lastMenuIndex == 3)
        {
            shipSetupGR.enabled = false;
            shipSetupA.Play("Ship Setup Fade", -1, 0);
            StartCoroutine(DisableCanvas(shipSetupC, 0.5f));
            //storeMenu
            storeC.enabled = true;
            // The store return replays the load animation on each panel, mirroring the fades
            // played on entry.
            mainPanelA.Play("Main Panel Load", -1, 0);
            weaponPanelA.Play("Weapon Panel Load", -1, 0);
            trailPanelA.Play("Trail Panel Load", -1, 0);
            shipPanelA.Play("Ship Panel Load", -1, 0);
            abilityPanelA.Play("Ability Panel Load", -1, 0);
            towerPanelA.Play("Tower Panel Load", -1, 0);
            buyMenuA.Play("Buy Menu Load", -1, 0);
            storeGR.enabled = true;
        }

    }

    /// <summary>
    /// When mute is true, sets the mixer's exposed SFXVOLUME to -80 dB; when false, to 20. The same
    /// value is written to PlayerPrefs and flushed so Start can restore it on the next launch.
    /// </summary>
    public void sfxControl(bool mute)
    {
        if (mute)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80f);
            PlayerPrefs.SetFloat("SFXVOLUME", -80f);
            PlayerPrefs.Save();
        }
        else
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20f);
            PlayerPrefs.SetFloat("SFXVOLUME", 20f);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Mirror of sfxControl for MUSICVOLUME.
    /// </summary>
    public void musicControl(bool mute)
    {
        if (mute)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80f);
            PlayerPrefs.SetFloat("MUSICVOLUME", -80f);
            PlayerPrefs.Save();
        }
        else
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20f);
            PlayerPrefs.SetFloat("MUSICVOLUME", 20f);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Flips between the load and fade animations on each call, tracking the state in
    /// isSettingsActive.
    /// </summary>
    public void SettingsToggle()
    {
        if (!isSettingsActive)
        {
            settingsCanvasA.Play("Settings Load", -1, 0);
            isSettingsActive = true;
        }
        else
        {
            settingsCanvasA.Play("Settings Fade", -1, 0);
            isSettingsActive = false;
        }
    }
    /// <summary>
    /// Shows raycastBlocker for the delay so no input lands during the transition, then hides it
    /// and disables the given canvas.
    /// </summary>
    IEnumerator DisableCanvas(Canvas canvas, float delay)
    {
        raycastBlocker.SetActive(true);
        yield return new WaitForSeconds(delay);
        raycastBlocker.SetActive(false);
        canvas.enabled = false;
    }
}
