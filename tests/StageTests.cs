/*
 * Plays the stage scenes in fixed PlayerLoop steps after entering them from the menu's
 * LevelSelector. The ship is steered with move and aim stick commands, whose x and y are printed
 * in invariant culture. The helpers build on each other: Stick sends a command and requires empty
 * output, AimAt points the fire stick from the ship to a position, and ShootDown aims at a target
 * each step until it is destroyed. Many tests disable the WaveSpawner right after entering, so
 * only the enemies they spawn are present. Several write SaveManager.state directly before or
 * during play to set up a case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Jobs 14 to 23 through the stage scenes as the host builds them: each test boots the game, enters
/// a stage from the Main Menu's level selector and plays it with the host's commands and the
/// handlers that the stage's buttons call.
/// </summary>
public class StageTests : GameTest
{
    static SaveState State { get { return SaveManager.Instance.state; } }

    /// <summary>The menu has started (and loaded the save) before a test sets the hangar's choices.</summary>
    public StageTests()
    {
        PlayerLoop.Run(0.5f);
    }

    static PlayerController Enter(string scene)
    {
        // Select only starts the load. The loop waits up to 500 steps for the scene to become
        // active, and one more step runs the stage's objects before the player is looked up.
        Find<LevelSelector>().Select(scene);
        for (int i = 0; i < 500 && SceneManager.GetActiveScene().name != scene; i++) PlayerLoop.Step();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        PlayerLoop.Step();
        return Find<PlayerController>();
    }

    /// <summary>
    /// Invariant culture keeps a point as the decimal sign, e.g. 0.5 rather than 0,5, so the host
    /// can parse it.
    /// </summary>
    static string Num(float v) { return v.ToString(CultureInfo.InvariantCulture); }

    static void Stick(string command, Vector3 direction)
    {
        Assert.Equal("", Do(command + " " + Num(direction.x) + " " + Num(direction.y)));
    }

    /// <summary>
    /// The direction is the raw offset, not normalised. The host receives whatever length it is.
    /// </summary>
    static void AimAt(PlayerController player, Vector3 target) { Stick("aim", target - player.transform.position); }

    static GameObject Spawn(string className, Vector3 at)
    {
        return Object.Instantiate(EnemyPrefabs.Get(className), at, Quaternion.identity);
    }

    /// <summary>Steps with the fire stick on the target until it is gone or the time is up.</summary>
    static bool ShootDown(PlayerController player, GameObject target, float seconds)
    {
        // Stops as soon as the target compares equal to null after being destroyed. The fire stick
        // is then released, so later steps do not keep shooting.
        for (float t = 0f; t < seconds && target != null; t += PlayerLoop.StepSeconds)
        {
            AimAt(player, target.transform.position);
            PlayerLoop.Step();
        }
        Stick("aim", Vector3.zero);
        return target == null;
    }

    /// <summary>
    /// A menu counts as shown only when both its canvas and its raycaster are on, so it is visible
    /// and can be clicked.
    /// </summary>
    static bool Shown(Canvas canvas) { return canvas.enabled && canvas.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled; }

    // ---- job 14 and issue 3: flying ----

    [Fact]
    public void SticksFlyAndTurnTheShipWithTheHangarStatsInTheSavedLayout()
    {
        // controlMode 1 selects the second stick layout. The stats written here must be read when
        // the stage starts, and xpEarned and the kill streak must be reset to zero.
        State.controlMode = 1;
        State.speedMult = 1.5f;
        State.playerHealth = 150f;
        State.xpEarned = 40;
        State.currentKillStreak = 9;
        PlayerController player = Enter("Stage 1");

        Assert.Equal(0, State.xpEarned);
        Assert.Equal(0, State.currentKillStreak);
        Assert.Equal(150f, player.maxHealth);
        Assert.Equal(150f, player.health);
        Assert.Equal(GameObject.Find("Move Stick Layout 2").transform.position, GameObject.Find("Move Joystick").transform.position);
        Assert.Equal(GameObject.Find("Fire Stick Layout 2").transform.position, GameObject.Find("Fire Joystick").transform.position);

        Vector3 start = player.transform.position;
        Stick("move", new Vector3(1f, 0f));
        PlayerLoop.Run(1f);
        Stick("move", Vector3.zero);
        // One second at full stick with the 1.5 speed multiplier moves the ship about 7.5 units;
        // the range leaves room for acceleration.
        Assert.InRange(player.transform.position.x - start.x, 7.2f, 7.8f);
        // The camera follows the ship exactly.
        Assert.Equal(player.transform.position, Camera.main.transform.position);
        Assert.Contains(Object.FindObjectsOfType<FX>(), fx => fx.name.StartsWith("Trail Piece"));

        // Held toward the right wall and the top one, the ship slides into the corner and stays in the arena.
        Stick("move", new Vector3(1f, 0.5f));
        PlayerLoop.Run(3f);
        Stick("move", Vector3.zero);
        // Held diagonally for three seconds, the ship ends pressed into the top right corner, near
        // x 14.5 and y 9.
        Assert.InRange(player.transform.position.x, 14f, 15f);
        Assert.InRange(player.transform.position.y, 8.5f, 9.5f);

        Stick("aim", new Vector3(-1f, 0f));
        PlayerLoop.Run(0.1f);
        // Aiming left turns the ship's up vector to within 0.01 of -x.
        Assert.InRange(player.transform.up.x, -1.01f, -0.99f);
        // In 0.1 s exactly one bullet is fired.
        PlayerProjectile shot = Object.FindObjectsOfType<PlayerProjectile>().Single();
        Assert.True(shot.rb.velocity.x < -5f);
        // A Blaster bullet deals 20 times the damage multiplier.
        Assert.Equal(20f * State.damageMult, shot.damage);

        var colors = Find<StageColorController>();
        Assert.Equal(colors.grid.GetComponent<UnityEngine.Tilemaps.Tilemap>().color, colors.bg.sharedMaterial.color);

        // An enemy that meets the barrel at (7, 5) on its way from the spawn point slides round it and reaches the ship.
        Stick("aim", Vector3.zero);
        Find<WaveSpawner>().enabled = false;
        player.transform.position = Vector3.zero;
        // The ChargeEnemy starts at (11, 7), so its path toward the origin passes the barrel at
        // (7, 5).
        GameObject enemy = Spawn("ChargeEnemy", new Vector3(11f, 7f));
        float nearest = float.PositiveInfinity;
        for (float t = 0f; t < 5f; t += PlayerLoop.StepSeconds)
        {
            PlayerLoop.Step();
            nearest = Mathf.Min(nearest, Vector3.Distance(enemy.transform.position, player.transform.position));
        }
        // The smallest distance over 5 s must come within 3 units, showing the barrel did not hold
        // it back.
        Assert.InRange(nearest, 0f, 3f);
    }

    // ---- jobs 14 and 21, issue 3: shooting, dying, game over ----

    [Fact]
    public void ShotsKillAnEnemyAndZeroHealthEndsInTheGameOverMenuWithMedals()
    {
        PlayerController player = Enter("Stage 1");
        Find<WaveSpawner>().enabled = false;
        // A bullet that stops at an enemy just ahead hurts it once.
        GameObject enemy = Spawn("ShootingEnemy", player.transform.position + new Vector3(0f, 1f));
        EnemyControl control = enemy.GetComponent<EnemyControl>();
        PlayerLoop.Step();
        float health = control.health;
        Stick("aim", new Vector3(0f, 1f));
        PlayerLoop.Step();
        Stick("aim", Vector3.zero);
        PlayerLoop.Run(0.2f);
        Assert.Equal(health - 20f * State.damageMult, control.health);

        // Railgun bullets through it roll the stun of skill 10 (5 %) afresh on each hit.
        SaveManager.Instance.UnlockOffensiveSkill(10);
        int stuns = 0;
        for (int i = 0; i < 500; i++)
        {
            // weapons[3] is the Railgun. Its projectile is created on the enemy itself so each
            // step gives one hit.
            GameObject shot = Object.Instantiate(player.weapons[3].projectile, enemy.transform.position, Quaternion.identity);
            control.stunned = false;
            // Resetting both healths to 100 each round keeps the enemy and the ship alive through
            // 500 hits.
            control.health = player.health = 100f;
            PlayerLoop.Step();
            if (control.stunned) stuns++;
            Object.Destroy(shot);
        }
        // At 5 %, 500 hits average 25 stuns. A floor of 7 still shows the roll happens on every
        // hit while rarely failing by chance.
        Assert.InRange(stuns, 7, 500);
        Assert.True(ShootDown(player, enemy, 6f), "the enemy survived 6 s of fire");
        Assert.Equal(1, Find<GameOverMenu>().enemiesKilled);
        // The kill also pays gold.
        Assert.True(player.gold > 0);

        // Five waves behind: the sixth is running, and it is the one the screen shows after the death.
        WaveSpawner spawner = Find<WaveSpawner>();
        spawner.nextWave = 5;
        spawner.state = WaveSpawner.SpawnState.WAITING;
        spawner.enabled = true;
        // This enemy, eight units away, keeps the wave from being cleared before the death.
        Spawn("ShootingEnemy", player.transform.position + new Vector3(0f, 8f));
        // Damage equal to the remaining health kills the ship.
        player.TakeDamage(player.health);
        PlayerLoop.Step();
        Assert.True(player.dead);
        Assert.Null(GameObject.Find("Player"));
        GameOverMenu menu = Find<GameOverMenu>();
        Assert.True(Shown(menu.canvas));
        Assert.Equal(6, State.bestWaves[0]);
        // Spaces and line breaks are stripped from the saved text, so the check does not depend on
        // how the save is indented.
        Assert.Contains("<bestWaves><int>6</int>", PlayerPrefs.GetString("save").Replace("\n", "").Replace(" ", "").Replace("\r", ""));

        // Four seconds let the game over screen fill in its counts and medals.
        PlayerLoop.Run(4f);
        Assert.Equal("达到波数 : 6", menu.wavesReachedText.text);
        Assert.Equal("击杀敌人 : 1", menu.enemiesKilledText.text);
        Assert.Equal(1f, menu.medals[0].canvasGroup.alpha);
        Assert.Equal(0f, menu.medals[1].canvasGroup.alpha);
        // Wave 6 meets the first medal's requirement of 5 but not the second's, so bronze is the
        // highest rank.
        Assert.Equal("青铜", menu.highestRanking.text);
        Assert.Equal("5", menu.medals[0].waveRequirement.text);
        Assert.True(menu.playerHudCanvasGroup.alpha <= 0f);

        int instance = State.playerInstance;
        Assert.Equal("", Do("click Retry Button"));
        PlayerLoop.Run(2f);
        Assert.Equal("Stage 1", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Player"));
        // A retry starts a new player instance, counted up by one.
        Assert.Equal(instance + 1, State.playerInstance);
    }

    // ---- job 15: waves ----

    [Fact]
    public void FirstFiveWavesOfTheStagesBringEveryEnemyClassAndHealBetweenWaves()
    {
        var met = new HashSet<string>();
        for (int stage = 1; stage <= 4; stage++)
        {
            // Stage 1 is entered through the menu. Stages 2 to 4 are loaded directly, one step
            // giving their player.
            PlayerController player = stage == 1 ? Enter("Stage 1") : null;
            if (stage > 1)
            {
                SceneManager.LoadScene("Stage " + stage);
                PlayerLoop.Step();
                player = Find<PlayerController>();
            }
            WaveSpawner spawner = Find<WaveSpawner>();
            // Each step refills the ship and kills every enemy with 1e6 damage, recording every
            // enemy class name on it. This runs until wave 5 is next or 120 s pass.
            for (float t = 0f; spawner.nextWave < 5 && t < 120f; t += PlayerLoop.StepSeconds)
            {
                player.health = player.maxHealth;
                foreach (EnemyControl enemy in Object.FindObjectsOfType<EnemyControl>())
                {
                    met.UnionWith(enemy.GetComponents<MonoBehaviour>().Select(b => b.GetType().Name).Where(EnemyPrefabs.Names.Contains));
                    enemy.TakeDamage(1e6f, false);
                }
                // By the break before wave 5 on stage 1, enemy difficulty has risen above 1.
                if (spawner.nextWave == 4 && spawner.state == WaveSpawner.SpawnState.WAITING && stage == 1)
                    Assert.True(State.enemyDifficultyMult > 1f);
                PlayerLoop.Step();
            }
            Assert.Equal(5, spawner.nextWave);
            if (stage == 1)
            {
                // A regular wave from the grown pool follows, and the break heals the ship.
                player.health = 50f;
                // Left at 50 health through a 4.9 s break, the ship must be healed above 55.
                PlayerLoop.Run(4.9f);
                Assert.True(player.health > 55f);
                for (float t = 0f; t < 10f; t += PlayerLoop.StepSeconds)
                {
                    player.health = player.maxHealth;
                    PlayerLoop.Step();
                }
                // Ten more seconds with full health reach a spawning regular wave with at least
                // three enemies queued and two present.
                Assert.Equal(WaveSpawner.SpawnState.SPAWNING, spawner.state);
                Assert.True(spawner.enemies.Count >= 3);
                Assert.True(Object.FindObjectsOfType<EnemyControl>().Length >= 2);
            }
        }
        // Over the four stages every enemy class in EnemyPrefabs has appeared.
        Assert.Equal(EnemyPrefabs.Names.OrderBy(n => n), met.OrderBy(n => n));
    }

    // ---- job 16 and issue 5: rewards ----

    [Fact]
    public void KillsPayGoldPowerCrystalsAndXpDoubledByAStreakOf25()
    {
        PlayerController player = Enter("Stage 1");
        Find<WaveSpawner>().enabled = false;
        // A streak of 25 doubles XP. Experience is set one short of the next level, so the next
        // kill levels up.
        State.currentKillStreak = 25;
        State.experience = State.xpToNextLevel - 1;
        PlayerLoop.Run(0.2f);
        Assert.Equal(2, State.xpMultiplier);
        Assert.Equal("x2", Find<PlayerHud>().xpMultiplier.text);

        GameObject enemy = Spawn("ShootingEnemy", player.transform.position + new Vector3(3f, 0f));
        EnemyDrop drop = enemy.GetComponent<EnemyControl>().enemyDrop;
        int level = State.level, crystals = State.crystals, points = State.upgradePoints;
        Assert.True(ShootDown(player, enemy, 6f));
        Assert.Equal(drop.gold, player.gold);
        Assert.Equal(drop.power, player.power);
        Assert.Equal(crystals + drop.crystals, State.crystals);
        // The enemy's XP is earned twice over, and the kill lifts the streak to 26.
        Assert.Equal(2 * drop.xp, State.xpEarned);
        Assert.Equal(26, State.currentKillStreak);
        PlayerLoop.Run(0.2f);
        // The XP crossed the level: SaveManager levels up and the HUD shows it.
        Assert.Equal(level + 1, State.level);
        Assert.Equal(points + 1, State.upgradePoints);
        // Starting one below the threshold, doubled XP of 2x goes past it by 2x - 1, which stays
        // as the new level's experience.
        Assert.Equal(2 * drop.xp - 1, State.experience);
        Assert.Equal((level + 1).ToString(), Find<PlayerHud>().playerLevel.text);
        Assert.Equal("26 连击", Find<PlayerHud>().killStreakText.text);

        // Any hit on the ship ends the streak, so the multiplier drops back to 1.
        player.TakeDamage(1f);
        PlayerLoop.Run(0.2f);
        Assert.Equal(1, State.xpMultiplier);
        Assert.Equal("x1", Find<PlayerHud>().xpMultiplier.text);
    }

    // ---- job 17: towers ----

    [Fact]
    public void GoldBuysAndUpgradesTheNearestTowerWhichShootsEnemies()
    {
        // Skill 3 is unlocked before entering, since the stage reads skills when it starts.
        SaveManager.Instance.UnlockDefensiveSkill(3);
        PlayerController player = Enter("Stage 1");
        Find<WaveSpawner>().enabled = false;
        TurretManager manager = Find<TurretManager>();
        Assert.Equal(3, manager.turretBoxList.Count);
        TurretBox box = manager.turretBoxList[0];
        Assert.Equal("机枪塔", box.turretName);
        player.gold = 1000;

        // Steers toward the first box until within 1.5 units or 5 s pass.
        for (float t = 0f; (box.transform.position - player.transform.position).magnitude > 1.5f && t < 5f; t += PlayerLoop.StepSeconds)
        {
            Stick("move", box.transform.position - player.transform.position);
            PlayerLoop.Step();
        }
        Stick("move", Vector3.zero);
        PlayerLoop.Run(0.1f);
        Assert.Same(box, manager.currentTurretBox);
        Assert.Equal("80", manager.cost.text);
        // Buying costs 80 from 1000, leaving 920, and the tower takes its level 1 damage.
        Assert.Equal("", Do("click Buy Button"));
        Assert.Equal(920, player.gold);
        Turret turret = Find<Turret>();
        Assert.NotNull(turret);
        Assert.Equal(box.levels[0].newDamage, turret.damage);

        PlayerLoop.Run(0.1f);
        Assert.Equal("Lv2", manager.buttonText.text);
        // Level 2 costs 120, leaving 800.
        Assert.Equal("", Do("click Buy Button"));
        Assert.Equal(920 - 120, player.gold);
        Assert.Equal(box.levels[1].newDamage, turret.damage);
        Assert.Equal(box.levels[1].newRange, turret.range);

        // The nearer enemy is behind a wall, the one found last is in sight: the tower takes the one in sight.
        GameObject wall = new GameObject("Wall");
        wall.transform.position = box.transform.position + new Vector3(0f, -1f);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.3f);
        // The nearer enemy sits two units below the box with the wall between them. Both enemies
        // are kinematic, so they stay where placed.
        Spawn("FloatingEnemy", box.transform.position + new Vector3(0f, -2f)).GetComponent<Rigidbody2D>().isKinematic = true;
        GameObject enemy = Spawn("FloatingEnemy", box.transform.position + new Vector3(-2.5f, 0f));
        enemy.GetComponent<Rigidbody2D>().isKinematic = true;
        EnemyControl control = enemy.GetComponent<EnemyControl>();
        float health = control.health;
        bool fired = false;
        // Runs until the enemy in sight loses health or dies, or 3 s pass, noting whether any
        // tower projectile was ever present.
        for (float t = 0f; t < 3f && enemy != null && control.health >= health; t += PlayerLoop.StepSeconds)
        {
            fired |= Object.FindObjectsOfType<TurretProjectile>().Length > 0;
            PlayerLoop.Step();
        }
        Assert.True(fired, "the tower never fired");
        Assert.True(enemy == null || control.health < health, "the tower's shots did no harm");

        // Flying away for 1.5 s leaves the box's range: the tower panel closes and no box is
        // current.
        Stick("move", new Vector3(1f, -1f));
        PlayerLoop.Run(1.5f);
        Assert.False(manager.turretCanvas.activeSelf);
        Assert.Null(manager.currentTurretBox);
    }

    // ---- job 18 and issue 4: special ability ----

    [Fact]
    public void AFullPowerBarStartsTheAbilitysTimeScaleWhichPausingKeepsAndWhichEndsByItself()
    {
        PlayerController player = Enter("Stage 1");
        Find<WaveSpawner>().enabled = false;
        player.power = 79f;
        PlayerLoop.Step();
        // 79 power is one short, so the host refuses the click. At 80 the bar is full.
        Assert.Equal("Ability Button can't be pressed now\n", Do("click Ability Button"));

        player.power = 80f;
        PlayerLoop.Step();
        Assert.Equal("", Do("click Ability Button"));
        AbilityManager abilities = Find<AbilityManager>();
        Assert.True(abilities.abilityActive);
        // The free ability every player starts with slows the whole field.
        float scale = abilities.abilityTimeScales[State.equipedAbilityIndex];
        Assert.True(scale < 1f);
        Assert.Equal(scale, Time.timeScale);

        Assert.Equal("", Do("click Pause Button"));
        Assert.Equal(0f, Time.timeScale);
        float power = player.power;
        // While paused, a simulated second drains no power.
        PlayerLoop.Run(1f);
        Assert.Equal(power, player.power);
        Assert.Equal("", Do("click Resume Button"));
        Assert.Equal(scale, Time.timeScale);
        Assert.True(abilities.timeAltered);

        // About ten seconds of play after the resume keep the ability on; 1.5 s more end it,
        // restoring normal time and emptying the bar.
        PlayerLoop.Run(9f);
        Assert.True(abilities.abilityActive);
        PlayerLoop.Run(1.5f);
        Assert.False(abilities.abilityActive);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, player.power);
    }

    // ---- job 19: weapon switch ----

    [Fact]
    public void WeaponSwitchCyclesTheEquippedWeaponsWithTheirOwnProjectiles()
    {
        // Equipped in the hangar: the Scatter in the second slot, the Railgun in the third.
        SaveManager.Instance.UnlockWeapon(1);
        SaveManager.Instance.UnlockWeapon(3);
        PlayerLoop.Run(0.3f);
        // The weapons are equipped through the hangar, and 0.3 s later the three slots hold
        // indices 0, 1 and 3.
        Assert.Equal("", Do("click Ship Setup", "wait 0.6", "drag Weapon2 Slot2", "drag Weapon4 Slot3"));
        PlayerLoop.Run(0.3f);
        Assert.Equal((0, 1, 3), (State.equipedWeaponFirstIndex, State.equipedWeaponSecondIndex, State.equipedWeaponThirdIndex));
        PlayerController player = Enter("Stage 1");
        Find<WaveSpawner>().enabled = false;

        foreach (string weapon in new[] { "Blaster", "Scatter", "Railgun", "Blaster" })
        {
            // Old bullets are removed first, so only this one step's volley is counted.
            foreach (PlayerProjectile old in Object.FindObjectsOfType<PlayerProjectile>()) Object.Destroy(old.gameObject);
            Stick("aim", new Vector3(0f, 1f));
            PlayerLoop.Step();
            Stick("aim", Vector3.zero);
            PlayerProjectile[] shots = Object.FindObjectsOfType<PlayerProjectile>();
            Assert.All(shots, s => Assert.StartsWith(weapon, s.name));
            // The Scatter fires three explosive bullets; the others fire one. Only the Railgun's
            // bullets pierce.
            Assert.Equal(weapon == "Scatter" ? 3 : 1, shots.Length);
            Assert.Equal(weapon == "Scatter", shots[0].explosive);
            Assert.Equal(weapon == "Railgun", shots[0].piercing);
            Assert.Equal(weapon + " Symbol", Find<PlayerHud>().currentWeaponSymbol.sprite.name);
            // After 1.1 s the switch button is pressed. Four rounds go through the three slots and
            // back to the first.
            PlayerLoop.Run(1.1f);
            Assert.Equal("", Do("click Weapon Switch Button"));
        }
    }

    // ---- job 20: pause ----

    [Fact]
    public void PauseMenuStopsTimeMutesResumesAndQuitsThroughTheGameOverToTheMenu()
    {
        PlayerController player = Enter("Stage 1");
        Assert.Equal("", Do("click Pause Button"));
        // While the pause menu covers the HUD, the Pause button cannot be pressed again.
        Assert.Equal("Pause Button can't be pressed now\n", Do("click Pause Button")); // the pause menu covers the HUD
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown(Find<PauseMenu>().pauseMenuCanvas));
        Vector3 at = player.transform.position;
        Stick("move", new Vector3(1f, 0f));
        PlayerLoop.Run(0.5f);
        // With time stopped, half a second of move stick leaves the ship in place.
        Assert.Equal(at, player.transform.position);

        Assert.Equal("", Do("click SFX Toggle", "click Music Toggle"));
        Assert.Equal(-80f, PlayerPrefs.GetFloat("SFXVOLUME"));
        Assert.Equal(-80f, PlayerPrefs.GetFloat("MUSICVOLUME"));
        Assert.True(Find<PauseMenu>().sfxAudio.audioMixer.GetFloat("SFXVOLUME", out float sfx) && sfx == -80f);
        Assert.Equal("", Do("click SFX Toggle"));
        // Unmuting SFX stores 20 under its volume key.
        Assert.Equal(20f, PlayerPrefs.GetFloat("SFXVOLUME"));

        Assert.Equal("", Do("click Resume Button"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown(Find<PauseMenu>().pauseMenuCanvas));
        PlayerLoop.Run(0.5f);
        // After the resume, half a second of the still-held stick moves the ship more than two
        // units.
        Assert.True(player.transform.position.x > at.x + 2f);

        Assert.Equal("", Do("click Pause Button", "click Quit Button"));
        // Quitting restores normal time, kills the ship and records wave 1 as stage 1's best.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(player.dead);
        Assert.True(Shown(Find<GameOverMenu>().canvas));
        Assert.Equal(1, State.bestWaves[0]);
        Assert.Equal("", Do("click Menu Button"));
        PlayerLoop.Run(2f);
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
    }

    // ---- job 22: arena ----

    [Fact]
    public void AShotBarrelExplodesBreakingTheBlockBesideItAndBothComeBack()
    {
        PlayerController player = Enter("Stage 1");
        Find<WaveSpawner>().enabled = false;
        ExplosiveBarrel barrel = GameObject.Find("Explosive Barrel 1").GetComponent<ExplosiveBarrel>();
        DestroyableBlock block = GameObject.Find("Destroyable Block 1").GetComponent<DestroyableBlock>();

        // Keeps shooting at the barrel until its graphics turn off or 3 s pass.
        for (float t = 0f; t < 3f && barrel.graphics.enabled; t += PlayerLoop.StepSeconds)
        {
            AimAt(player, barrel.transform.position);
            PlayerLoop.Step();
        }
        Stick("aim", Vector3.zero);
        Assert.False(barrel.graphics.enabled, "the barrel did not explode");
        Assert.False(barrel.barrelCollider.enabled);
        Assert.Contains(Object.FindObjectsOfType<FX>(), fx => fx.name == "Barrel Explosion Effect(Clone)");
        Assert.True(Camera.main.GetComponent<Animator>().GetBool("shake"));
        // The block beside it breaks one step after the explosion.
        PlayerLoop.Step();
        Assert.False(block.graphics.enabled, "the block beside the barrel did not break");
        Assert.False(block.blockCollider.enabled);

        // After 33 s both come back with their colliders on and full health, 60 and 150.
        PlayerLoop.Run(33f);
        Assert.True(barrel.graphics.enabled && barrel.barrelCollider.enabled && barrel.health == 60f);
        Assert.True(block.graphics.enabled && block.blockCollider.enabled && block.health == 150f);
    }

    // ---- job 23: tutorial ----

    [Fact]
    public void TheTutorialCanBePlayedToItsEndWithoutTouchingTheSavedProgress()
    {
        // The saved crystals must still be 500 after the tutorial's kills.
        State.crystals = 500;
        SaveManager.Instance.Save("save");
        PlayerController player = Enter("Tutorial Stage");
        TutorialManager tutorial = Find<TutorialManager>();
        TurretManager towers = Find<TurretManager>();
        Assert.True(towers.isTutorial);
        TurretBox box = towers.turretBoxList.Single();
        var hints = new List<string>();
        bool switchShown = false;

        // Plays until the player object is gone or 240 s pass. Each step logs any new hint, aims
        // at the nearest enemy and follows the hints for the ability, the weapon switch and the
        // tower.
        for (float t = 0f; t < 240f && player != null; t += PlayerLoop.StepSeconds)
        {
            if (hints.Count == 0 || hints[hints.Count - 1] != tutorial.hintText.text) hints.Add(tutorial.hintText.text);
            GameObject target = GameObject.FindGameObjectsWithTag("Enemy")
                .OrderBy(e => (e.transform.position - player.transform.position).magnitude).FirstOrDefault();
            if (target != null) AimAt(player, target.transform.position);
            else Stick("aim", Vector3.zero);

            if (tutorial.weaponSwitchHint.activeSelf && !switchShown) switchShown = Do("show").Contains("Weapon Switch Button");
            // When the ability hint is up and the bar is full, the press is accepted. While only
            // the blocker is up, it is refused.
            if (tutorial.specialAbilityHint.activeSelf && player.power >= 80f) Assert.Equal("", Do("click Ability Button"));
            else if (tutorial.specialAbilityButtonBlocker.activeSelf && player.power >= 80f) Assert.Equal("Ability Button can't be pressed now\n", Do("click Ability Button"));
            // The ship is flown to the crate only while its hint is up and no tower has been
            // bought. It stops within 1.5 units so the tower panel opens.
            bool toBox = tutorial.towerCrateHint.activeSelf && tutorial.turretCount == 0;
            Stick("move", toBox && (box.transform.position - player.transform.position).magnitude > 1.5f
                ? box.transform.position - player.transform.position : Vector3.zero);
            if (toBox && towers.turretCanvas.activeInHierarchy) Assert.Equal("", Do("click Buy Button"));
            PlayerLoop.Step();
        }

        // The tutorial ends by removing the ship, so a live player after 240 s means it stalled.
        Assert.True(player == null, "the tutorial did not end; last hint: " + hints.Last());
        Assert.Equal(1, tutorial.turretCount);
        Assert.True(switchShown, "no Weapon Switch Button at the weapon step");
        Assert.Contains("祝你好运.", hints);
        Assert.True(Shown(Find<GameOverMenu>().canvas));
        Assert.Equal(500, State.crystals);
        // The tutorial's best wave is stored at its stage number's slot, and the saved text still
        // holds 500 crystals.
        Assert.Equal(1, State.bestWaves[StageScene.TutorialNumber - 1]);
        Assert.Contains("<crystals>500</crystals>", PlayerPrefs.GetString("save"));
    }

    [Fact]
    public void QuittingTheTutorialFromThePauseMenuPutsTheSavedProgressBack()
    {
        State.crystals = 500;
        SaveManager.Instance.Save("save");
        // Replayed from the Options menu.
        Assert.Equal("", Do("wait 0.1", "click Intro No", "wait 0.6", "click Options", "wait 0.6", "click Tutorial", "wait 1.5"));
        Assert.Equal("Tutorial Stage", SceneManager.GetActiveScene().name);
        PlayerController player = Find<PlayerController>();
        // The three crystals gained in the tutorial must be undone on quitting.
        State.crystals += 3;
        // Before pausing, no Quit button can be reached. The tutorial's pause menu then offers
        // Quit Tutorial Button instead.
        Assert.Equal("no button or toggle Quit Button\n", Do("click Quit Button"));
        Assert.Equal("", Do("click Pause Button", "click Quit Tutorial Button"));
        Assert.True(player.dead);
        Assert.Equal(1f, Time.timeScale);
        // Quitting the tutorial puts back the crystals saved before it and shows the game over
        // menu.
        Assert.Equal(500, State.crystals);
        Assert.True(Shown(Find<GameOverMenu>().canvas));
        Assert.Equal(1, State.bestWaves[StageScene.TutorialNumber - 1]);
    }
}
