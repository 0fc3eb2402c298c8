/*
 * Drives the Main Menu through the host's text commands. wait advances time, key presses a key,
 * click presses a named button or toggle, and drag moves a weapon onto a slot. show prints the
 * visible texts as Name: value lines plus one buttons: line listing what can be pressed right now.
 * Each test checks the printed lines and SaveManager's state. Several save, reboot the program and
 * check what a second launch restores. Most moves between menus are followed by a 0.6 s wait so
 * the next buttons can be reached. Each Q press adds 50 crystals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Main Menu's jobs (1 to 13 of JOBS.md, and issue 6's tower buttons), through the scene as the
/// host builds it and the typed commands a player gives.
/// </summary>
public class MainMenuTests : GameTest
{
    /// <summary>
    /// Re-read on each use, so it follows SaveManager.Instance after a reboot or a save reset.
    /// </summary>
    static SaveState State => SaveManager.Instance.state;

    /// <summary>Presses each named button or toggle; each must be reachable.</summary>
    static void Click(params string[] names)
    {
        // Empty output means the click was accepted. Otherwise the host prints why the control
        // could not be pressed, and the test fails with that text.
        foreach (string name in names) Assert.Equal("", Do("click " + name));
    }

    static string[] Buttons()
    {
        // Takes the one line of show's output that starts with buttons:, drops the prefix and
        // splits the comma list. Empty entries are removed, so a line with no buttons gives an
        // empty array.
        string line = Do("show").Split('\n').First(l => l.StartsWith("buttons:"));
        return line.Substring("buttons:".Length).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Check marks are shown or hidden through their CanvasGroup alpha, so 1 means shown and 0
    /// hidden.
    /// </summary>
    static float Alpha(string name) => GameObject.Find(name).GetComponent<CanvasGroup>().alpha;

    [Fact] // job 1
    public void ProgressIsKeptAcrossLaunchesAndTheIntroShowsOnFirstLaunchOnly()
    {
        // On a fresh save the intro is visible, and one Q press has brought the crystals from 0 to
        // 50.
        string first = Do("wait 0.1", "key Q", "wait 0.3", "show");
        Assert.Contains("Intro Text:", first);
        Assert.Contains("Level: 0", first);
        Assert.Contains("Crystals: 50", first);

        PlayerPrefs.Save(); // as the host does at the end of input
        // The reboot reads the same prefs file, since GameTest set its path in the environment for
        // this test.
        Program.Boot();
        string second = Do("wait 0.1", "show");
        Assert.Contains("Crystals: 50", second);
        Assert.DoesNotContain("Intro Text:", second);
    }

    [Fact] // job 1: the intro's tutorial button
    public void TheIntroPlaysTheTutorial()
    {
        Do("wait 0.1");
        Click("Intro Tutorial");
        // 1.2 s covers the scene change started by the tutorial button.
        Do("wait 1.2");
        Assert.Equal("Tutorial Stage", SceneManager.GetActiveScene().name);
    }

    [Fact] // job 2
    public void MenuButtonsMoveBetweenTheMenus()
    {
        Do("wait 0.1");
        Click("Play");
        Do("wait 0.6"); // the raycast blocker covers the fade
        Assert.Contains("Group A", Buttons());
        Assert.DoesNotContain("Play", Buttons());
        Click("Ship Setup");
        Do("wait 0.6");
        Assert.Contains("Cycle Ship", Buttons());
        Assert.DoesNotContain("Group A", Buttons());
        Click("Ship Setup Back"); // back to where it came from
        Do("wait 0.6");
        Assert.Contains("Group A", Buttons());
        Click("Stage Select Back");
        Do("wait 0.6");
        Click("Store");
        Do("wait 0.6");
        Assert.Contains("Store Weapons", Buttons());
        Click("Store Back");
        Do("wait 0.6");
        Assert.DoesNotContain("Store Weapons", Buttons());
        Click("Options");
        // Options and Settings open at once, so no wait is needed before reading their buttons.
        Assert.Contains("Quality", Buttons());
        Click("Options Back");
        Assert.DoesNotContain("Quality", Buttons());
        Click("Settings");
        Assert.Contains("SFX Toggle", Buttons());
        // Settings acts as a toggle: a second click closes it.
        Click("Settings");
        Assert.DoesNotContain("SFX Toggle", Buttons());
    }

    [Fact] // job 3
    public void TheStoreSellsWhatThePlayerCanAfford()
    {
        // Two Q presses give 100 crystals, enough for Trail 3 at 100 but not Trail 4 at 200.
        Do("wait 0.1", "key Q", "key Q");
        Click("Store");
        Do("wait 0.6");
        Click("Store Trails");
        Do("wait 0.6");
        string[] buttons = Buttons();
        Assert.Contains("Store Trail 3", buttons); // 100 crystals
        Assert.DoesNotContain("Store Trail 4", buttons); // 200

        Click("Store Trail 2");
        // Trail 2 costs 50, and the buy prompt shows that price.
        Assert.Contains("Buy Text: 是否花费 50 ", Do("show"));
        Click("Cancel Purchase");
        Assert.Equal(100, State.crystals);
        // Store names count from 1 and save indices from 0, so Trail 2 is index 1.
        Assert.False(SaveManager.Instance.IsTrailOwned(1));
        Do("wait 0.6");

        Click("Store Trail 2", "Confirm Purchase");
        // Buying Trail 2 takes 100 down to 50 crystals.
        Assert.Equal(50, State.crystals);
        Assert.True(SaveManager.Instance.IsTrailOwned(1));
        // An owned item's price text is no longer shown.
        Assert.DoesNotContain("Store Trail 2 Price:", Do("wait 0.6", "show"));
        Click("Store Trail 2"); // owned: no buy menu
        Assert.DoesNotContain("Confirm Purchase", Buttons());
        // Index 0 of each item list is owned from the start without buying.
        Assert.True(SaveManager.Instance.IsTowerOwned(0) && !SaveManager.Instance.IsTowerOwned(1)); // item 0 is free
    }

    [Fact] // job 4
    public void HangarUpgradesSpendAndReturnPoints()
    {
        Do("wait 0.1");
        Click("Ship Setup");
        Do("wait 0.6");
        // With no points, Add Damage can still be pressed but changes nothing.
        Click("Upgrades", "Add Damage");
        string shown = Do("show");
        Assert.Contains("Upgrade Points: 升级点 : 0", shown); // a new player has none
        // The trailing newline keeps x1 from matching the start of x1.05.
        Assert.Contains("Damage Mult: x1\n", shown);
        Do("key W", "key W", "key W");
        // With three points after the three W presses: two Add Damage and one Remove leave one
        // point in damage, i.e. x1.05. Add Health raises 100 to 105. Two points are spent, so 1 is
        // left.
        Click("Reset Upgrades", "Add Damage", "Add Damage", "Remove Damage", "Add Health");
        shown = Do("show");
        Assert.Contains("Damage Mult: x1.05", shown);
        Assert.Contains("Points In Damage: x1", shown);
        Assert.Contains("Health Amount: 105", shown);
        Assert.Contains("Upgrade Points: 升级点 : 1", shown);
        Click("Upgrades");
        // Closing the Upgrades panel lets the slot's damage per second be recomputed with the new
        // multiplier after a short wait.
        Assert.Contains("Slot 1 Dps: 42dps", Do("wait 0.2", "show"));

        Click("Upgrades", "Reset Upgrades");
        shown = Do("show");
        // Resetting gives back every spent point, so the total equals the three levels.
        Assert.Contains("Upgrade Points: 升级点 : 3", shown); // one point a level
        Assert.Contains("Damage Mult: x1", shown);
        // Window Swap changes the middle panel from upgrades to abilities, so the damage buttons
        // leave the list.
        Click("Window Swap");
        Assert.Contains("Middle Panel Name: Abilities", Do("show"));
        Assert.Contains("Ability 1", Buttons());
        Assert.DoesNotContain("Add Damage", Buttons());
    }

    [Fact] // job 5
    public void SkillTreeUnlocksChildrenAndKeepsThemConnected()
    {
        Do("wait 0.1", "key W", "key W", "key W");
        Click("Ship Setup");
        Do("wait 0.6");
        Click("Upgrades", "Reset Upgrades"); // one point a level
        // A child skill is not offered while its parent is locked.
        Assert.DoesNotContain("Offensive Skill 11", Buttons()); // its parent is locked
        Click("Offensive Skill 1");
        Assert.Contains("Offensive Skill 1 Unlock Label: 解锁", Do("show"));
        // The three points are just enough for skill 1 and its child 11, since none are left
        // afterwards.
        Click("Offensive Skill 1 Unlock", "Offensive Skill 11", "Offensive Skill 11 Unlock");
        Assert.True(SaveManager.Instance.IsOffensiveSkillUnlocked(1) && SaveManager.Instance.IsOffensiveSkillUnlocked(11));
        Assert.Equal(0, State.upgradePoints);
        Do("wait 0.2");
        var arrow = GameObject.Find("Offensive Arrow 1-11").GetComponent<SkillArrow>();
        // An arrow between two unlocked skills takes the purchased color. One from an unlocked
        // skill to a locked child takes the enabled color.
        Assert.Equal(arrow.purchasedColor, arrow.GetComponent<Image>().color);
        Assert.Equal(arrow.enabledColor, GameObject.Find("Offensive Arrow 11-12").GetComponent<Image>().color);

        Click("Offensive Skill 1"); // removing it would orphan 11
        Assert.Contains("Offensive Skill 1 Unlock Label: Remove", Do("show"));
        Assert.DoesNotContain("Offensive Skill 1 Unlock", Buttons());
        // Removal goes child first: 11 is removed, then its parent 1 can be, and all three points
        // come back.
        Click("Offensive Skill 1 Close", "Offensive Skill 11", "Offensive Skill 11 Unlock", "Offensive Skill 1", "Offensive Skill 1 Unlock");
        Assert.False(SaveManager.Instance.IsOffensiveSkillUnlocked(1));
        Assert.Equal(3, State.upgradePoints);
        Assert.DoesNotContain("Offensive Skill 11", Buttons());
    }

    [Fact] // job 6
    public void LoadoutCyclesAndEquipsOwnedItems()
    {
        // The unlocks are written to the save key before the menu shows them.
        SaveManager.Instance.UnlockShip(1);
        SaveManager.Instance.UnlockTrail(2);
        SaveManager.Instance.UnlockAbility(2);
        SaveManager.Instance.UnlockTower(1);
        SaveManager.Instance.Save("save");
        Do("wait 0.3");
        Click("Ship Setup");
        Do("wait 0.6");
        Click("Cycle Ship");
        Assert.Equal(1, State.equipedShipIndex);
        // From ship 1 the next owned ship is 0 again, since the ships after index 1 are not owned.
        Click("Cycle Ship"); // wraps past the unowned ones
        Assert.Equal(0, State.equipedShipIndex);
        Click("Cycle Trail");
        Assert.Contains("Trail Length: 拖尾长度 长", Do("show"));

        Click("Abilities");
        // UnlockAbility(2) owns index 2, shown as Ability 3. Ability 2 is index 1 and is not
        // offered.
        Assert.DoesNotContain("Ability 2", Buttons()); // not owned
        Click("Ability 3");
        Assert.Equal(2, State.equipedAbilityIndex);
        // Only the equipped ability's check mark is visible.
        Assert.Equal(1f, Alpha("Ability 3 Check"));
        Assert.Equal(0f, Alpha("Ability 1 Check"));
        // The Tower 2 button equips tower index 1. The second Towers click closes the panel before
        // show.
        Click("Abilities", "Towers", "Tower 2", "Towers");
        string shown = Do("show");
        Assert.Contains("Equipped Ability: 慢动作", shown);
        Assert.Contains("Equipped Tower: 导弹塔", shown);
    }

    [Fact] // job 7
    public void DraggedWeaponsFillTheSlotsAndAreSaved()
    {
        SaveManager.Instance.UnlockWeapon(1);
        SaveManager.Instance.Save("save");
        Do("wait 0.2");
        Click("Ship Setup");
        Do("wait 0.6");
        // Dragging the second weapon onto the second slot equips index 1 there, and the save text
        // is rewritten at once.
        Assert.Equal("", Do("drag Weapon2 Slot2"));
        string shown = Do("wait 0.3", "show");
        Assert.Contains("Slot 2 Weapon: 散射枪", shown);
        Assert.Contains("Slot 2 Dps: 55dps", shown);
        Assert.Contains("Average Dps: 48", shown);
        Assert.Contains("<equipedWeaponSecondIndex>1<", PlayerPrefs.GetString("save"));

        // Dropping onto a filled slot swaps the two weapons. Slot 1 ends with index 1 and slot 2
        // with the Blaster.
        Do("drag Weapon1 Slot2", "wait 0.2"); // onto a full slot: they swap
        shown = Do("show");
        Assert.Contains("Slot 1 Weapon: 散射枪", shown);
        Assert.Contains("Slot 2 Weapon: 爆能枪", shown);
        Assert.Equal(1, State.equipedWeaponFirstIndex);
    }

    [Fact] // job 8
    public void TowerInfoAndCardsGoThroughTheLevels()
    {
        SaveManager.Instance.UnlockTower(1);
        SaveManager.Instance.Save("save");
        Do("wait 0.3");
        Click("Store");
        Do("wait 0.6");
        Click("Store Towers");
        Assert.Contains("Store Tower 2 Card Level: Lv1", Do("show"));
        // The store's tower card steps on to the next level's stats within two seconds.
        Assert.Contains("Store Tower 2 Card Level: Lv2", Do("wait 2", "show"));

        Click("Ship Setup");
        Do("wait 0.6");
        Click("Towers");
        string shown = Do("show");
        Assert.Contains("Selected Tower Name: 机枪塔", shown);
        Assert.Contains("Selected Tower Level: Lv1", shown);
        // From level 1, Previous goes round to level 4. Next from level 4 comes back to level 1.
        Click("Previous Level"); // wraps to the top level
        shown = Do("show");
        Assert.Contains("Selected Tower Level: Lv4", shown);
        Assert.Contains("Selected Tower Range: 5.5", shown);
        Click("Next Level");
        Assert.Contains("Selected Tower Level: Lv1", Do("show"));
        Click("Tower 2");
        shown = Do("show");
        Assert.Contains("Selected Tower Name: 导弹塔", shown);
        Assert.Contains("Selected Tower Dps: 15", shown);
    }

    [Fact] // job 9
    public void InfoButtonsOpenAndCloseTheInfoPanel()
    {
        Do("wait 0.1");
        Click("Store");
        Do("wait 0.6");
        Click("Store Weapons");
        Do("wait 0.6");
        Click("Store Weapon 2 Info");
        string shown = Do("show");
        Assert.Contains("Info Item: 武器: 散射枪", shown);
        Assert.Contains("Info Text: 扇形射出三颗弹丸. 55 dps.", shown);
        Click("Info Close");
        Assert.DoesNotContain("Info Item:", Do("show"));
        // Closing the info panel also removes its close button from the list.
        Assert.DoesNotContain("Info Close", Buttons());
    }

    [Fact] // job 10
    public void SettingsApplyAndAreKept()
    {
        Do("wait 0.1");
        Click("Settings", "SFX Toggle", "Music Toggle");
        // Muting a channel stores -80 under its volume key in PlayerPrefs.
        Assert.Equal(-80f, PlayerPrefs.GetFloat("SFXVOLUME"));
        Assert.Equal(-80f, PlayerPrefs.GetFloat("MUSICVOLUME"));

        Click("Options", "Quality", "Power Saving", "Hints");
        string shown = Do("show");
        Assert.Contains("Quality Text: 画质-低", shown);
        // Low quality sets the screen width to 960, and power saving caps the frame rate at 30.
        Assert.Equal(960, Screen.width);
        Assert.Contains("Power Saving Text: 节能 开", shown);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Contains("Hints Text: 菜单提示 - 关", shown);
        // With hints off, the Play button's hint text is no longer shown.
        Assert.DoesNotContain("Play Hint Text:", shown);

        Click("Controls", "Control Mode 2");
        Assert.Contains("Control Mode Name: 左右互换", Do("show"));
        // Control Mode 2 is stored as controlMode 1.
        Assert.Equal(1, State.controlMode);
        Assert.Equal(1f, Alpha("Control Mode 2 Check"));
        Click("Controls Back", "Credits");
        Assert.Contains("Credits Text:", Do("show"));
        Click("Credits Back");
        Assert.DoesNotContain("Credits Text:", Do("show"));

        Do("wait 0.3");
        PlayerPrefs.Save();
        Program.Boot();
        // The toggle and option texts after the reboot come from the saved prefs, not from the
        // clicks.
        Do("wait 1.1");
        Assert.True(Find<MainMenuControl>().sfxAudioToggle.isOn);
        Click("Options", "Controls");
        shown = Do("show");
        Assert.Contains("Quality Text: 画质-低", shown);
        Assert.Contains("Hints Text: 菜单提示 - 关", shown);
        Assert.Contains("Control Mode Name: 左右互换", shown);
    }

    [Fact] // job 11
    public void ClearingTheSaveKeepsHintsAndTheFreeItems()
    {
        SaveManager.Instance.UnlockTrail(1);
        SaveManager.Instance.UnlockWeapon(1);
        SaveManager.Instance.Save("save");
        // After the wait, the Q press brings crystals to 50, the value checked after the cancelled
        // clear.
        Do("wait 0.2", "key Q");
        Click("Ship Setup");
        // Equipping weapon index 1 in slot 1 lets the test see it fall back to index 0 once the
        // clear takes ownership away.
        Do("wait 0.6", "drag Weapon2 Slot1", "wait 0.6");
        Click("Ship Setup Back");
        Do("wait 0.6");
        // Hints are switched off before the clear, to show that the clear keeps that setting.
        Click("Options", "Hints", "Clear Save");
        Assert.Contains("Clear Save Question:", Do("show"));
        Click("Clear Save Cancel");
        Assert.DoesNotContain("Clear Save Question:", Do("show"));
        Assert.Equal(50, State.crystals);

        Click("Clear Save", "Clear Save Confirm");
        Assert.Equal(0, State.crystals);
        Assert.False(State.hintsOn);
        Assert.False(SaveManager.Instance.IsTrailOwned(1));
        Assert.True(SaveManager.Instance.IsTrailOwned(0) && SaveManager.Instance.IsWeaponOwned(0) && SaveManager.Instance.IsTowerOwned(0));
        Assert.DoesNotContain("Clear Save Question:", Do("show"));
        // The cleared state is written to the save key straight away.
        Assert.Contains("<crystals>0<", PlayerPrefs.GetString("save"));
        Assert.Equal(0, State.equipedWeaponFirstIndex); // the weapon no longer owned goes back
        Click("Options Back", "Ship Setup");
        Assert.Contains("Slot 1 Weapon: 爆能枪", Do("show"));
    }

    [Fact] // job 12
    public void StageSelectShowsGroupsRecordsAndLocksThenLoadsTheStage()
    {
        // A record of 12 waves on stage 1 lights the first two of its four medals.
        State.bestWaves[0] = 12;
        SaveManager.Instance.Save("save");
        PlayerPrefs.Save();
        // The reboot makes the stage tiles read the new record.
        Program.Boot(); // the stage tiles read the record when the menu starts
        SaveManager save = SaveManager.Instance;
        GameManager game = GameManager.gameManagerInstance;
        Do("wait 0.1");
        Click("Play");
        Do("wait 0.6");
        Assert.Contains("Stage 1 Best: 12", Do("show"));
        Assert.Equal(new[] { 1f, 1f, 0f, 0f }, Enumerable.Range(1, 4).Select(m => Alpha("Stage 1 Medal " + m)));

        Click("Group D");
        Assert.Contains("Stage 4 Lock: 达到 Lv5", Do("show"));
        // Group D shows only its own stages, and Stage 4 stays locked below level 5.
        Assert.DoesNotContain("Stage 4", Buttons()); // level 5 needed
        Assert.DoesNotContain("Stage 1", Buttons());
        Click("Group A", "Stage 1");
        Do("wait 1.2");
        Assert.Equal("Stage 1", SceneManager.GetActiveScene().name);
        // The SaveManager and GameManager from before the scene change are still the live ones,
        // and loading the stage adds no second SaveManager.
        Assert.True(save == SaveManager.Instance && game == GameManager.gameManagerInstance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SaveManager>());
    }

    [Fact] // job 13
    public void TheMenuLivesMusicShufflesEnemiesRoamAndShoot()
    {
        Do("wait 0.1");
        AudioSource[] tracks = Find<MusicManager>().tracks;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        Vector3[] start = enemies.Select(e => e.transform.position).ToArray();
        Transform planet = GameObject.Find("Planet").transform;
        Quaternion planetStart = planet.rotation;
        var played = new List<int>();
        bool[] wasPlaying = new bool[tracks.Length];
        bool shot = false;
        float[] moved = new float[enemies.Length];
        // 680 frames are enough for at least four track starts. Each start is recorded when a
        // track goes from not playing to playing.
        for (int frame = 0; frame < 680; frame++)
        {
            for (int t = 0; t < tracks.Length; t++)
            {
                if (tracks[t].isPlaying && !wasPlaying[t]) played.Add(t);
                wasPlaying[t] = tracks[t].isPlaying;
            }
            shot |= Find<EnemyProjectile>() != null;
            for (int e = 0; e < enemies.Length; e++) moved[e] = Mathf.Max(moved[e], Vector3.Distance(enemies[e].transform.position, start[e]));
            PlayerLoop.Step();
        }
        // The first three tracks played are 0, 1 and 2 in some order, and the fourth differs from
        // the third.
        Assert.Equal(new[] { 0, 1, 2 }, played.Take(3).OrderBy(t => t));
        Assert.True(played.Count >= 4 && played[3] != played[2]);
        // Every menu enemy must have moved more than one unit from its start at some point.
        Assert.All(moved, distance => Assert.True(distance > 1f));
        Assert.True(shot);
        Assert.NotEqual(planetStart, planet.rotation);

        // Tinting the grid red makes the background material and the Play button's shadow take the
        // same color, the shadow at half alpha.
        GameObject.Find("Grid").GetComponent<UnityEngine.Tilemaps.Tilemap>().color = Color.red;
        Do("key W", "key W", "key S", "key A");
        Assert.Equal(1, State.level);
        // The expected -50 crystals shows that the key commands can take crystals below zero.
        Assert.Equal(-50, State.crystals);
        Assert.Equal(Color.red, GameObject.Find("Background").GetComponent<Renderer>().sharedMaterial.color);
        Assert.Equal(new Color(1f, 0f, 0f, 0.5f), GameObject.Find("Play").GetComponent<Shadow>().effectColor);
        Click("Store");
        // A menu click plays SaveManager's click sound.
        Assert.True(SaveManager.Instance.buttonClickSound.isPlaying);
    }
}
