using UnityEngine;
using UnityEngine.UI;

public class PlayerHud : MonoBehaviour {

    [Header("Audio")]
    public AudioSource waveStartSound;
    public AudioSource waveCompleteSound;
    public AudioSource abilityActivateSound;
    public AudioSource abilityDeactivateSound;
    public AudioSource xpMultiplierUpSound;
    public AudioSource xpMultiplierDownSound;

    [Header("Arrays")]
    public Sprite[] abilitySymbols;

    [Header("Unity Setup")]
    public Image healthBar;
    public Text newWaveText;
    public Text waveCompleteText;
    public Image nextWaveRefresh;
    public Text crystals;
    public Text healthBarPercentageFront;
    public Text healthBarPercentageBack;
    public Image xpBar;
    public Text playerLevel;
    public GameObject weaponSwitchButton;
    public Image currentWeaponSymbol;
    public Text goldAmount;
    public Image powerBar;
    public Button abilityButton;
    public ParticleSystem abilityUseEffect;
    public SpriteRenderer playerSprite;
    public Color abilityActiveC;
    public Color abilityInactiveC;
    public Image abilitySymbol;
    public GameObject powerBarFullGlow;
    public Text xpMultiplier;
    public Image[] xpMultiplierImages;
    public GameObject killStreak;
    public Text killStreakText;
    public GameObject maxLevelGraphic;
    public Sprite[] weaponSymbols;

    [Header("XP Multiplier Colors")]
    public Color xpMultiplierOne; //Colors for each increasing multiplier level
    public Color xpMultiplierTwo;
    public Color xpMultiplierThree;
    public Color xpMultiplierFour;
    public Color xpMultiplierFive;

    [Header("For Animations")]
    public Animator xpAnimator;
    public Animator levelAnimator;
    public Animator crystalAmountAnimator;
    public Animator goldAnimator;
    public Animator powerBarAnimator;
    public Animator xpMultiplierAnimator;
    public Animator killStreakAnimator;

    private PlayerController player;
    private WaveSpawner waveSpawner;
    private AbilityManager abilityManager;
    private float currentHealthFill;
    private float currentXPFill;
    private float currentPowerFill;
    private bool usingAbility;
    /// <summary>
    /// Set by PauseMenu. While true, power does not drain during an ability.
    /// </summary>
    [HideInInspector] public bool gamePaused;
    private bool maxLevelSet;
    private int currentKillStreak;

    [Header("Health Bar Settings")]
    public float lerpSpeed = 5f; //This float is the speed the bars lerp when adjusting

    private int currentWeapon = 1;

    // Use this for initialization
    void Start () {
        waveSpawner = FindObjectOfType<WaveSpawner>();
        player = FindObjectOfType<PlayerController>();
        abilityManager = FindObjectOfType<AbilityManager>();

        // Runs every 0.1 s rather than every frame. The multiplier tiers depend on this polling.
        InvokeRepeating("KillStreakCheck", 0, 0.1f); //Check the current kill streak so it can be used across multiple sccripts in an easier way

        // 999 marks an empty weapon slot. The button is hidden only when both extra slots are
        // empty.
        if (SaveManager.Instance.state.equipedWeaponSecondIndex == 999 && SaveManager.Instance.state.equipedWeaponThirdIndex == 999) //Disable the weapon switch button if there is only one weapon equipped
        {
            weaponSwitchButton.SetActive(false);
        }

        // In the tutorial the symbols are set later by TutorialHudUpdate.
        if(FindObjectOfType<StageInfo>().isTutorialStage == false) //We don't want to run this code if we're in the tutorial as weapons and abilities are disabled
        {
            abilitySymbol.sprite = abilitySymbols[SaveManager.Instance.state.equipedAbilityIndex]; //Set the symbol on the ability button to the ability that is currently equipped
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponFirstIndex]; //Set the symbol on the current weapon to the weapon that is currently equipped
        }
        
    }

    public void TutorialHudUpdate()
    {
        abilitySymbol.sprite = abilitySymbols[SaveManager.Instance.state.equipedAbilityIndex];
        currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponFirstIndex];
        weaponSwitchButton.SetActive(true);
    }
	
	// Update is called once per frame
	void Update () {
        HandleHealth();
        HandleXP();
        HandleNextWaveRefresh();
        HandleGold();
        HandleAbility();

        //Level------------------

        if (SaveManager.Instance.state.level < 200) //Only want to update the level text when it's below the max level
        {
            playerLevel.text = SaveManager.Instance.state.level.ToString();
        }
        else if (SaveManager.Instance.state.level == 200) //Reached max level
        {
            // Runs only once, because the max level graphic never needs to be set again.
            if (maxLevelSet == false) //Used to make sure only code is goes through once as this won't be able to ever change
            {
                maxLevelSet = true;
                playerLevel.gameObject.SetActive(false); //Disable the level text so it doesn't appear under the max level graphic
                maxLevelGraphic.SetActive(true);
            }
        }

        crystals.text = SaveManager.Instance.state.crystals.ToString();

        //Health Bar UI
        healthBarPercentageFront.text = Mathf.Clamp((Mathf.RoundToInt((healthBar.fillAmount * 100))), 0, 100).ToString() + "%";
        healthBarPercentageBack.text = Mathf.Clamp((Mathf.RoundToInt((healthBar.fillAmount * 100))), 0, 100).ToString() + "%";
    }

    /// <summary>
    /// Mirrors the saved kill streak into the HUD. The glow restarts only when the streak changes
    /// and is above 1, so a streak of exactly 1 does not animate.
    /// </summary>
    void KillStreakCheck()
    {
        if (SaveManager.Instance.state.currentKillStreak < 1) //If there has never been a kill yet the kill streak value will be 0
        {
            killStreakAnimator.SetBool("STREAK", false); //Disable the animation
            currentKillStreak = SaveManager.Instance.state.currentKillStreak; //Set the current kill streak
        }
        else if (SaveManager.Instance.state.currentKillStreak > 1 && currentKillStreak != SaveManager.Instance.state.currentKillStreak) //If the kill streak is greater than 1 and doesn't match the current kill streak there must have been a kill
        {
            currentKillStreak = SaveManager.Instance.state.currentKillStreak;
            killStreakAnimator.SetBool("STREAK", true); //Enable the kill streak animation
            killStreakAnimator.Play("Kill Streak Glow", -1, 0); //Play the animation
            killStreakText.text = currentKillStreak.ToString() + " 连击";
        }

        // Multiplier tiers: below 25 gives x1, 25–49 gives x2, 50–99 gives x3, 100–199 gives x4,
        // and 200 or more gives x5. Each branch only acts when the multiplier is not already at
        // its tier, so the sound and glow play once per change.
        if (SaveManager.Instance.state.currentKillStreak < 25)
        {
            // Any drop below 25, for example a streak reset to 0, sends the multiplier straight
            // back to x1 from any tier.
            if (SaveManager.Instance.state.xpMultiplier > 1)
            {
                xpMultiplierDownSound.Play();
                SaveManager.Instance.state.xpMultiplier = 1; //xpMultipler can be 1,2,3,4 or 5 with different colors for each value
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0);
                xpMultiplier.color = xpMultiplierOne;
                for (int i = 0; i < xpMultiplierImages.Length; i++)
                {
                    xpMultiplierImages[i].color = xpMultiplierOne;
                }
                xpMultiplier.text = "x1";       
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 25 && SaveManager.Instance.state.currentKillStreak < 50)
        {
            // The < test only raises the multiplier. A higher value does not come down here, only
            // through the reset below 25.
            if (SaveManager.Instance.state.xpMultiplier < 2)
            {
                xpMultiplierUpSound.Play();
                SaveManager.Instance.state.xpMultiplier = 2;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0);
                xpMultiplier.color = xpMultiplierTwo; 
                for (int i = 0; i < xpMultiplierImages.Length; i++)
                {
                    xpMultiplierImages[i].color = xpMultiplierTwo;
                }
                xpMultiplier.text = "x2";
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 50 && SaveManager.Instance.state.currentKillStreak < 100)
        {
            if (SaveManager.Instance.state.xpMultiplier < 3)
            {
                xpMultiplierUpSound.Play();
                SaveManager.Instance.state.xpMultiplier = 3;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0);
                xpMultiplier.color = xpMultiplierThree;
                for (int i = 0; i < xpMultiplierImages.Length; i++)
                {
                    xpMultiplierImages[i].color = xpMultiplierThree;
                }
                xpMultiplier.text = "x3";
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 100 && SaveManager.Instance.state.currentKillStreak < 200)
        {
            if (SaveManager.Instance.state.xpMultiplier < 4)
            {
                xpMultiplierUpSound.Play();
                SaveManager.Instance.state.xpMultiplier = 4;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0);
                xpMultiplier.color = xpMultiplierFour;
                for (int i = 0; i < xpMultiplierImages.Length; i++)
                {
                    xpMultiplierImages[i].color = xpMultiplierFour;
                }
                xpMultiplier.text = "x4";
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 200 && SaveManager.Instance.state.xpMultiplier < 5)
        {
            xpMultiplierUpSound.Play();
            SaveManager.Instance.state.xpMultiplier = 5;
            xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0);
            xpMultiplier.color = xpMultiplierFive;
            for (int i = 0; i < xpMultiplierImages.Length; i++)
            {
                xpMultiplierImages[i].color = xpMultiplierFive;
            }
            xpMultiplier.text = "x5";
        }
    }

   public void HandleGold()
    {
        // Writes the text only when the value differs, so the string is not rebuilt every frame.
        if(goldAmount.text != player.gold.ToString()) //Use gold nugget value for UI
        {
            goldAmount.text = player.gold.ToString();
        }
    }

    public void HandleXP() 
    {
        // Example: 30 experience with 120 needed gives a target fill of 0.25. If xpToNextLevel is
        // 0, the division gives infinity or NaN.
        float xpToNextLevel = SaveManager.Instance.state.xpToNextLevel; //Fill the bar base on the xpToNextLevel value
        currentXPFill = SaveManager.Instance.state.experience / xpToNextLevel;

        if (currentXPFill != xpBar.fillAmount) //Check that the bar fill is not the same value as the current xp fill
        {
            // A lerp with a frame-rate factor eases toward the target without ever quite reaching
            // it, so this branch keeps running each frame.
            xpBar.fillAmount = Mathf.Lerp(xpBar.fillAmount, currentXPFill, Time.deltaTime * lerpSpeed); //If it isn't lerp it so it changes smoothly
        }

        
    }

    public void HandleHealth() //Similar method to xp bar
    {
        // If the player is gone, the last health fill is kept, so the bar holds its value.
        if (player != null)
        {
            currentHealthFill = player.health / player.maxHealth;
        }

        if (currentHealthFill != healthBar.fillAmount)
        {
            healthBar.fillAmount = Mathf.Lerp(healthBar.fillAmount, currentHealthFill, Time.deltaTime * lerpSpeed);
        }
    }

    public void HandleAbility()
    {
        if(player != null)
        {
            // 80 power is a full bar. Example: 40 power gives a fill of 0.5.
            currentPowerFill = player.power / 80f;
        }

        if(currentPowerFill != powerBar.fillAmount)
        {
            powerBar.fillAmount = Mathf.Lerp(powerBar.fillAmount, currentPowerFill, Time.unscaledDeltaTime * lerpSpeed); //Use unscaled time so the ability can still charge while time is paused
        }

        if (usingAbility == false)
        {
            // The button is enabled only at full power, 80, and only when no ability is running.
            if(player.power >= 80)
            {
                powerBarFullGlow.SetActive(true);
                abilityButton.interactable = true;
            }
            else
            {
                powerBarFullGlow.SetActive(false);
                abilityButton.interactable = false;
            }
        }

        if (usingAbility == true && gamePaused == false && player != null) //Make sure the game is not paused
        {
            powerBarFullGlow.SetActive(false);
            // A drain of 6 per second instead of 8 makes a full 80-power bar last about 13.3 s
            // instead of 10 s, which is 33% longer.
            if (SaveManager.Instance.IsOffensiveSkillUnlocked(1) == true) //If the offensive support upgrade is equipped the ability will last 25% longer
            {
                player.power -= 6 * Time.unscaledDeltaTime;
            }
            else
            {
                player.power -= 8 * Time.unscaledDeltaTime;
            }

            // Power is clamped to 0 when the ability ends, so a partial frame of drain cannot
            // leave a negative charge.
            if(player.power <= 0) //Ability stops
            {
                usingAbility = false;
                abilityUseEffect.Stop();
                playerSprite.color = abilityInactiveC;
                player.power = 0;
                powerBarAnimator.SetBool("Using", false);
                abilityManager.Ability(SaveManager.Instance.state.equipedAbilityIndex, false);
            }
        }
    }

    public void HandleNextWaveRefresh() //Wave progress bar
    {
        // The bar shrinks as the countdown runs down. Example: 5 of 20 seconds left gives 0.25.
        nextWaveRefresh.fillAmount = waveSpawner.waveCountdown / waveSpawner.timeBetweenWaves;
    }

    public void WaveComplete()
    {
        waveCompleteText.GetComponent<Animator>().Play("Wave Complete Text", -1, 0); //Play a wave complete animation where the text shrinks and fades into the center
        nextWaveRefresh.fillAmount = 1; //Fill the wave progress bar as the next wave is coming
        waveCompleteSound.Play();
    }

    public void NewWave(int wave) //Updates the new wave text
    {
        newWaveText.text = "波数" + wave;
        waveStartSound.Play();
        newWaveText.GetComponent<Animator>().Play("New Wave Text", -1, 0);
    }

    /// <summary>
    /// Cycles through slots 1, 2 and 3, skipping empty slots (999) and wrapping back to slot 1.
    /// </summary>
    public void SwitchWeapon() //This method is called when the top right weapon button is pressed
    {
        if (currentWeapon == 1) //If the current weapon is primary
        {
            if (SaveManager.Instance.state.equipedWeaponSecondIndex != 999) //Note 999 means nothing equipped in either weapon slot
            {
                currentWeapon = 2; //Switch to second weapon
            }
            else if (SaveManager.Instance.state.equipedWeaponThirdIndex != 999)
            {
                currentWeapon = 3; //Switch to third weapon
            }
            else
            {
                currentWeapon = 1; //Otherwise stay on primary weapon
            }
        }
        else if (currentWeapon == 2)
        {
            if (SaveManager.Instance.state.equipedWeaponThirdIndex != 999)
            {
                currentWeapon = 3;
            }
            else
            {
                currentWeapon = 1;
            }
        }
        else if (currentWeapon == 3)
        {
            currentWeapon = 1;
        }

        if (currentWeapon == 1) //Update player controller with infomationfrom corresponding weapon
        {
            player.UpdateWeapon(SaveManager.Instance.state.equipedWeaponFirstIndex);
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponFirstIndex];
        }
        else if (currentWeapon == 2)
        {
            player.UpdateWeapon(SaveManager.Instance.state.equipedWeaponSecondIndex);
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponSecondIndex];
        }
        else if (currentWeapon == 3)
        {
            player.UpdateWeapon(SaveManager.Instance.state.equipedWeaponThirdIndex);
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponThirdIndex];
        }
    }

    public void SpecialAbility() //Called when the special ability button is pressed
    {
        abilityActivateSound.Play();
        abilityButton.interactable = false; //Disable the button until the powerbar is full again
        usingAbility = true;
        powerBarAnimator.SetBool("Using", true);
        abilityUseEffect.Play();
        playerSprite.color = abilityActiveC;
        abilityManager.Ability(SaveManager.Instance.state.equipedAbilityIndex, true);
    }
}
