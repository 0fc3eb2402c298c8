/*
 * Builds the objects of one stage or tutorial scene in code and wires their components to each
 * other. Build and BuildTutorial start a fresh Builder, whose Build method runs its steps in a
 * fixed order. Later steps read the objects that earlier steps stored in the Builder's fields,
 * such as the HUD, the player, the buttons and the menus. Static tables hold the numbers for
 * weapons, enemy pools, first waves, colours and medals. Projectile, trail and target prefabs are
 * built on first use and kept in static fields, so later scene builds reuse them.
 * HintAnimationEvent calls a delegate each time its object becomes active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// "Stage 1".."Stage 4" and "Tutorial Stage" as their Unity scenes would hold them: the ship, its
/// sticks and HUD, the menus, the wave spawner, the towers, the arena and, in the tutorial, the
/// tutorial manager. Objects are made in the order their Starts must run: the game-over menu and
/// the control setup read the stored save before StageInfo (which in the tutorial swaps in the
/// tutorial's own save), the ship starts after StageInfo and before the wave spawner that reads
/// its health.
/// </summary>
public static class StageScene
{
    // Layers, as the masks of the code expect them (walls, blocks and barrels stay on 0). The
    // projectile and effect layers are passed through by every mask of the code (steering, line of
    // sight, lasers, turrets); the shield layer is skipped by the steering and line-of-sight rays
    // (a ray starting inside its own shield).
    public const int PlayerLayer = 8, PlayerProjectileLayer = 10, TurretProjectileLayer = 12, EnemyLayer = 14,
        EffectLayer = 15, ShieldLayer = 16, TurretLayer = 18, EnemyProjectileLayer = 21, SpawnPointLayer = 23;

    /// <summary>The enemy pools of each stage by level: level n adds its list to the levels below.</summary>
    static readonly string[][][] EnemyLevels =
    {
        new[] { new[] { "ShootingEnemy" }, new[] { "BurstEnemy", "ChargeEnemy" }, new[] { "FloatingEnemy", "SeekshotEnemy" } },
        new[] { new[] { "ShootingEnemy", "BurstEnemy" }, new[] { "LaserEnemy", "SeekshotEnemy" }, new[] { "TeleportEnemy", "ChargeEnemy" } },
        new[] { new[] { "ChargeEnemy", "FloatingEnemy" }, new[] { "TeleportEnemy", "SeekshotEnemy" }, new[] { "LaserEnemy", "BurstEnemy" } },
        new[] { new[] { "ShootingEnemy", "TeleportEnemy" }, new[] { "ChargeEnemy", "LaserEnemy" }, new[] { "FloatingEnemy", "SeekshotEnemy", "BurstEnemy" } },
    };

    /// <summary>
    /// The controlled waves 1 to 5 of each stage ("Class*count,..."): between them every enemy class
    /// and every boss is met within the first five waves of some stage.
    /// </summary>
    static readonly string[][] FirstWaves =
    {
        new[] { "ShootingEnemy*3", "ShootingEnemy*2,BurstEnemy*2", "ChargeEnemy*3", "FloatingEnemy*2,ShootingEnemy*2", "ShootingEnemyBOSS*1" },
        new[] { "LaserEnemy*2", "SeekshotEnemy*3", "TeleportEnemy*3", "BurstEnemy*2,LaserEnemy*1", "BurstEnemyBOSS*1" },
        new[] { "ChargeEnemy*2,FloatingEnemy*2", "TeleportEnemy*2,SeekshotEnemy*2", "ChargeEnemyBOSS*1", "LaserEnemy*2,BurstEnemy*2", "FloatingEnemyBOSS*1" },
        new[] { "ShootingEnemy*3,TeleportEnemy*2", "LaserEnemyBOSS*1", "ChargeEnemy*3,FloatingEnemy*2", "SeekshotEnemyBOSS*1", "TeleportEnemyBOSS*1" },
    };

    /// <summary>
    /// The tint of the grid tilemap, one per stage in order, with the last one for the tutorial;
    /// Background picks it with Mathf.Min(number, 5) - 1, so stage 2 is pink and the tutorial is
    /// grey.
    /// </summary>
    static readonly Color[] StageColors =
    {
        new Color(0.2f, 0.6f, 1f), new Color(0.9f, 0.3f, 0.6f), new Color(0.3f, 0.9f, 0.5f), new Color(1f, 0.6f, 0.2f), new Color(0.7f, 0.7f, 0.7f),
    };

    /// <summary>
    /// The player's weapons, indexed like the store's four and matching its dps (damage x shots per
    /// second x fire points): the Scatter's pellets explode, the Railgun's shot pierces.
    /// </summary>
    public static readonly string[] WeaponNames = { "Blaster", "Scatter", "Repeater", "Railgun" };
    /// <summary>
    /// Damage of one projectile hit, by the same index as WeaponNames.
    /// </summary>
    static readonly float[] WeaponDamage = { 20f, 11f, 10f, 90f };
    /// <summary>Each weapon's dps, as the Main Menu shows it; the Scatter fires from three points.</summary>
    public static int[] WeaponDps()
    {
        // For each weapon this is damage × fire rate, tripled for the Scatter's three fire points,
        // then rounded: Blaster 20×2 = 40, Scatter 11×5/3×3 = 55, Repeater 10×7 = 70, Railgun 90×1
        // = 90.
        return Enumerable.Range(0, WeaponNames.Length).Select(i => Mathf.RoundToInt(WeaponDamage[i] * WeaponFireRates[i] * (i == Explosive ? 3 : 1))).ToArray();
    }
    /// <summary>
    /// Shots per second; each shot fires once from every fire point of the weapon.
    /// </summary>
    static readonly float[] WeaponFireRates = { 2f, 5f / 3f, 7f, 1f };
    /// <summary>
    /// Projectile speed. Together with the lifetimes below, at constant speed a Blaster shot covers
    /// 10 × 1.5 = 15 units, a Repeater shot 12 × 0.5 = 6 and a Railgun shot 14 × 1.5 = 21.
    /// </summary>
    static readonly float[] WeaponSpeeds = { 10f, 9f, 12f, 14f };
    /// <summary>
    /// Seconds a projectile lives before it is gone, by the same index as WeaponNames.
    /// </summary>
    static readonly float[] WeaponLifetimes = { 1.5f, 1.2f, 0.5f, 1.5f };
    /// <summary>
    /// Indexes into WeaponNames: 1 is the Scatter, which fires three pellets that explode, and 3 is
    /// the Railgun, whose shot pierces.
    /// </summary>
    const int Explosive = 1, Piercing = 3;

    /// <summary>Per ability of the Main Menu, the time scale it sets while it runs, as its store text says; the last heals on kills instead.</summary>
    static readonly float[] AbilityTimeScales = { 0.9f, 0.75f, 0.5f, 0.4f, 0.3f, 0.2f, 1f };

    /// <summary>The Main Menu's stage buttons show these medal requirements; the tutorial's are its own.</summary>
    public static readonly int[][] MedalWaves =
    {
        new[] { 5, 10, 15, 20 }, new[] { 5, 10, 15, 20 }, new[] { 6, 12, 18, 24 }, new[] { 8, 16, 24, 32 }, new[] { 2, 3, 4, 5 },
    };

    /// <summary>The control layouts of the Main Menu's options: Classic and Swapped (sticks mirrored).</summary>
    const int ControlLayouts = 2;

    /// <summary>
    /// Prefab caches, filled on their first request and then shared by every later scene build.
    /// </summary>
    static GameObject[] playerProjectiles;
    static GameObject trailPiece, tutorialTarget;
    // The game's audio mixer asset with its sfx and music groups.
    static readonly AudioMixer Mixer = new AudioMixer("Master Mixer");
    /// <summary>
    /// Both groups belong to Mixer. The pause menu's toggles drive them, and every music track
    /// plays through MusicGroup.
    /// </summary>
    static readonly AudioMixerGroup SfxGroup = new AudioMixerGroup(Mixer, "SFX");
    static readonly AudioMixerGroup MusicGroup = new AudioMixerGroup(Mixer, "Music");

    /// <summary>The stage number of the tutorial: its best-wave slot, the last one.</summary>
    public static int TutorialNumber { get { return SceneManager.sceneCountInBuildSettings - 1; } }

    /// <summary>
    /// Runs when "Stage n" loads; n is 1 to 4 and picks row n - 1 of EnemyLevels and FirstWaves.
    /// </summary>
    public static void Build(int stage)
    {
        new Builder(stage, false).Build();
    }

    /// <summary>
    /// The tutorial builds with the last stage number, so it reads the last row of MedalWaves and
    /// StageColors.
    /// </summary>
    public static void BuildTutorial()
    {
        new Builder(TutorialNumber, true).Build();
    }

    // ---------------------------------------------------------------- shared assets

    /// <summary>The PlayerProjectile prefab of each weapon.</summary>
    static GameObject[] PlayerProjectiles()
    {
        // Later calls return the first set unchanged, so changing the weapon tables after the
        // first build has no effect on these prefabs.
        if (playerProjectiles != null) return playerProjectiles;
        playerProjectiles = new GameObject[WeaponNames.Length];
        for (int i = 0; i < playerProjectiles.Length; i++)
        {
            // Kit.Shot's object already carries the Rigidbody2D and the first CircleCollider2D
            // that the lines below fetch.
            GameObject bullet = Kit.Shot(WeaponNames[i] + " Projectile", PlayerProjectileLayer, 0.1f);
            // The piercing weapon's trigger: on from the start only for it (Start turns it off for the others).
            CircleCollider2D trigger = Kit.Add<CircleCollider2D>(bullet);
            // A small trigger of radius 0.05 lets the piercing shot report overlaps without being
            // stopped by them.
            trigger.isTrigger = true;
            trigger.radius = 0.05f;
            PlayerProjectile projectile = Kit.Add<PlayerProjectile>(bullet);
            projectile.rb = bullet.GetComponent<Rigidbody2D>();
            // This lookup has to find the collider made by Kit.Shot and not the trigger added just
            // above; the order of the components decides which one GetComponent returns.
            projectile.normalCollider = bullet.GetComponent<CircleCollider2D>();
            projectile.piercingTrigger = trigger;
            projectile.damage = WeaponDamage[i];
            projectile.speed = WeaponSpeeds[i];
            projectile.lifetime = WeaponLifetimes[i];
            // Only index 3, the Railgun, pierces, and only index 1, the Scatter, explodes; every
            // other weapon gets false for both.
            projectile.piercing = i == Piercing;
            projectile.explosive = i == Explosive;
            projectile.explosionRadius = 1f;
            // Explosive pellets get their own hit effect, and every other weapon shares the bullet
            // hit effect.
            projectile.hitEffect = Kit.Effect(i == Explosive ? "Pellet Explosion Effect" : "Bullet Hit Effect");
            projectile.bounceEffect = Kit.Effect("Bullet Bounce Effect");
            // Set after all other fields so that the trigger is enabled only on the Railgun's
            // prefab.
            trigger.enabled = projectile.piercing;
            playerProjectiles[i] = bullet;
        }
        return playerProjectiles;
    }

    static GameObject TrailPiece()
    {
        // Built once; every TrailSpawner uses the same prefab.
        if (trailPiece != null) return trailPiece;
        trailPiece = Kit.Prefab("Trail Piece");
        // Placed on the effect layer, which every mask lets through, so trail pieces never block
        // rays or shots.
        trailPiece.layer = EffectLayer;
        Kit.Add<SpriteRenderer>(trailPiece).sprite = Kit.Sprite("Trail Piece");
        FX fx = Kit.Add<FX>(trailPiece);
        // Each piece lasts 0.4 s. At one piece every 0.05 s from each of the ship's two points,
        // that is about eight pieces per point on screen at once.
        fx.lifetime = 0.4f;
        return trailPiece;
    }

    /// <summary>The tutorial's target: a still enemy that only takes hits and drops its rewards.</summary>
    static GameObject TutorialTarget()
    {
        // Shared by the wave spawner's only level and the TutorialManager, so both hold the same
        // prefab.
        if (tutorialTarget != null) return tutorialTarget;
        // Three targets, then four, fill the power bar (7 x 12 = 84 of 80) just before the
        // ability step; the twelve before the tower step give the 108 gold that the Gun Tower's
        // first level (100) needs.
        tutorialTarget = EnemyPrefabs.Root("Target", 0.4f, 40f, 0f, 0f, 9, 10, 1, 12f, out EnemyControl control);
        // Kinematic, so hits and pushes do not move the target away from its set position.
        tutorialTarget.GetComponent<Rigidbody2D>().isKinematic = true;
        control.damageAnimation = "Target Hit";
        control.deathEffect = Kit.Effect("Target Death Effect");
        return tutorialTarget;
    }

    // ---------------------------------------------------------------- the scene

    sealed class Builder
    {
        /// <summary>
        /// 1 to 4 for a stage, or TutorialNumber for the tutorial.
        /// </summary>
        readonly int number;
        readonly bool tutorial;
        /// <summary>
        /// The longer of the save's ability list and AbilityTimeScales, so the HUD symbols and time
        /// scales cover every ability either of them knows.
        /// </summary>
        readonly int abilityCount;
        readonly int controlModes;

        GameObject hud;
        CanvasGroup hudGroup;
        PlayerController player;
        PlayerHud playerHud;
        PauseMenu pauseMenu;
        GameOverMenu gameOverMenu;
        ControlSetup controlSetup;
        FixedJoystick moveStick, fireStick;
        Button weaponSwitch, abilityButton;
        GameObject powerBar;

        public Builder(int number, bool tutorial)
        {
            this.number = number;
            this.tutorial = tutorial;
            SaveManager save = SaveManager.Instance;
            // With no SaveManager instance this falls back to the table's 7 entries.
            abilityCount = Mathf.Max(save != null ? save.abilityNames.Length : 0, AbilityTimeScales.Length);
            controlModes = ControlLayouts;
        }

        public void Build()
        {
            // The game-over menu comes first because Pause later gives it the HUD's CanvasGroup,
            // and its Start must read the stored save before StageInfo runs.
            BuildGameOver();
            controlSetup = Kit.Add<ControlSetup>(Kit.Obj("Control Setup"));
            Info();
            // The player is built before the HUD because Hud looks up the player's "Ability Use
            // Effect" child and its SpriteRenderer.
            BuildPlayer();
            BuildCamera();
            // Hud must come before Controls, Pause and the tutorial manager, which all use the
            // hud, the buttons and the power bar it stores.
            Hud();
            Controls();
            Pause();
            Kit.Fader(Mixer, true);
            BuildMusic();
            Abilities();
            Background();
            Waves();
            Towers();
            Arena();
            // Built last because it reaches into the HUD, the ability button and the PlayerHud
            // built above.
            if (tutorial) BuildTutorialManager();
        }

        void BuildGameOver()
        {
            GameObject canvas = Kit.Canvas("Game Over Menu", null, false);
            Kit.Cover(canvas, 1);
            Kit.Add<CanvasGroup>(canvas);
            Animator animator = Kit.Add<Animator>(canvas);
            gameOverMenu = Kit.Add<GameOverMenu>(canvas);
            GameOverMenu g = gameOverMenu;
            g.canvas = canvas.GetComponent<Canvas>();
            g.canvasGR = canvas.GetComponent<GraphicRaycaster>();
            g.canvasAnimator = animator;
            g.wavesReachedText = Kit.Text("Waves Reached Text", canvas);
            g.enemiesKilledText = Kit.Text("Enemies Killed Text", canvas);
            g.xpEarnedText = Kit.Text("XP Earned Text", canvas);
            g.instanceNumberText = Kit.Text("Instance Number Text", canvas);
            g.waveCountSound = Kit.Audio("Wave Count Sound", canvas);
            g.enemyCountSound = Kit.Audio("Enemy Count Sound", canvas);
            g.newBestText = Hidden(Kit.Text("New Best Text", canvas, "新纪录!").gameObject);
            g.newBestGlow = Hidden(Kit.Image("New Best Glow", canvas).gameObject);
            g.levelUp = Hidden(Kit.Obj("Level Up", canvas));
            g.levelUpText = Kit.Text("Level Up Text", g.levelUp);
            g.levelUpGlow = Hidden(Kit.Image("Level Up Glow", canvas).gameObject);

            string[] medalNames = { "Bronze", "Silver", "Gold", "Platinum" };
            Color[] colors = { new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.8f), new Color(1f, 0.85f, 0.2f), new Color(0.6f, 0.9f, 1f) };
            g.medals = new GameOverMenu.Medal[4];
            for (int i = 0; i < 4; i++)
            {
                // The four medals sit in a row at y = -100, 200 apart: x = -300, -100, 100, 300.
                GameObject medal = Kit.Obj(medalNames[i] + " Medal", canvas, -300f + 200f * i, -100f);
                Kit.Add<Image>(medal).sprite = Kit.Sprite(medalNames[i] + " Medal");
                CanvasGroup group = Kit.Add<CanvasGroup>(medal);
                // Each medal starts fully transparent.
                group.alpha = 0f;
                // Multiplying a Color by 0.5 halves every channel, alpha included, so gold (1,
                // 0.85, 0.2, 1) gets the shadow (0.5, 0.425, 0.1, 0.5).
                g.medals[i] = new GameOverMenu.Medal
                {
                    waveRequirement = Kit.Text(medalNames[i] + " Wave Requirement", medal),
                    mainColor = colors[i],
                    shadowColor = colors[i] * 0.5f,
                    canvasGroup = group,
                    animator = Kit.Add<Animator>(medal),
                    sound = Kit.Audio(medalNames[i] + " Medal Sound", medal),
                };
            }
            g.highestRanking = Kit.Text("Highest Ranking", canvas);
            Kit.Add<Animator>(g.highestRanking.gameObject);
            Kit.Add<Shadow>(g.highestRanking.gameObject);
            g.highestRankingGlow = Kit.Image("Highest Ranking Glow", canvas);
            // The buttons call the menu's own methods, which are bound directly here.
            Kit.Button("Retry Button", canvas, g.Retry);
            Kit.Button("Menu Button", canvas, g.QuitToMenu);
        }

        void Info()
        {
            StageInfo info = Kit.Add<StageInfo>(Kit.Obj("Stage Info"));
            info.isTutorialStage = tutorial;
            info.stageNumber = number;
            // Mathf.Min clamps the index, so the tutorial's number takes the last row; stage 3,
            // for example, gets {6, 12, 18, 24}. The row is cloned so that StageInfo can change
            // its copy without touching the shared table.
            info.medalWaveRequirement = (int[])MedalWaves[Mathf.Min(number, MedalWaves.Length) - 1].Clone();
        }

        void BuildPlayer()
        {
            GameObject ship = Kit.Obj("Player");
            // Other code finds the ship by the "Player" tag and by the player layer, so both must
            // stay set.
            ship.tag = "Player";
            ship.layer = PlayerLayer;
            Kit.Add<SpriteRenderer>(ship).sprite = Kit.Sprite("Ship");
            Rigidbody2D rb = Kit.Add<Rigidbody2D>(ship);
            // No gravity: the ship moves only in the plane, driven by PlayerController.
            rb.gravityScale = 0f;
            Kit.Add<CircleCollider2D>(ship).radius = 0.4f;
            player = Kit.Add<PlayerController>(ship);
            player.speed = 5f;

            // Fire points sit clear of the ship's collider: the stand-in's physics has no layer
            // collision matrix to keep the ship's own bullets off it.
            Transform front = Kit.Point(ship, "Fire Point", 0f, 0.8f);
            Transform left = Kit.Point(ship, "Fire Point Left", -0.3f, 0.75f);
            // The side points turn 15° outward, so the Scatter's outer pellets spread away from
            // the center line.
            left.localRotation = Quaternion.Euler(0f, 0f, 15f);
            Transform right = Kit.Point(ship, "Fire Point Right", 0.3f, 0.75f);
            right.localRotation = Quaternion.Euler(0f, 0f, -15f);
            GameObject[] bullets = PlayerProjectiles();
            player.weapons = new PlayerController.Weapon[WeaponNames.Length];
            for (int i = 0; i < WeaponNames.Length; i++)
            {
                // Only the Scatter fires from three points, in the order left, front, right; every
                // other weapon fires from the front point alone.
                player.weapons[i] = new PlayerController.Weapon
                {
                    name = WeaponNames[i],
                    projectile = bullets[i],
                    fireRate = WeaponFireRates[i],
                    firePoints = i == Explosive ? new[] { left, front, right } : new[] { front },
                };
            }

            TrailSpawner trail = Kit.Add<TrailSpawner>(ship);
            trail.prefab = TrailPiece();
            trail.startTimeBetweenSpawns = 0.05f;
            // The two trail points sit behind the ship at y = -0.4, 0.2 either side of the center.
            trail.spawnpoints = new[] { Kit.Point(ship, "Trail Point Left", -0.2f, -0.4f), Kit.Point(ship, "Trail Point Right", 0.2f, -0.4f) };
            // The child's name is fixed: Hud finds it with transform.Find("Ability Use Effect").
            Kit.Add<ParticleSystem>(Kit.Obj("Ability Use Effect", ship)).gameObject.layer = EffectLayer;
        }

        void BuildCamera()
        {
            GameObject cam = Kit.Obj("Main Camera");
            cam.tag = "MainCamera";
            // An orthographic size of 7 shows 14 units of height, less than the 19 between the
            // arena's top and bottom walls.
            Kit.Add<Camera>(cam).orthographicSize = 7f;
            CameraController controller = Kit.Add<CameraController>(cam);
            controller.camAnim = Kit.Add<Animator>(cam);
        }

        void Hud()
        {
            hud = Kit.Canvas("Player HUD");
            hudGroup = Kit.Add<CanvasGroup>(hud);
            playerHud = Kit.Add<PlayerHud>(hud);
            PlayerHud h = playerHud;
            h.waveStartSound = Kit.Audio("Wave Start Sound", hud);
            h.waveCompleteSound = Kit.Audio("Wave Complete Sound", hud);
            h.abilityActivateSound = Kit.Audio("Ability Activate Sound", hud);
            h.abilityDeactivateSound = Kit.Audio("Ability Deactivate Sound", hud);
            h.xpMultiplierUpSound = Kit.Audio("XP Multiplier Up Sound", hud);
            h.xpMultiplierDownSound = Kit.Audio("XP Multiplier Down Sound", hud);

            h.abilitySymbols = new Sprite[abilityCount];
            // The sprites are named "Ability Symbol 0" up to "Ability Symbol " + (abilityCount -
            // 1).
            for (int i = 0; i < abilityCount; i++) h.abilitySymbols[i] = Kit.Sprite("Ability Symbol " + i);
            h.weaponSymbols = new Sprite[WeaponNames.Length];
            for (int i = 0; i < WeaponNames.Length; i++) h.weaponSymbols[i] = Kit.Sprite(WeaponNames[i] + " Symbol");

            h.healthBar = Kit.Image("Health Bar", hud);
            h.healthBarPercentageFront = Kit.Text("Health Percentage", h.healthBar.gameObject);
            h.healthBarPercentageBack = Kit.Text("Health Percentage Shadow", h.healthBar.gameObject);
            h.newWaveText = Kit.Text("New Wave Text", hud);
            Kit.Add<Animator>(h.newWaveText.gameObject);
            h.waveCompleteText = Kit.Text("Wave Complete Text", hud);
            Kit.Add<Animator>(h.waveCompleteText.gameObject);
            h.nextWaveRefresh = Kit.Image("Next Wave Bar", hud);
            h.crystals = Kit.Text("Crystals", hud);
            h.crystalAmountAnimator = Kit.Add<Animator>(h.crystals.gameObject);
            h.xpBar = Kit.Image("XP Bar", hud);
            h.xpBar.fillAmount = 0f;
            h.xpAnimator = Kit.Add<Animator>(h.xpBar.gameObject);
            h.playerLevel = Kit.Text("Level", hud);
            h.levelAnimator = Kit.Add<Animator>(h.playerLevel.gameObject);
            h.maxLevelGraphic = Hidden(Kit.Image("Max Level Graphic", hud).gameObject);
            h.goldAmount = Kit.Text("Gold", hud);
            h.goldAnimator = Kit.Add<Animator>(h.goldAmount.gameObject);

            weaponSwitch = Kit.Button("Weapon Switch Button", hud, h.SwitchWeapon);
            h.weaponSwitchButton = weaponSwitch.gameObject;
            h.currentWeaponSymbol = Kit.Image("Current Weapon Symbol", weaponSwitch.gameObject);

            powerBar = Kit.Obj("Power Bar", hud);
            h.powerBar = Kit.Add<Image>(powerBar);
            h.powerBar.sprite = Kit.Sprite("Power Bar");
            h.powerBar.fillAmount = 0f;
            h.powerBarAnimator = Kit.Add<Animator>(powerBar);
            h.powerBarFullGlow = Hidden(Kit.Image("Power Bar Full Glow", powerBar).gameObject);

            abilityButton = Kit.Button("Ability Button", hud, h.SpecialAbility);
            // The ability button starts disabled.
            abilityButton.interactable = false;
            h.abilityButton = abilityButton;
            h.abilitySymbol = Kit.Image("Ability Symbol", abilityButton.gameObject);
            // If the child were renamed, Find would return null and this line would throw.
            h.abilityUseEffect = player.transform.Find("Ability Use Effect").GetComponent<ParticleSystem>();
            h.playerSprite = player.GetComponent<SpriteRenderer>();
            h.abilityActiveC = new Color(1f, 0.9f, 0.4f);
            h.abilityInactiveC = Color.white;

            // Starts at "x1", the first of the five multiplier colours set below.
            h.xpMultiplier = Kit.Text("XP Multiplier", hud, "x1");
            h.xpMultiplierAnimator = Kit.Add<Animator>(h.xpMultiplier.gameObject);
            h.xpMultiplierImages = new[] { Kit.Image("XP Multiplier Frame", hud), Kit.Image("XP Multiplier Glow", hud) };
            h.killStreak = Kit.Obj("Kill Streak", hud);
            h.killStreakAnimator = Kit.Add<Animator>(h.killStreak);
            h.killStreakText = Kit.Text("Kill Streak Text", h.killStreak);
            h.xpMultiplierOne = Color.white;
            h.xpMultiplierTwo = new Color(0.4f, 1f, 0.4f);
            h.xpMultiplierThree = new Color(0.3f, 0.6f, 1f);
            h.xpMultiplierFour = new Color(0.8f, 0.4f, 1f);
            h.xpMultiplierFive = new Color(1f, 0.7f, 0.1f);
        }

        void Controls()
        {
            moveStick = Stick("Move Joystick");
            fireStick = Stick("Fire Joystick");
            // The same two sticks feed both the ship's input and ControlSetup, which moves them
            // between layouts.
            player.moveStick = moveStick;
            player.fireStick = fireStick;

            ControlSetup c = controlSetup;
            c.moveStick = moveStick.transform;
            c.fireStick = fireStick.transform;
            c.weaponSwitch = weaponSwitch.transform;
            c.specialAbility = abilityButton.transform;
            c.specialAbilityBar = powerBar.transform;
            // The layout markers are children of the HUD, so they share its canvas coordinates.
            GameObject modes = Kit.Obj("Control Layouts", hud);
            // Layout 0: move stick left, fire stick right; the next layout mirrors it; more layouts
            // move the sticks up and make them smaller.
            c.moveStickModes = Modes(modes, "Move Stick", -700f, -300f, 1f);
            c.fireStickModes = Modes(modes, "Fire Stick", 700f, -300f, 1f);
            c.weaponSwitchModes = Modes(modes, "Weapon Switch", 750f, 150f, 0f);
            c.specialAbilityModes = Modes(modes, "Special Ability", 500f, -80f, 0f);
            c.specialAbilityBarModes = Modes(modes, "Special Ability Bar", 0f, -470f, 0f);
        }

        FixedJoystick Stick(string name)
        {
            GameObject stick = Kit.Obj(name, hud);
            Kit.Add<Image>(stick).sprite = Kit.Sprite("Joystick Background");
            Kit.Image(name + " Handle", stick);
            return Kit.Add<FixedJoystick>(stick);
        }

        /// <summary>
        /// Builds one marker per layout for a control. The stick offsets come from the caller, and
        /// size 0 turns off the shrinking for buttons and bars.
        /// </summary>
        ControlSetup.ControlMode[] Modes(GameObject parent, string control, float x, float y, float size)
        {
            var modes = new ControlSetup.ControlMode[controlModes];
            for (int i = 0; i < controlModes; i++)
            {
                // Odd layouts mirror x. The move stick, for example, sits at (-700, -300) in
                // layout 1 and at (700, -300) in layout 2.
                float mx = i % 2 == 0 ? x : -x;
                float my = y + 120f * (i / 2);
                // Rises 120 and shrinks by 0.15 for every pair of layouts: layouts 3 and 4 would
                // sit 120 higher at scale 0.85. With the two layouts used here, every scale stays
                // 1.
                float scale = 1f - 0.15f * (i / 2);
                Transform marker = Kit.Obj(control + " Layout " + (i + 1), parent, mx, my).transform;
                // Controls passed size 0 keep Vector3.one in every layout.
                modes[i] = new ControlSetup.ControlMode { transform = marker, size = size > 0f ? Vector3.one * scale : Vector3.one };
            }
            return modes;
        }

        void Pause()
        {
            GameObject canvas = Kit.Canvas("Pause Menu", null, false);
            Kit.Cover(canvas, 1);
            Animator animator = Kit.Add<Animator>(canvas);
            pauseMenu = Kit.Add<PauseMenu>(canvas);
            PauseMenu p = pauseMenu;
            p.animator = animator;
            p.pauseMenuCanvas = canvas.GetComponent<Canvas>();
            p.pauseMenuRaycaster = canvas.GetComponent<GraphicRaycaster>();
            p.sfxAudio = SfxGroup;
            p.musicAudio = MusicGroup;
            Kit.Button("Resume Button", canvas, p.Resume);
            // The tutorial's pause menu offers QuitTutorial in place of QuitToMenu.
            if (tutorial) Kit.Button("Quit Tutorial Button", canvas, p.QuitTutorial);
            else Kit.Button("Quit Button", canvas, p.QuitToMenu);
            p.sfxAudioToggle = Kit.Toggle("SFX Toggle", canvas, false, p.sfxControl);
            p.musicAudioToggle = Kit.Toggle("Music Toggle", canvas, false, p.musicControl);

            // The pause button lives on the HUD canvas, so it shows and hides with the HUD.
            Kit.Button("Pause Button", hud, p.PauseGame);
            // Set here because the HUD's CanvasGroup exists only after Hud has run.
            gameOverMenu.playerHudCanvasGroup = hudGroup;
        }

        void BuildMusic()
        {
            GameObject go = Kit.Obj("Music Manager");
            MusicManager music = Kit.Add<MusicManager>(go);
            music.music = MusicGroup;
            // Three tracks, with clip lengths of 90, 105 and 120.
            music.tracks = new AudioSource[3];
            for (int i = 0; i < music.tracks.Length; i++)
            {
                AudioSource track = Kit.Obj("Stage Track " + (i + 1), go).AddComponent<AudioSource>();
                track.clip = AudioClip.Create("Stage Track " + (i + 1), 90f + 15f * i);
                track.outputAudioMixerGroup = MusicGroup;
                music.tracks[i] = track;
            }
            // One flag per track, kept the same length as tracks.
            music.tracksPlayed = new bool[music.tracks.Length];
        }

        void Abilities()
        {
            AbilityManager abilities = Kit.Add<AbilityManager>(Kit.Obj("Ability Manager"));
            abilities.abilityTimeScales = new float[abilityCount];
            // Abilities beyond the table's seven entries get a time scale of 1, which leaves time
            // unchanged.
            for (int i = 0; i < abilityCount; i++) abilities.abilityTimeScales[i] = i < AbilityTimeScales.Length ? AbilityTimeScales[i] : 1f;
        }

        void Background()
        {
            GameObject background = Kit.Obj("Background");
            TilemapRenderer bg = Kit.Add<TilemapRenderer>(background);
            // A new Material for each scene build.
            bg.sharedMaterial = new Material("Background Material");
            GameObject grid = Kit.Obj("Grid");
            Tilemap tilemap = Kit.Add<Tilemap>(Kit.Obj("Grid Tilemap", grid));
            // Clamped like the medal rows: stages 1 to 4 take their own colour, and the tutorial
            // takes the last one.
            tilemap.color = StageColors[Mathf.Min(number, StageColors.Length) - 1];
            StageColorController colors = Kit.Add<StageColorController>(Kit.Obj("Stage Color Controller"));
            colors.bg = bg;
            colors.grid = tilemap.gameObject;
        }

        void Waves()
        {
            GameObject go = Kit.Obj("Wave Spawner");
            WaveSpawner spawner = Kit.Add<WaveSpawner>(go);
            // Waves start 5 s apart, with 10 health restored between waves.
            spawner.timeBetweenWaves = 5f;
            spawner.replenishHealthBetweenWaves = true;
            spawner.healthGainedBetweenWaves = 10;
            // At most 8 enemies alive at once and 1 s between spawns; wave 16 raises the cap to
            // 12.
            spawner.maxActiveAtOnce = 8;
            spawner.timeBetweenSpawns = 1f;
            // 0.98 is the factor that wave 11 switches on for the time between spawns.
            spawner.wavesBeforeNewCount = 5;
            spawner.spawnTimeMultiplier = 0.98f;

            // The four spawn points sit at (±11, ±7), inside the arena's inner faces at x = ±15
            // and y = ±9.5.
            float[,] points = { { -11f, 7f }, { 11f, 7f }, { -11f, -7f }, { 11f, -7f } };
            spawner.spawnPoints = new Transform[points.GetLength(0)];
            for (int i = 0; i < spawner.spawnPoints.Length; i++)
            {
                GameObject point = Kit.Obj("Spawn Point " + (i + 1), go, points[i, 0], points[i, 1]);
                // On their own layer, with a small trigger of radius 0.3.
                point.layer = SpawnPointLayer;
                CircleCollider2D trigger = Kit.Add<CircleCollider2D>(point);
                trigger.isTrigger = true;
                trigger.radius = 0.3f;
                SpawnerController controller = Kit.Add<SpawnerController>(point);
                controller.spawnEffect = Kit.Add<ParticleSystem>(Kit.Obj("Spawn Point " + (i + 1) + " Effect", point));
                spawner.spawnPoints[i] = point.transform;
            }

            if (tutorial)
            {
                // The tutorial sends its own targets; the spawner is there for the HUD's wave bar
                // and the game-over count.
                spawner.enemyLevels = new[] { new WaveSpawner.EnemyLevel { enemies = new[] { TutorialTarget() } } };
                // Disabled and returned early, so the tutorial builds no enemy levels and no wave
                // list.
                spawner.enabled = false;
                return;
            }

            // Row number - 1, so the number must be 1 to 4 here; the tutorial never reaches this
            // line.
            string[][] levels = EnemyLevels[number - 1];
            spawner.enemyLevels = new WaveSpawner.EnemyLevel[levels.Length];
            for (int i = 0; i < levels.Length; i++)
            {
                var enemies = new GameObject[levels[i].Length];
                // Each name must be known to EnemyPrefabs.Get; the level order follows the table,
                // so level 1 is index 0.
                for (int e = 0; e < enemies.Length; e++) enemies[e] = EnemyPrefabs.Get(levels[i][e]);
                spawner.enemyLevels[i] = new WaveSpawner.EnemyLevel { enemies = enemies };
            }

            var waves = new List<WaveSpawner.Wave>();
            string[] first = FirstWaves[number - 1];
            // Waves 1 to 5 spawn exactly the lists in FirstWaves, numbered from 1.
            for (int w = 0; w < first.Length; w++)
                waves.Add(new WaveSpawner.Wave { controlledWave = new ControlledWave { waveNumber = w + 1 }, spawnList = SpawnLists(first[w]) });
            // Then random waves from growing pools, more at once and faster.
            waves.Add(Settings(6, new ControlledWave { updateEnemyLevel = true, newEnemyLevel = 2, autoChangeEnemyCount = true }));
            // From wave 11 the pool reaches level 3 and the time between spawns starts to use
            // spawnTimeMultiplier.
            waves.Add(Settings(11, new ControlledWave { updateEnemyLevel = true, newEnemyLevel = 3, useMultiplierOnTimeBetweenSpawns = true }));
            // From wave 16, up to 12 enemies can be alive at once instead of 8.
            waves.Add(Settings(16, new ControlledWave { updateMaxEnemyCount = true, newMaxEnemyCount = 12 }));
            // The list is written into WaveSpawner's non-public instance field "waves" by
            // reflection. If that name changed, GetField would return null and this call would
            // throw.
            typeof(WaveSpawner).GetField("waves", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spawner, waves);
        }

        static WaveSpawner.Wave Settings(int wave, ControlledWave settings)
        {
            // Wave entries of this kind only change the spawner's settings. Their spawn list is
            // empty, so between them waves come from the random pools.
            settings.waveNumber = wave;
            settings.onlyUpdateVariables = true;
            return new WaveSpawner.Wave { controlledWave = settings, spawnList = new SpawnList[0] };
        }

        static SpawnList[] SpawnLists(string wave)
        {
            // Parses "Class*count" pairs split by commas: "ShootingEnemy*2,BurstEnemy*2" yields
            // two lists of two enemies each.
            string[] parts = wave.Split(',');
            var lists = new SpawnList[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                string[] pair = parts[i].Split('*');
                // Each part needs a '*' followed by an integer, or the index or int.Parse throws.
                lists[i] = new SpawnList { enemy = EnemyPrefabs.Get(pair[0]), amountToSpawn = int.Parse(pair[1]) };
            }
            return lists;
        }

        void Towers()
        {
            GameObject go = Kit.Obj("Turret Manager");
            TurretManager manager = Kit.Add<TurretManager>(go);
            // The flag tells the manager whether it is running in the tutorial.
            manager.isTutorial = tutorial;

            // Placeholder boxes: the manager swaps each for the equipped tower's box.
            GameObject placeholder = TowerPrefabs.Build()[0];
            // The tutorial gets one box at (4, -3); each stage gets three, at (-6, 4), (6, -4) and
            // (0, -6).
            float[,] spots = tutorial ? new float[,] { { 4f, -3f } } : new float[,] { { -6f, 4f }, { 6f, -4f }, { 0f, -6f } };
            manager.turretBoxes = new TurretBox[spots.GetLength(0)];
            for (int i = 0; i < manager.turretBoxes.Length; i++)
            {
                // Every box is a copy of the first object TowerPrefabs.Build returns, placed at
                // its spot.
                GameObject box = Object.Instantiate(placeholder, new Vector3(spots[i, 0], spots[i, 1], 0f), Quaternion.identity);
                box.name = "Turret Box Placeholder " + (i + 1);
                // The manager keeps each copy's TurretBox, in the order of the spots.
                manager.turretBoxes[i] = box.GetComponent<TurretBox>();
            }

            // The selection sprite and its range marker child start hidden.
            manager.selectSprite = Hidden(Kit.Obj("Turret Select Sprite", go));
            Kit.Add<SpriteRenderer>(manager.selectSprite).sprite = Kit.Sprite("Turret Select");
            GameObject marker = Kit.Obj("Turret Range Marker", manager.selectSprite);
            Kit.Add<SpriteRenderer>(marker).sprite = Kit.Sprite("Turret Range");
            manager.turretRangeMarker = marker.transform;

            manager.turretCanvas = Kit.Canvas("Turret Canvas", go);
            manager.info = Kit.Text("Turret Info", manager.turretCanvas);
            manager.cost = Kit.Text("Turret Cost", manager.turretCanvas);
            Button buy = Kit.Button("Buy Button", manager.turretCanvas, manager.Buy);
            manager.buttonText = Kit.Text("Buy Button Text", buy.gameObject, "$");
            Kit.Button("Cancel Button", manager.turretCanvas, manager.Cancel);
            // Hidden only after its buttons and texts are added, so the canvas starts inactive
            // with all of its children in place.
            Hidden(manager.turretCanvas);
        }

        void Arena()
        {
            GameObject arena = Kit.Obj("Arena");
            // The inner faces are at x = ±15 and y = ±9.5; the walls are 10 thick so that a teleport,
            // which only checks for colliders at its destination, can't land outside them.
            Wall(arena, "Wall Top", 0f, 14.5f, 50f, 10f);
            Wall(arena, "Wall Bottom", 0f, -14.5f, 50f, 10f);
            // The left wall spans x from -25 to -15 and y from -10 to 10. The 50-wide top and
            // bottom walls cover x from -25 to 25, so the corners are closed.
            Wall(arena, "Wall Left", -20f, 0f, 10f, 20f);
            Wall(arena, "Wall Right", 20f, 0f, 10f, 20f);
            // A 2 × 1 pillar at (0, 5), inside the arena.
            Wall(arena, "Pillar", 0f, 5f, 2f, 1f);

            float[,] blocks = { { -5.5f, -5.5f }, { 4f, 2f }, { -8f, 1f }, { 8f, -1f } };
            // The positions are (x, y) rows; each block is named with its 1-based row.
            for (int i = 0; i < blocks.GetLength(0); i++) Block(arena, "Destroyable Block " + (i + 1), blocks[i, 0], blocks[i, 1]);
            float[,] barrels = { { -7f, -5f }, { 7f, 5f }, { -3f, 6f } };
            for (int i = 0; i < barrels.GetLength(0); i++) Barrel(arena, "Explosive Barrel " + (i + 1), barrels[i, 0], barrels[i, 1]);
        }

        static void Wall(GameObject arena, string name, float x, float y, float w, float h)
        {
            GameObject wall = Kit.Obj(name, arena, x, y);
            Kit.Add<SpriteRenderer>(wall).sprite = Kit.Sprite("Wall");
            Kit.Add<BoxCollider2D>(wall).size = new Vector2(w, h);
        }

        /// <summary>A piece of the arena that breaks and comes back: tagged as the code finds it, with its sprite and Animator.</summary>
        static T Breakable<T>(GameObject arena, string tag, string name, float x, float y) where T : MonoBehaviour
        {
            GameObject go = Kit.Obj(name, arena, x, y);
            go.tag = tag;
            // The tag is also the sprite's name, and the code finds these objects by that tag.
            Kit.Add<SpriteRenderer>(go).sprite = Kit.Sprite(tag);
            Kit.Add<Animator>(go);
            return Kit.Add<T>(go);
        }

        static void Block(GameObject arena, string name, float x, float y)
        {
            DestroyableBlock block = Breakable<DestroyableBlock>(arena, "Destroyable Block", name, x, y);
            GameObject go = block.gameObject;
            block.graphics = go.GetComponent<SpriteRenderer>();
            // The collider is added after Breakable, on the same object as the sprite and
            // Animator.
            block.blockCollider = Kit.Add<BoxCollider2D>(go);
            block.breakSound = Kit.Audio(name + " Break Sound", go);
            block.spawnSound = Kit.Audio(name + " Spawn Sound", go);
            block.breakEffect = Kit.Effect("Block Break Effect");
            block.respawnEffect = Kit.Effect("Block Respawn Effect");
            // 150 health. The block returns 30 s after it breaks.
            block.health = 150f;
            block.respawnDelay = 30f;
        }

        static void Barrel(GameObject arena, string name, float x, float y)
        {
            ExplosiveBarrel barrel = Breakable<ExplosiveBarrel>(arena, "Explosive Barrel", name, x, y);
            GameObject go = barrel.gameObject;
            barrel.graphics = go.GetComponent<SpriteRenderer>();
            barrel.barrelCollider = Kit.Add<CircleCollider2D>(go);
            // A barrel has 60 health. It deals 250 damage within a radius of 2 when it explodes,
            // and returns 30 s after it is destroyed.
            barrel.barrelCollider.radius = 0.4f;
            barrel.explodeSound = Kit.Audio(name + " Explode Sound", go);
            barrel.spawnSound = Kit.Audio(name + " Spawn Sound", go);
            barrel.explosionEffect = Kit.Effect("Barrel Explosion Effect");
            barrel.explosionForce = Kit.Effect("Barrel Explosion Force");
            barrel.bigExplosionEffect = Kit.Effect("Big Barrel Explosion Effect");
            barrel.bigExplosionForce = Kit.Effect("Big Barrel Explosion Force");
            barrel.respawnEffect = Kit.Effect("Barrel Respawn Effect");
            barrel.health = 60f;
            barrel.explosionRadius = 2f;
            barrel.explosionDamage = 250f;
            barrel.respawnDelay = 30f;
        }

        void BuildTutorialManager()
        {
            GameObject go = Kit.Obj("Tutorial Manager");
            TutorialManager t = Kit.Add<TutorialManager>(go);
            GameObject hints = Kit.Canvas("Hint HUD");
            t.hintHudCG = Kit.Add<CanvasGroup>(hints);
            t.hintText = Kit.Text("Hint Text", hints);
            t.target = TutorialTarget();
            t.targetSpawnEffect = Kit.Effect("Target Spawn Effect");
            // Three first-target positions: (-4, 4), (0, 4) and (4, 4).
            t.firstTargetPositions = Positions(go, "First Target", new[] { -4f, 4f, 0f, 4f, 4f, 4f });
            // Four positions for the second group, matching the existing comment's count of three,
            // then four, targets before the ability step.
            t.secondTargetPositions = Positions(go, "Second Target", new[] { -6f, 0f, 6f, 0f, -3f, -4f, 3f, -4f });
            t.thirdTargetPositions = Positions(go, "Third Target", new[] { -9f, 5f, -9f, -5f, 9f, -5f, 10f, 2f, -2f, -7f });
            t.fourthTargetPositions = Positions(go, "Fourth Target", new[] { 2f, -5f, 6f, -5f, 6f, -1f, 2f, -1f, 4f, 0f });
            // A plain image over the ability button until the ability step.
            t.specialAbilityButtonBlocker = Kit.Image("Ability Button Blocker", hud).gameObject;
            // The blocker is laid over the ability button's own object.
            Kit.Cover(t.specialAbilityButtonBlocker, 0, abilityButton);

            t.leftJoystickHint = HintMark("Left Joystick Hint");
            t.rightJoystickHint = HintMark("Right Joystick Hint");
            t.weaponSwitchHint = HintMark("Weapon Switch Hint");
            // The hint is already inactive when this component is added, so shown is set before
            // the object is first enabled.
            Kit.Add<HintAnimationEvent>(t.weaponSwitchHint).shown = playerHud.TutorialHudUpdate;
            t.specialAbilityHint = HintMark("Special Ability Hint");
            t.levelAndXpHint = HintMark("Level And XP Hint");
            t.killStreakHint = HintMark("Kill Streak Hint");
            t.xpMultiplierHint = HintMark("XP Multiplier Hint");
            t.powerBarHint = HintMark("Power Bar Hint");
            t.goldHint = HintMark("Gold Hint");
            t.towerCrateHint = HintMark("Tower Crate Hint");
        }

        GameObject HintMark(string name)
        {
            // Every hint is an image on the HUD that starts hidden.
            return Hidden(Kit.Image(name, hud).gameObject);
        }

        static Transform[] Positions(GameObject parent, string name, float[] xy)
        {
            // Reads xy as flat (x, y) pairs, so 10 numbers give five points. An odd last number
            // would be dropped by the integer division.
            var points = new Transform[xy.Length / 2];
            // Named with a 1-based index, for example "Third Target Position 5".
            for (int i = 0; i < points.Length; i++) points[i] = Kit.Obj(name + " Position " + (i + 1), parent, xy[2 * i], xy[2 * i + 1]).transform;
            return points;
        }
    }

    /// <summary>
    /// Deactivates the object and returns it, so it can wrap a creation call in place.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }
}

/// <summary>
/// Stands for the animation event of a tutorial hint, which the stand-in Animator lacks: when
/// TutorialManager shows the hint, its clip calls the HUD.
/// </summary>
public class HintAnimationEvent : MonoBehaviour
{
    /// <summary>
    /// Must be set before the object is first activated, since OnEnable calls it without a null
    /// check.
    /// </summary>
    public UnityAction shown;

    /// <summary>
    /// Runs each time the object becomes active, so the HUD update repeats every time the hint is
    /// shown again.
    /// </summary>
    void OnEnable()
    {
        shown();
    }
}
