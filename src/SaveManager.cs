using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization; // Needs the System.Xml library
using System.IO; // Needs the System.IO import for the StringWriters and StringReaders
using UnityEngine.SceneManagement;

public class GameInfo // Information that wont be resetted by the player reset option
{
    public bool firstTimeLaunching = true;

}

/// <summary>
/// Extension methods that turn any public-field type into an XML string for PlayerPrefs and back.
/// </summary>
public static class Helper // Helps serializing and deserializing .xml files
{
    public static string Serialize<T>(this T toSerialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

        StringWriter textWriter = new StringWriter();
        xmlSerializer.Serialize(textWriter, toSerialize);
        return textWriter.ToString();
    }

    public static T Deserialize<T>(this string toDeserialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

        StringReader textReader = new StringReader(toDeserialize);
        // Prohibiting DTDs and clearing the resolver stops a save string from pulling in external
        // entities.
        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        return (T)xmlSerializer.Deserialize(XmlReader.Create(textReader, settings));
    }
}

public class SaveManager : MonoBehaviour // Basically a Singleton
{
    // SINGLETON
    public static SaveManager Instance { get; set; }

    // No new save was created, it just keeps the actual save alive from scene to scene
    public SaveState state; // State of the game
    public GameInfo gameInfo; // Holds information that wont be deleted when player resets, actual info

     
    //////////////////////////////////////////////////

    // Shops mainly
    [Header("Sound Effects")]
    public AudioSource levelUpSound;
    public AudioSource buttonClickSound;
    public AudioSource equipSound;
    public AudioSource equipSound2;
    public AudioSource buySound;
    public AudioSource skillUnlockSound;
    public AudioSource skillSellSound;

    //////////////////////////////////////////////////

    // Weapons
    [Header("Weapon Stats")]
    // Drawn from GunSystem.cs and reversed for calculations
    public int[] weaponsDps;

    //////////////////////////////////////////////////

    // Abilities
    [Header("Abilities")]
    public string[] abilityNames;

    //////////////////////////////////////////////////

    // Towers
    [Header("Towers")]
    public string[] towerNames;

    // Gets the towers in the right order and applies the sprite
     public GameObject[] towers;

    // Applies the sprite to every shop
    public GameObject currentTower;

    //////////////////////////////////////////////////

    // Trails
    [Header("Trails")]
    public string[] trailLengths;


    /// <summary>
    /// The first instance survives scene loads; later copies destroy themselves but still run the
    /// rest of Awake.
    /// </summary>
    void Awake()
    {
        // Singleton way of doing it meaning that the game manager will behave the same in every scene
        if(Instance == null) // Checks if Gamamanager already exists
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Runs on Instance, so a duplicate reloads the shared state from PlayerPrefs too,
        // discarding any unsaved changes to it.
        Load("save"); // Loads the save file everytime it awakes
        // Resizes bestWaves to one entry per build scene minus one, keeping old scores by index.
        // Example: 3 saved entries and 5 stage scenes give [a, b, c, 0, 0].
        if (Instance.state.bestWaves.Length != SceneManager.sceneCountInBuildSettings - 1)
        {
            int[] oldBestWaves = Instance.state.bestWaves;

            Instance.state.bestWaves = new int[SceneManager.sceneCountInBuildSettings - 1];

            for(int i = 0; i < SceneManager.sceneCountInBuildSettings - 1; i++)
            {
                if(i < oldBestWaves.Length)
                {
                    Instance.state.bestWaves[i] = oldBestWaves[i];
                }
                else
                {
                    break;
                }
            }
        }
    }

    public void Start()
    {
        // The audio sources are expected to start muted, so the sounds made during the first 0.25
        // s after loading stay silent.
        StartCoroutine(Unmute());
        // Redundancy protection, fixes maximum level exploit in the beetle's legacy
        if (Instance.state.maxLevelReached && Instance.state.level < 200)
        {
            Instance.state.maxLevelReached = false;
        }
    }

    private IEnumerator Unmute()
    {
        yield return new WaitForSeconds(0.25f);

        buttonClickSound.mute = false;
        equipSound.mute = false;
        equipSound2.mute = false;
    }

    public void Update()
    {
        // Bad design that invokes the level up audio to sound up
        if (Instance.state.experience >= Instance.state.xpToNextLevel && !Instance.state.maxLevelReached)
        {
            Instance.state.experience -= Instance.state.xpToNextLevel;
            Instance.state.upgradePoints++;

            // Formula to get the new xp needed for the next level
            if (Instance.state.level >= 100)
            {
                // The cost is based on the level before the increment. Examples: level 0 gives 500
                // XP, level 10 gives about 814, and level 100 gives about 72 666.
                Instance.state.xpToNextLevel = Mathf.RoundToInt(65750 * Mathf.Pow(1.001f, Instance.state.level));
            }
            else
            {
                Instance.state.xpToNextLevel = Mathf.RoundToInt(500 * Mathf.Pow(1.05f, Instance.state.level));
            }

            Instance.state.level++;

            levelUpSound.Play();
            if (!Instance.state.maxLevelReached)
            {
                FindObjectOfType<PlayerHud>().levelAnimator.Play("Level Up Info", -1, 0);
            }

            if (Instance.state.level >= 200)
            {
                Instance.state.maxLevelReached = true;
            }
        }
        else if (Instance.state.maxLevelReached)
        {
            // At the cap, XP is pinned to the last requirement so the bar shows as full.
            Instance.state.experience = Instance.state.xpToNextLevel;
        }

        // Crystals are clamped to eight digits each frame.
        if (Instance.state.crystals > 99999999)
        {
            Instance.state.crystals = 99999999;
        }
    }

    // The actual saving system

    public void SaveGameInfo(string file)
    {
        PlayerPrefs.SetString(file, gameInfo.Serialize());

    }

    public void LoadGameInfo(string file)
    {
        if (PlayerPrefs.HasKey(file))
        {
            gameInfo = PlayerPrefs.GetString(file).Deserialize<GameInfo>();
        }
        else
        {
            gameInfo = new GameInfo();
            // Writes defaults at once, so the key exists on the next launch.
            SaveGameInfo(file);
        }
    }

    public void Save(string file)
    {
        PlayerPrefs.SetString(file, state.Serialize());
    }

    public void Load(string file)
    {
        if (PlayerPrefs.HasKey(file))
        {
            state = PlayerPrefs.GetString(file).Deserialize<SaveState>();
        }
        else
        {
            state = new SaveState();
            Save(file);
        }
    }

    ///////////////////////////////////////////////// FROM NOW ON, ALL RELATED TO THE SAVE STATE

    public static int CurrentlySelectedStageLetterIndex = 0;

    //////////////////////////////////////////////////

    // Weapon Shop Related

    public bool IsWeaponOwned(int index)
    {
        // Ownership and skills are bit flags in an int, so the valid indices are 0 to 31; higher
        // indices wrap, because C# masks the shift count.
        return (state.weaponOwned & (1 << index)) != 0;
    }

    //////////////////////////////////////////////////

    // Trail Shop Related

    public bool IsTrailOwned(int index)
    {
        return (state.trailOwned & (1 << index)) != 0;
    }

    // Ship Shop Related

    public bool IsShipOwned(int index)
    {
        return (state.shipOwned & (1 << index)) != 0;
    }

    // Ability Shop Related

    public bool IsAbilityOwned(int index)
    {
        return (state.abilityOwned & (1 << index)) != 0;
    }

    // Tower Shop Related

    public bool IsTowerOwned(int index)
    {
        return (state.towerOwned & (1 << index)) != 0;
    }

    // Skill Tree Related
    
    public bool IsOffensiveSkillUnlocked(int index)
    {
        return (state.offensiveSkills & (1 << index)) != 0;
    }

    public bool IsDefensiveSkillUnlocked(int index)
    {
        return (state.defensiveSkills & (1 << index)) != 0;
    }

    public void UnlockWeapon(int index)
    {
        state.weaponOwned |= (1 << index);
    }

    public void UnlockTrail(int index)
    {
        state.trailOwned |= (1 << index);
    }

    public void UnlockShip(int index)
    {
        state.shipOwned |= (1 << index);
    }

    public void UnlockAbility(int index)
    {
        state.abilityOwned |= (1 << index);
    }

    public void UnlockTower(int index)
    {
        state.towerOwned |= (1 << index);
    }

    public void UnlockDefensiveSkill(int index)
    {
        state.defensiveSkills |= (1 << index);
    }

    public void RemoveDefensiveSkill(int index)
    {
        // Clears only this bit and leaves the other skills unchanged.
        state.defensiveSkills &= ~(1 << index);
    }

    public void UnlockOffensiveSkill(int index)
    {
        state.offensiveSkills |= (1 << index);
    }

    public void RemoveOffensiveSkill(int index)
    {
        state.offensiveSkills &= ~(1 << index);
    }

    public void ResetSave()
    {
        // Deletes only the save key; GameInfo is kept under its own key.
        PlayerPrefs.DeleteKey("save");
    }
}

[Serializable]
public class SaveState
{
    // Stats that carry from level to level without editing
    public int crystals;
    public int level;
    public int experience;
    public int xpToNextLevel;
    public int playerInstance;
    public bool maxLevelReached;
    public int[] bestWaves;

    // Stats that change per level but dont carry from level to level
    // Have to be used in the individual PlayerControlls as such
    // damage *= gamemanager.

    public int xpEarned;
    public int currentKillStreak;
    public int xpMultiplier;
    public float enemyDifficultyMult;
    public int averageDps;
    public float playerHealth;

    // Player Stats
    public float damageMult;
    public float speedMult;
    public float fireRateMult;

    // Skill Tree Related

    // Upgrade points
    public int upgradePoints;
    public int spentUpgradePoints;
    public int pointsInHealth;
    public int pointsInDamage;
    public int pointsInSpeed;
    public int pointsInFireRate;

    // Bitwise storage for more efficiency of the skill tree

    public int defensiveSkills;
    public int offensiveSkills;

    // Trail Related

    public int trailOwned;
    public int equipedTrailIndex;

    // Ship Related

    public int shipOwned;
    public int equipedShipIndex;

    // Ability Related

    public int abilityOwned;
    public int equipedAbilityIndex;

    // Tower Related

    public int towerOwned;
    public int equipedTowerIndex;

    // Weapons Related

    public int weaponOwned;
    public int equipedWeaponFirstIndex;
    public int equipedWeaponSecondIndex;
    public int equipedWeaponThirdIndex;

    // Settings Related

    public bool highQuality;
    public bool highFps;
    public bool hintsOn;
    public int controlMode;
    public int gamesBeforeAd;

    /// <summary>
    /// XmlSerializer needs this parameterless constructor, and also uses it to build defaults
    /// before reading fields. Fields missing from an old save keep these values.
    /// </summary>
    public SaveState()
    {
        xpToNextLevel = 500;

        // Depends on SceneManager, so it must be built on Unity's main thread; build scenes minus
        // one stage entries are assumed.
        bestWaves = new int[SceneManager.sceneCountInBuildSettings - 1];

        enemyDifficultyMult = 1f;
        playerHealth = 100f;

        damageMult = 1f;
        speedMult = 1f;
        fireRateMult = 1f;
        // The value 999 marks an empty second or third weapon slot.
        equipedWeaponSecondIndex = 999;
        equipedWeaponThirdIndex = 999;

        highQuality = true;
        highFps = true;

        // One point is earned a level (ShipSetup.ResetUpgrades gives back as many).
        upgradePoints = 0;

        hintsOn = true;
    }
}
