/*
 * Builds the main menu scene in code, from the event system and camera to every menu, and wires
 * each button's onClick to its handler on MainMenuControl, StoreControl, ShipSetup and the other
 * menu components. Build calls the builders in a fixed order because they share static state:
 * sound must exist before any Btn call, the raycast blocker from the top bar is handed on to the
 * store, and colorControl gets the tinted images and shaded shadows only after every builder has
 * added to those lists. The data arrays are parallel by index and are copied into the components.
 * Panels start hidden through a disabled Canvas and GraphicRaycaster or a zeroed CanvasGroup, not
 * by deactivation. AnimatorClips watches an Animator each LateUpdate and runs the callbacks
 * registered for a state or bool parameter, which is how the Group and Menu panels fade in and
 * out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The "Main Menu" scene as its Unity scene holds it: the persistent SaveManager and GameManager,
/// the menus (main, stage select, store, hangar, options) with every button wired to its handler,
/// the game's data as the inspector holds it, and the roaming menu enemies. Menus are hidden as the
/// code hides them (Canvas, GraphicRaycaster, CanvasGroup), so every Start runs.
/// </summary>
public static class MainMenuScene
{
    // ---- The game's data, as the inspector holds it. Index i is item i of SaveManager's bit flags. ----
    static readonly string[] WeaponNames = { "爆能枪", "散射枪", "连发枪", "磁轨炮" };
    /// <summary>
    /// Taken from StageScene.WeaponDps(), so the store's info text, SaveManager.weaponsDps and each
    /// hangar WeaponItem all read the same figures.
    /// </summary>
    static readonly int[] WeaponDps = StageScene.WeaponDps();
    /// <summary>
    /// Parallel to WeaponNames: Items reads costs[i] for every name, so this array must be at least
    /// as long as WeaponNames or Items throws IndexOutOfRangeException. Item 0 costs nothing.
    /// </summary>
    static readonly int[] WeaponCosts = { 0, 150, 300, 500 };
    /// <summary>
    /// Parallel to WeaponNames; BuildStore appends each weapon's dps to its entry for the info
    /// button.
    /// </summary>
    static readonly string[] WeaponInfo =
    {
        "稳定的单发射击.", "扇形射出三颗弹丸.", "射速快，射程短.", "单发慢速重弹."
    };
    /// <summary>
    /// Parallel to ShipSpriteNames and ShipCosts. The store items come from this array and the
    /// preview sprites from ShipSpriteNames, so reordering one without the other pairs names with
    /// the wrong art.
    /// </summary>
    static readonly string[] ShipNames = { "利箭", "猎鹰", "毒蛇", "泰坦" };
    // The sprite names of the ships and trails (the art's names), in the order of the names above.
    static readonly string[] ShipSpriteNames = { "Arrow", "Falcon", "Viper", "Titan" };
    /// <summary>
    /// One cost per ship name, read by Items at the same index.
    /// </summary>
    static readonly int[] ShipCosts = { 0, 100, 250, 400 };
    /// <summary>
    /// Parallel to TrailSpriteNames, TrailCosts and TrailLengths.
    /// </summary>
    static readonly string[] TrailNames = { "蓝色", "红色", "绿色", "金色" };
    /// <summary>
    /// Used as the art names of the trail sprites, each prefixed with "Trail ".
    /// </summary>
    static readonly string[] TrailSpriteNames = { "Blue", "Red", "Green", "Gold" };
    /// <summary>
    /// Copied into SaveManager.trailLengths, one entry per trail.
    /// </summary>
    static readonly string[] TrailLengths = { "短", "中", "长", "超长" };
    /// <summary>
    /// One cost per trail name, read by Items at the same index.
    /// </summary>
    static readonly int[] TrailCosts = { 0, 50, 100, 200 };
    /// <summary>
    /// The length of this array sets how many ability items the store gets, how many ability info
    /// buttons it gets and how many ability buttons the hangar gets (seven of each). AbilityCosts
    /// and AbilityInfo must be at least as long.
    /// </summary>
    static readonly string[] AbilityNames = { "轻微减速", "减速", "慢动作", "强力减速", "极限减速", "时间凝滞", "吸血" };
    /// <summary>
    /// One cost per ability, read by Items at the same index.
    /// </summary>
    static readonly int[] AbilityCosts = { 0, 100, 150, 200, 250, 300, 400 };
    /// <summary>
    /// One info text per ability, read by the store's info-button loop at the same index.
    /// </summary>
    static readonly string[] AbilityInfo =
    {
        "一段时间内，整个战场的速度降到 90%.", "一段时间内，整个战场的速度降到 75%.",
        "一段时间内，整个战场的速度降到一半.", "一段时间内，整个战场的速度降到 40%.", "一段时间内，整个战场的速度降到 30%.",
        "一段时间内，整个战场的速度降到 20%.", "持续期间，每次击杀都能回血."
    };
    /// <summary>
    /// Indexed by the tower's position in TowerPrefabs.DisplayNames. There are three entries, so
    /// Items throws if DisplayNames ever has more.
    /// </summary>
    static readonly int[] TowerCosts = { 0, 100, 250 };
    /// <summary>
    /// One info text per tower, read at the tower's DisplayNames index.
    /// </summary>
    static readonly string[] TowerInfo =
    {
        "射速快，放在哪里都好用.", "慢速火箭弹，专炸成群的敌人.", "激光熔化一切靠近的敌人."
    };
    /// <summary>
    /// Its length sets how many layout images and control mode buttons BuildOptions creates.
    /// </summary>
    static readonly string[] ControlModeNames = { "经典", "左右互换" };
    /// <summary>
    /// Read at s - 1 for stages 1 to 4, so it needs four entries.
    /// </summary>
    static readonly int[] StageLevelRequired = { 0, 0, 0, 5 };
    /// <summary>
    /// One music track per entry; each value is the length of that track's clip in seconds.
    /// </summary>
    static readonly float[] TrackSeconds = { 3f, 4f, 5f };

    // Skill trees: index, cost, starter, parents (by index), description.
    static readonly (int index, int cost, bool starter, int[] parents, string info)[] OffensiveSkills =
    {
        (1, 1, true, new int[0], "特殊能力持续时间延长25%."),
        (2, 1, true, new int[0], "油桶爆炸范围和伤害提升25%."),
        (7, 1, true, new int[0], "射击有2.5%几率击晕敌人."),
        (5, 2, false, new[] { 2 }, "油桶重生速度翻倍."),
        (10, 2, false, new[] { 7 }, "射击有5%几率击晕敌人."),
        (11, 2, false, new[] { 1 }, "射击可以穿透敌人的护盾."),
        (12, 3, false, new[] { 10, 11 }, "子弹更重，飞行速度翻倍."),
    };
    /// <summary>
    /// The parents hold skill index values from the same tree, not array positions. SkillTree
    /// resolves them through a dictionary, so a parent index missing from the tree throws
    /// KeyNotFoundException. Example: node 11 lists parents 5 and 8, so it gets two arrows (5-11
    /// and 8-11), and nodes 5 and 8 each list 11 among their children.
    /// </summary>
    static readonly (int index, int cost, bool starter, int[] parents, string info)[] DefensiveSkills =
    {
        (2, 1, true, new int[0], "炮塔射程和爆炸范围 +20%."),
        (3, 1, true, new int[0], "炮塔价格降低20%."),
        (4, 1, true, new int[0], "撞向你的敌人会伤到自己."),
        (5, 2, false, new[] { 2 }, "炮塔射程和爆炸范围 +50%."),
        (8, 2, false, new[] { 3 }, "炮塔伤害 +25%."),
        (6, 2, false, new[] { 3, 4 }, "炮塔射速 +25%."),
        (11, 3, false, new[] { 5, 8 }, "炮塔子弹更重，飞行速度翻倍."),
    };

    /// <summary>
    /// Set in Build before the first Btn call. Btn reads sound.ButtonClickSound, so any builder
    /// that runs before it is set would throw NullReferenceException.
    /// </summary>
    static SoundPlayer sound;
    /// <summary>
    /// Created in BuildBackground; given its images and shadows at the end of Build.
    /// </summary>
    static MainMenuColorControl colorControl;
    /// <summary>
    /// Images and shadows that the builders collect for colorControl to recolor.
    /// </summary>
    static List<Image> tinted;
    static List<Shadow> shaded;

    /// <summary>
    /// The order of the calls below matters. BuildTopBar sets menu.raycastBlocker before BuildStore
    /// reads it, and the lists are turned into arrays only after the last builder has added to
    /// them.
    /// </summary>
    public static void Build()
    {
        // New lists on every call, so a second Build does not carry over images and shadows from
        // an earlier scene.
        tinted = new List<Image>();
        shaded = new List<Shadow>();

        // The EventSystem routes touches and clicks to the UI buttons and toggles built below.
        Kit.Add<EventSystem>(Kit.Obj("EventSystem"));
        GameObject camera = Kit.Obj("Main Camera");
        camera.tag = "MainCamera";
        // At z = -10 the camera looks along +z at the sprites on the z = 0 plane.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        // An orthographic size of 5 shows 10 world units of height.
        Kit.Add<Camera>(camera).orthographicSize = 5f;

        // The save manager is built first among the managers. It also receives the tower data and
        // names that the store and hangar use.
        BuildSaveManager();
        Kit.Add<GameManager>(Kit.Obj("Game Manager"));

        // A single mixer with two groups. The groups go to the menu's audio settings and the mixer
        // itself goes to the scene fader.
        var mixer = new AudioMixer("Main Mixer");
        var sfxGroup = new AudioMixerGroup(mixer, "SFX");
        var musicGroup = new AudioMixerGroup(mixer, "Music");

        BuildBackground();
        // Must come before any Btn call, because every button adds sound.ButtonClickSound as its
        // first listener.
        sound = Kit.Add<SoundPlayer>(Kit.Obj("Sound Player"));
        Kit.Add<DevKit>(Kit.Obj("Dev Kit"));
        BuildMusic(musicGroup);

        // Menu control comes first among the menus: its Start loads the save before the store and
        // the hangar write the free items into it.
        var menu = Kit.Add<MainMenuControl>(Kit.Obj("Menu Control"));
        // The SFX and music toggles in the top bar act through the menu, which holds these two
        // groups.
        menu.sfxAudio = sfxGroup;
        menu.musicAudio = musicGroup;

        // The LevelSelector is returned so that the options, intro and stage select lambdas can
        // capture it.
        LevelSelector selector = BuildFader(mixer);
        // Runs before BuildStore because it creates menu.raycastBlocker, which the store copies;
        // run later, the store would get null.
        BuildTopBar(menu);
        BuildMainMenu(menu);
        BuildOptions(menu, selector);
        BuildIntro(selector);
        BuildInfoPanel();
        BuildStageSelect(menu, selector);
        StoreControl store = BuildStore(menu);
        BuildShipSetup(menu);
        // Assigned only after BuildStore has returned the component.
        menu.storeControl = store;
        BuildMenuEnemies();

        // These arrays copy the lists as they stand now, so an image added after this line is
        // never recolored.
        colorControl.imagesToChange = tinted.ToArray();
        colorControl.shadowsToChange = shaded.ToArray();
    }

    // ---------------------------------------------------------------- persistent managers

    static void BuildSaveManager()
    {
        // A single object holds the SaveManager and all of its audio sources as children.
        GameObject go = Kit.Obj("Save Manager");
        var save = Kit.Add<SaveManager>(go);
        // Unlike the next three sounds, this one is not muted.
        save.levelUpSound = Kit.Audio("Level Up Sound", go);
        // These three start muted; SaveManager unmutes them 0.25 s after loading.
        save.buttonClickSound = Muted(Kit.Audio("Button Click Sound", go));
        save.equipSound = Muted(Kit.Audio("Equip Sound", go));
        save.equipSound2 = Muted(Kit.Audio("Equip Sound 2", go));
        save.buySound = Kit.Audio("Buy Sound", go);
        save.skillUnlockSound = Kit.Audio("Skill Unlock Sound", go);
        save.skillSellSound = Kit.Audio("Skill Sell Sound", go);
        // ToArray gives SaveManager its own copy, so changes to it do not reach the static data
        // arrays.
        save.weaponsDps = WeaponDps.ToArray();
        save.abilityNames = AbilityNames.ToArray();
        // Uses the same DisplayNames order as the store's tower items and the hangar's tower
        // buttons.
        save.towerNames = TowerPrefabs.DisplayNames.ToArray();
        // SaveManager gets the tower prefabs that TowerPrefabs.Build returns.
        save.towers = TowerPrefabs.Build();
        // One length label per trail, in TrailNames order.
        save.trailLengths = TrailLengths.ToArray();
    }

    /// <summary>
    /// Returns the same source so the call can wrap Kit.Audio inline.
    /// </summary>
    static AudioSource Muted(AudioSource source)
    {
        source.mute = true;
        return source;
    }

    // ---------------------------------------------------------------- world: background, music, enemies

    static void BuildBackground()
    {
        // The Tilemap's tint and the grid object both go to the color control.
        GameObject grid = Kit.Obj("Grid");
        Kit.Add<Tilemap>(grid).color = new Color(0.2f, 0.6f, 1f, 1f);
        // The background renderer is a TilemapRenderer with its own named material. The color
        // control gets it as bg.
        GameObject background = Kit.Obj("Background");
        var renderer = Kit.Add<TilemapRenderer>(background);
        renderer.sharedMaterial = new Material("Background");
        // Stored in the static field so that Build can give it the collected images and shadows at
        // the end.
        colorControl = Kit.Add<MainMenuColorControl>(Kit.Obj("Color Control"));
        colorControl.bg = renderer;
        colorControl.grid = grid;

        // Two bodies. i = 0 puts Planet at (-12, 3) turning at speed 6; i = 1 puts Moon at (13,
        // -3) turning at speed 10.
        string[] planets = { "Planet", "Moon" };
        for (int i = 0; i < planets.Length; i++)
        {
            // The position is chosen by index: x -12 or 13, y 3 or -3.
            GameObject planet = Kit.Obj(planets[i], null, i == 0 ? -12f : 13f, i == 0 ? 3f : -3f);
            Kit.Add<SpriteRenderer>(planet).sprite = Kit.Sprite(planets[i]);
            var rotator = Kit.Add<Rotator>(planet);
            rotator.speed = 6f + 4f * i;
            // The Rotator gets a speed and randomiseDirection set to true.
            rotator.randomiseDirection = true;
        }
    }

    /// <summary>
    /// Builds one AudioSource per TrackSeconds entry, each routed to the music group, with
    /// tracksPlayed as a parallel array of flags.
    /// </summary>
    static void BuildMusic(AudioMixerGroup musicGroup)
    {
        GameObject go = Kit.Obj("Music Manager");
        var music = Kit.Add<MusicManager>(go);
        music.music = musicGroup;
        // Sized from TrackSeconds, so adding a length adds a track.
        music.tracks = new AudioSource[TrackSeconds.Length];
        for (int i = 0; i < TrackSeconds.Length; i++)
        {
            AudioSource track = Kit.Audio("Track " + (i + 1), go);
            // Replaces the clip that Kit.Audio made with one of the given length. Track 1 lasts 3
            // s, track 2 lasts 4 s and track 3 lasts 5 s.
            track.clip = AudioClip.Create("Track " + (i + 1), TrackSeconds[i]);
            track.outputAudioMixerGroup = musicGroup;
            music.tracks[i] = track;
        }
        // Same length as tracks; all entries start false.
        music.tracksPlayed = new bool[TrackSeconds.Length];
    }

    /// <summary>
    /// Three roaming enemies, one of each kind. Each one's behaviour script takes the Rigidbody2D,
    /// EnemyControl and "Ray Pos" child that MenuEnemy created.
    /// </summary>
    static void BuildMenuEnemies()
    {
        // Kind 0 starts at (-8, 2).
        GameObject roamer = MenuEnemy(0, -8f, 2f);
        var mm0 = roamer.AddComponent<MMEnemy0>();
        mm0.moveForce = 3f;
        // GetComponent finds the Rigidbody2D that MenuEnemy added.
        mm0.rb = roamer.GetComponent<Rigidbody2D>();
        // Find matches the child's exact name. Renaming the child in MenuEnemy leaves rayPos null.
        mm0.rayPos = roamer.transform.Find("Ray Pos");

        // Kind 1 starts at (8, -2).
        GameObject shooter = MenuEnemy(1, 8f, -2f);
        var mm1 = shooter.AddComponent<MMEnemy1>();
        mm1.moveForce = 3f;
        mm1.fireDistance = 8f;
        mm1.rb = shooter.GetComponent<Rigidbody2D>();
        // The EnemyControl that MenuEnemy already set as a menu enemy.
        mm1.enemyControl = shooter.GetComponent<EnemyControl>();
        mm1.rayPos = shooter.transform.Find("Ray Pos");
        // On the layer that the menu enemies' rays look through.
        mm1.projectile = EnemyPrefabs.Projectile("Enemy Projectile", 8f, 20f, lifetime: 3f, layer: StageScene.EnemyLayer);
        // Two fire points 0.25 units either side of the ship's centre line and 0.7 units ahead of
        // it.
        mm1.firePoints = new[] { Kit.Obj("Fire Point L", shooter, -0.25f, 0.7f).transform, Kit.Obj("Fire Point R", shooter, 0.25f, 0.7f).transform };
        mm1.shootSound = Kit.Audio("Shoot Sound", shooter);

        // Kind 2 starts at (0, 3.5).
        GameObject charger = MenuEnemy(2, 0f, 3.5f);
        var mm2 = charger.AddComponent<MMEnemy2>();
        mm2.moveForce = 3f;
        mm2.chargeForce = 8f;
        mm2.rb = charger.GetComponent<Rigidbody2D>();
        mm2.enemyControl = charger.GetComponent<EnemyControl>();
        mm2.rayPos = charger.transform.Find("Ray Pos");
        // Two boosters behind the ship, at local x ±0.2 and y -0.5.
        mm2.boosters = new[] { Kit.Add<ParticleSystem>(Kit.Obj("Booster L", charger, -0.2f, -0.5f)), Kit.Add<ParticleSystem>(Kit.Obj("Booster R", charger, 0.2f, -0.5f)) };
        mm2.chargeSound = Kit.Audio("Charge Sound", charger);
    }

    /// <summary>A roaming ship: body, collider, EnemyControl set as a menu enemy, and the ray point ahead of it.</summary>
    static GameObject MenuEnemy(int kind, float x, float y)
    {
        // The index goes into both the object name and the sprite name, e.g. "Menu Enemy 2".
        GameObject go = Kit.Obj("Menu Enemy " + kind, null, x, y);
        // Tagged "Enemy" like stage enemies.
        go.tag = "Enemy";
        Kit.Add<SpriteRenderer>(go).sprite = Kit.Sprite("Menu Enemy " + kind);
        var body = Kit.Add<Rigidbody2D>(go);
        body.gravityScale = 0f;
        body.drag = 1f; // linear drag, so the ships turn toward their targets instead of drifting off
        // A round collider of radius 0.4 units.
        Kit.Add<CircleCollider2D>(go).radius = 0.4f;
        Kit.Add<Animator>(go);
        var control = Kit.Add<EnemyControl>(go);
        // EnemyControl is flagged as a menu enemy; its bullet damage is set to 10.
        control.isMainMenuEnemy = true;
        control.bulletDamage = 10f;
        // The ray point is 0.6 units along local +y, ahead of the ship's nose. The menu enemy
        // scripts look it up by this name.
        Kit.Obj("Ray Pos", go, 0f, 0.6f);
        return go;
    }

    // ---------------------------------------------------------------- top bar, main menu, settings

    static LevelSelector BuildFader(AudioMixer mixer)
    {
        // The fader gets loadingMainMenu set to false.
        SceneFader fader = Kit.Fader(mixer, false);
        // Kept on its own object. Its fader field links it to the fade canvas.
        var selector = Kit.Add<LevelSelector>(Kit.Obj("Level Selector"));
        selector.fader = fader;
        return selector;
    }

    static void BuildTopBar(MainMenuControl menu)
    {
        // The top bar shows the XP bar, level, crystals and the Ship Setup and Settings buttons.
        GameObject top = Kit.Canvas("Top Bar");
        menu.xpBar = Kit.Image("XP Bar", top);
        menu.playerLevel = Kit.Text("Level", top);
        menu.crystalsText = Kit.Text("Crystals", top);
        // Both shadows go into the shaded list so that the color control recolors them.
        shaded.Add(Kit.Add<Shadow>(menu.playerLevel.gameObject));
        shaded.Add(Kit.Add<Shadow>(menu.crystalsText.gameObject));
        // Kept as a GameObject and deactivated here; the menu code decides when to show it.
        menu.maxLevelGraphic = Kit.Image("Max Level", top).gameObject;
        menu.maxLevelGraphic.SetActive(false);
        // The menu keeps this button as a field as well as its handler.
        menu.shipSetupButton = Btn("Ship Setup", top, menu.ShipSetup);
        Btn("Settings", top, menu.SettingsToggle);

        // A full-screen touch blocker drawn at sorting order 2, above the order-0 and order-1
        // canvases. It starts inactive and is shared with the store.
        GameObject blocker = Kit.Canvas("Raycast Blocker");
        Kit.Cover(Kit.Image("Blocker", blocker).gameObject, 2);
        blocker.SetActive(false);
        menu.raycastBlocker = blocker;

        // The sound panel that the Settings button slides in and out.
        GameObject settings = Group("Settings Canvas", null, "Settings Load", "Settings Fade");
        // The Group starts hidden; its "Settings Load" and "Settings Fade" states show and hide
        // it.
        menu.settingsCanvas = settings;
        // Kit.Toggle sets isOn to false before it adds this listener, so building the toggle does
        // not call the handler.
        menu.sfxAudioToggle = Tog("SFX Toggle", settings, menu.sfxControl);
        menu.musicAudioToggle = Tog("Music Toggle", settings, menu.musicControl);
    }

    /// <summary>
    /// The main menu canvas starts shown and gets an Animator, a tinted panel, three main buttons,
    /// a hint and the current ship preview.
    /// </summary>
    static void BuildMainMenu(MainMenuControl menu)
    {
        GameObject canvas = Kit.Canvas("Main Menu Canvas");
        Kit.Add<Animator>(canvas);
        menu.mainMenu = canvas;
        // The panel image is recolored along with the others in the tinted list.
        tinted.Add(Kit.Image("Main Menu Panel", canvas));
        // Each button runs the click sound, then its menu handler. Its RegularButtonSCC gets a new
        // Shadow on the same object.
        foreach (Button b in new[] { Btn("Play", canvas, menu.Play), Btn("Store", canvas, menu.Store), Btn("Options", canvas, menu.Options) })
            Kit.Add<RegularButtonSCC>(b.gameObject).buttonShadow = Kit.Add<Shadow>(b.gameObject);
        Hint("Play Hint", canvas, "点击开始，选择关卡.");

        // Gets the same cached sprite arrays as the hangar, so the preview's sprite indexes line
        // up with ShipSetup's.
        var current = Kit.Add<MainMenuCurrentShip>(Kit.Obj("Current Ship", canvas));
        current.ship = Kit.Image("Ship Preview", current.gameObject);
        current.rightTrail = Kit.Image("Right Trail", current.gameObject);
        current.leftTrail = Kit.Image("Left Trail", current.gameObject);
        current.ships = ShipSprites;
        current.trails = TrailSprites;
    }

    /// <summary>
    /// Lazily built caches. Build does not clear them, so a second Build reuses the same sprites.
    /// </summary>
    static Sprite[] shipSprites, trailSprites;
    /// <summary>
    /// The ship sprites are named "Ship " plus the art name, in ShipSpriteNames order.
    /// </summary>
    static Sprite[] ShipSprites { get { return shipSprites ?? (shipSprites = ShipSpriteNames.Select(n => Kit.Sprite("Ship " + n)).ToArray()); } }
    /// <summary>
    /// The trail sprites are named "Trail " plus the art name, in TrailSpriteNames order.
    /// </summary>
    static Sprite[] TrailSprites { get { return trailSprites ?? (trailSprites = TrailSpriteNames.Select(n => Kit.Sprite("Trail " + n)).ToArray()); } }

    /// <summary>A hint that HintObject shows while hints are on: the holder is a child so the HintObject keeps running.</summary>
    static void Hint(string name, GameObject parent, string text)
    {
        // The HintObject is on the outer object and the text is its child, which becomes
        // hintHolder.
        var hint = Kit.Add<HintObject>(Kit.Obj(name, parent));
        hint.hintHolder = Kit.Text(name + " Text", hint.gameObject, text).gameObject;
    }

    // ---------------------------------------------------------------- options

    static void BuildOptions(MainMenuControl menu, LevelSelector selector)
    {
        // The options panel starts hidden; "Options Menu Load" and "Options Menu Fade" show and
        // hide it.
        GameObject options = Group("Options Canvas", null, "Options Menu Load", "Options Menu Fade");
        menu.optionsMenu = options;
        // A sortingOrder of 0 leaves the options canvas's sorting as it is. Only the cover image
        // is added, which takes touches.
        Kit.Cover(options);
        Btn("Options Back", options, menu.BTMFOptions);
        // Starts the same scene as the intro's tutorial button.
        Btn("Tutorial", options, () => selector.Select("Tutorial Stage"));

        // A button with only the click sound for now. The QualityToggle handler is added once the
        // component exists.
        Button qualityButton = Btn("Quality", options);
        var quality = Kit.Add<QualityToggle>(qualityButton.gameObject);
        quality.quality = Kit.Text("Quality Text", quality.gameObject);
        (quality.circle, quality.on, quality.off) = Switch("Quality", quality.gameObject);
        // Added after the click sound, so the click plays first.
        qualityButton.onClick.AddListener(quality.ToggleQuality);

        Button fpsButton = Btn("Power Saving", options);
        var fps = Kit.Add<FpsToggle>(fpsButton.gameObject);
        // The FpsToggle text starts with a fixed label.
        fps.fps = Kit.Text("Power Saving Text", fps.gameObject, "节能 关");
        (fps.circle, fps.on, fps.off) = Switch("Power Saving", fps.gameObject);
        // Added after the click sound, so the click plays first.
        fpsButton.onClick.AddListener(fps.ToggleFramerate);

        Button hintsButton = Btn("Hints", options);
        var hints = Kit.Add<HintsToggle>(hintsButton.gameObject);
        hints.hintsText = Kit.Text("Hints Text", hints.gameObject);
        (hints.circle, hints.on, hints.off) = Switch("Hints", hints.gameObject);
        // Added after the click sound, so the click plays first.
        hintsButton.onClick.AddListener(hints.ToggleHints);

        // Control layouts
        var optionsMenu = Kit.Add<OptionsMenu>(options);
        // A nested Group inside the options canvas, hidden until "Controls Setup Load" plays.
        GameObject controls = Group("Control Setup", options, "Controls Setup Load", "Control Setup Fade");
        // OptionsMenu gets the nested group's CanvasGroup, which Group created.
        optionsMenu.controlSetup = controls.GetComponent<CanvasGroup>();
        optionsMenu.controlModeNames = ControlModeNames.ToArray();
        optionsMenu.controlModeName = Kit.Text("Control Mode Name", controls);
        // Parallel to controlModeNames, one layout image per mode.
        optionsMenu.controlModes = new GameObject[ControlModeNames.Length];
        for (int i = 0; i < ControlModeNames.Length; i++)
        {
            int mode = i;
            // Layout i's image goes at index i, so controlIndex = i picks the matching layout.
            optionsMenu.controlModes[i] = Kit.Image("Layout " + (i + 1), controls).gameObject;
            Button b = Btn("Control Mode " + (i + 1), controls);
            Kit.Add<ParticleSystem>(b.gameObject);
            var panelButton = Kit.Add<ControlPanelButton>(b.gameObject);
            // The button's mode, equal to its index in ControlModeNames.
            panelButton.controlIndex = mode;
            panelButton.optionsMenu = optionsMenu;
            // The mark starts at alpha 0, since Check sets that.
            panelButton.circleCheck = Check("Control Mode " + (i + 1) + " Check", b.gameObject);
            // A click runs the click sound, then SetControlMode, then PlayEffects.
            b.onClick.AddListener(panelButton.SetControlMode);
            b.onClick.AddListener(panelButton.PlayEffects);
        }
        // The options button and the back button inside the panel call the same toggle.
        Btn("Controls", options, optionsMenu.ToggleControls);
        Btn("Controls Back", controls, optionsMenu.ToggleControls);

        // Credits
        GameObject creditsPanel = Kit.Canvas("Credits Panel", options);
        // CreditsUI lives on the panel it shows.
        var credits = Kit.Add<CreditsUI>(creditsPanel);
        // GetComponentInParent finds the panel's own Canvas. Order 1 draws it above the options
        // canvas, which stays at order 0.
        Kit.Cover(creditsPanel, 1);
        // Hidden returns the same group, now with alpha 0 and no input.
        credits.canvasGroup = Hidden(Kit.Add<CanvasGroup>(creditsPanel));
        Kit.Text("Credits Text", creditsPanel, "由一个小团队制作. 感谢游玩!");
        // The opening button is on the options canvas, and the back button is inside the credits
        // panel.
        Btn("Credits", options, credits.LoadCredits);
        Btn("Credits Back", creditsPanel, credits.BackToOptions);

        // Clear save
        GameObject clearPanel = Kit.Canvas("Clear Save Panel", options);
        // ClearSavePanel lives on the panel it shows.
        var clear = Kit.Add<ClearSavePanel>(clearPanel);
        // Like the credits, drawn at order 1 over the options.
        Kit.Cover(clearPanel, 1);
        // Starts with alpha 0 and ignores touches.
        clear.canvasGroup = Hidden(Kit.Add<CanvasGroup>(clearPanel));
        Kit.Text("Clear Save Question", clearPanel, "确定删除所有进度吗?");
        // The question is not shown until ShowPanel is called; confirm and cancel are inside the
        // panel.
        Btn("Clear Save", options, clear.ShowPanel);
        Btn("Clear Save Confirm", clearPanel, clear.ClearSaveConfirm);
        Btn("Clear Save Cancel", clearPanel, clear.ClearSaveCancel);
    }

    /// <summary>The knob of an on/off switch and its two resting places.</summary>
    static (Transform circle, Transform on, Transform off) Switch(string name, GameObject parent)
    {
        // The knob's two end points are 0.5 units either side of the switch centre.
        Transform on = Kit.Obj(name + " On", parent, 0.5f, 0f).transform;
        Transform off = Kit.Obj(name + " Off", parent, -0.5f, 0f).transform;
        // The knob starts at the centre, between the two points; the toggle component moves it.
        Transform circle = Kit.Image(name + " Knob", parent).transform;
        return (circle, on, off);
    }

    /// <summary>A check mark whose CanvasGroup alpha the code sets.</summary>
    static CanvasGroup Check(string name, GameObject parent)
    {
        // The mark is an image whose new CanvasGroup starts at alpha 0.
        GameObject go = Kit.Image(name, parent).gameObject;
        var group = Kit.Add<CanvasGroup>(go);
        group.alpha = 0f;
        return group;
    }

    // ---------------------------------------------------------------- intro and info panel

    static void BuildIntro(LevelSelector selector)
    {
        // The intro canvas is built shown, with IntroTutorialCanvas on it.
        GameObject canvas = Kit.Canvas("Intro Canvas");
        var intro = Kit.Add<IntroTutorialCanvas>(canvas);
        Kit.Text("Intro Text", canvas, "欢迎你，飞行员! 要先玩一遍教程吗?");
        // The same Select call as the Tutorial button in the options.
        Btn("Intro Tutorial", canvas, () => selector.Select("Tutorial Stage"));
        // The "No" button calls the intro's No handler.
        Btn("Intro No", canvas, intro.No);
    }

    static void BuildInfoPanel()
    {
        // A Group panel that starts hidden and fades with "Info Canvas Load" and "Info Canvas
        // Fade".
        GameObject canvas = Group("Info Canvas", null, "Info Canvas Load", "Info Canvas Fade");
        var info = Kit.Add<InfoPanelController>(canvas);
        // Drawn at order 1, above the order-0 store canvases whose info buttons open it.
        Kit.Cover(canvas, 1);
        // These four components are the ones Kit.Canvas and Group put on the object.
        info.canvas = canvas.GetComponent<Canvas>();
        info.canvasGR = canvas.GetComponent<GraphicRaycaster>();
        info.animator = canvas.GetComponent<Animator>();
        info.cg = canvas.GetComponent<CanvasGroup>();
        info.item = Kit.Text("Info Item", canvas);
        info.infoText = Kit.Text("Info Text", canvas);
        Btn("Info Close", canvas, info.CloseInfoPanel);
    }

    /// <summary>
    /// Each info button carries the item type label, name and text, and displays them when clicked.
    /// </summary>
    static void InfoBtn(string name, GameObject parent, string type, string itemName, string text)
    {
        // The button is made with only the click sound.
        Button b = Btn(name, parent);
        var info = Kit.Add<InfoButton>(b.gameObject);
        info.itemType = type;
        info.itemName = itemName;
        info.info = text;
        // Runs after the click sound.
        b.onClick.AddListener(info.DisplayInfo);
    }

    // ---------------------------------------------------------------- stage select

    static void BuildStageSelect(MainMenuControl menu, LevelSelector selector)
    {
        // Built hidden: its Canvas and GraphicRaycaster start disabled.
        GameObject canvas = Kit.Canvas("Stage Select Canvas", null, false);
        Kit.Add<Animator>(canvas);
        menu.stageSelect = canvas;
        // Recolored along with the other tinted panels.
        tinted.Add(Kit.Image("Stage Select Panel", canvas));
        var manager = Kit.Add<StageSelectButtonManager>(canvas);
        // The selected group's button is drawn opaque white.
        manager.selectedButtonColor = Color.white;
        // The other group buttons are drawn at 0.4 alpha.
        manager.deselectedButtonColor = new Color(1f, 1f, 1f, 0.4f);
        // Select runs once per character of "ABCD", so each lambda captures its own letter. For
        // example, "Group C" calls SelectButtonsToShow("C").
        manager.letterSelectButtons = "ABCD".Select(letter => Btn("Group " + letter, canvas, () => manager.SelectButtonsToShow(letter.ToString()))).ToArray();

        var tiles = new GameObject[4];
        // Stages are numbered 1 to 4. Every array read below uses s - 1.
        for (int s = 1; s <= 4; s++)
        {
            // Declared inside the loop, so each lambda keeps its own "Stage 1" to "Stage 4".
            // Capturing s instead would give all four buttons the final value 5.
            string stage = "Stage " + s;
            GameObject tile = Kit.Obj(stage + " Tile", canvas);
            var button = Kit.Add<StageButton>(tile);
            button.levelInt = s;
            // Stage 4 gets the only nonzero entry in StageLevelRequired.
            button.levelRequired = StageLevelRequired[s - 1];
            button.stageButton = Btn(stage, tile, () => selector.Select(stage));
            button.stageName = Kit.Text(stage + " Name", tile, "关卡 " + s).gameObject;
            button.highScoreInforText = Kit.Text(stage + " Best Label", tile, "最高波数").gameObject;
            button.highScore = Kit.Text(stage + " Best", tile);
            button.levelRequiredText = Kit.Text(stage + " Lock", tile);
            // A copy of stage s's medal waves from StageScene.
            button.medalRequirements = StageScene.MedalWaves[s - 1].ToArray();
            // Four medal marks per stage, each starting at alpha 0.
            button.medals = Enumerable.Range(1, 4).Select(m => Check(stage + " Medal " + m, tile)).ToArray();
            tiles[s - 1] = tile;
        }
        // One stage a group.
        manager.alphaButtons = new[] { tiles[0] };
        // Each group button shows a single tile, so A to D map to stages 1 to 4.
        manager.betaButtons = new[] { tiles[1] };
        manager.charlieButtons = new[] { tiles[2] };
        manager.deltaButtons = new[] { tiles[3] };

        // The back button returns to the main menu.
        Btn("Stage Select Back", canvas, menu.BTMFromStageSelect);
    }

    // ---------------------------------------------------------------- store

    static StoreControl BuildStore(MainMenuControl menu)
    {
        // Built hidden, like the stage select.
        GameObject canvas = Kit.Canvas("Store Canvas", null, false);
        menu.store = canvas;
        var store = Kit.Add<StoreControl>(canvas);
        // The same object as menu.raycastBlocker, which BuildTopBar set. This is why the top bar
        // must be built first.
        store.raycastBlocker = menu.raycastBlocker;
        // Item buttons switch between these two sprites.
        store.normalSprite = Kit.Sprite("Store Item");
        store.equipedSprite = Kit.Sprite("Store Item Owned");

        // Only the main store panel starts shown; the others start with their Canvas and raycaster
        // disabled.
        GameObject main = Panel("Store Main Panel", canvas, true);
        tinted.Add(Kit.Image("Store Panel", main));
        Hint("Store Hint", main, "购买物品需要水晶，水晶由敌人掉落.");
        GameObject weapons = Panel("Weapon Panel", canvas, false);
        GameObject trails = Panel("Trail Panel", canvas, false);
        GameObject ships = Panel("Ship Panel", canvas, false);
        GameObject abilities = Panel("Ability Panel", canvas, false);
        GameObject towers = Panel("Tower Panel", canvas, false);
        GameObject buy = Panel("Buy Menu", canvas, false);
        // The chained assignments give the store and the menu references to the same panel
        // objects.
        store.mainPanel = menu.mainPanel = main;
        store.weaponPanel = menu.weaponPanel = weapons;
        store.trailPanel = menu.trailPanel = trails;
        store.shipPanel = menu.shipPanel = ships;
        store.abilityPanel = menu.abilityPanel = abilities;
        store.towerPanel = menu.towerPanel = towers;
        store.buyMenu = menu.buyMenu = buy;

        // The main panel has one button per sub-panel, and each sub-panel has a back button to the
        // main panel.
        Btn("Store Weapons", main, store.ToWeaponPanel);
        Btn("Store Trails", main, store.ToTrailPanel);
        Btn("Store Ships", main, store.ToShipPanel);
        Btn("Store Abilities", main, store.ToAbilityPanel);
        Btn("Store Towers", main, store.ToTowerPanel);
        Btn("Store Back", main, menu.BTMFromStore);
        Btn("Weapons Back", weapons, store.BTMPFromWeapon);
        Btn("Trails Back", trails, store.BTMPFromTrail);
        Btn("Ships Back", ships, store.BTMPFromShip);
        Btn("Abilities Back", abilities, store.BTMPAbility);
        Btn("Towers Back", towers, store.BTMPTower);

        // Each call builds one button per name whose click passes that item's index to the select
        // handler.
        store.weaponButtons = Items("Weapon", weapons, WeaponNames, WeaponCosts, store.OnWeaponSelect);
        store.trailButtons = Items("Trail", trails, TrailNames, TrailCosts, store.OnTrailSelect);
        store.shipButtons = Items("Ship", ships, ShipNames, ShipCosts, store.OnShipSelect);
        store.abilityButtons = Items("Ability", abilities, AbilityNames, AbilityCosts, store.OnAbilitySelect);
        store.towerButtons = Items("Tower", towers, TowerPrefabs.DisplayNames, TowerCosts, store.OnTowerSelect);
        // The text is built from the info and the dps. For example, weapon i's text is
        // WeaponInfo[i] + " " + WeaponDps[i] + " dps.".
        for (int i = 0; i < WeaponNames.Length; i++)
            InfoBtn("Store Weapon " + (i + 1) + " Info", weapons, "武器", WeaponNames[i], WeaponInfo[i] + " " + WeaponDps[i] + " dps.");
        for (int i = 0; i < AbilityNames.Length; i++)
            InfoBtn("Store Ability " + (i + 1) + " Info", abilities, "能力", AbilityNames[i], AbilityInfo[i]);
        // Loops over DisplayNames, so TowerInfo and the three tower items must cover every tower.
        for (int i = 0; i < TowerPrefabs.DisplayNames.Length; i++)
        {
            InfoBtn("Store Tower " + (i + 1) + " Info", towers, "炮塔", TowerPrefabs.DisplayNames[i], TowerInfo[i]);
            // The card is added to the store item button at the same tower index.
            TowerCard(i, store.towerButtons[i].button.gameObject);
        }

        // The buy menu text shows the purchase; confirm and cancel call the store.
        store.buyText = Kit.Text("Buy Text", buy);
        Btn("Confirm Purchase", buy, store.ConfirmPurchase);
        Btn("Cancel Purchase", buy, store.CancelPurchase);
        return store;
    }

    /// <summary>A store sub-panel: its own Canvas and GraphicRaycaster, which the store code switches, and its Animator.</summary>
    static GameObject Panel(string name, GameObject parent, bool shown)
    {
        // The shown flag enables or disables the Canvas and GraphicRaycaster together.
        GameObject panel = Kit.Canvas(name, parent, shown);
        Kit.Add<Animator>(panel);
        return panel;
    }

    /// <summary>
    /// Builds one StoreItem per name, each with its cost, button, button image and price text, in
    /// name order.
    /// </summary>
    static StoreControl.StoreItem[] Items(string kind, GameObject panel, string[] names, int[] costs, UnityAction<int> onSelect)
    {
        var items = new StoreControl.StoreItem[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Copied inside the loop so that each lambda passes its own index. Capturing i would
            // pass names.Length to every handler.
            int index = i;
            string name = "Store " + kind + " " + (i + 1);
            Button b = Btn(name, panel, () => onSelect(index));
            // Each item button gets its own ParticleSystem.
            Kit.Add<ParticleSystem>(b.gameObject);
            Kit.Text(name + " Name", b.gameObject, names[i]);
            Text price = Kit.Text(name + " Price", b.gameObject);
            // The crystal icon is a child of the price text.
            Kit.Image("Crystal Icon", price.gameObject);
            // Each StoreItem keeps its cost, the button, its image and the price text.
            items[i] = new StoreControl.StoreItem { cost = costs[i], buttonImage = b.image, price = price, button = b };
        }
        return items;
    }

    /// <summary>The store's tower card, which cycles through the tower's levels.</summary>
    static void TowerCard(int tower, GameObject button)
    {
        // Four levels, l = 0 to 3, shown as levels 1 to 4. Each tower's sprites, Dps and Ranges
        // need at least four entries.
        var card = Kit.Add<TowerButtonController>(button);
        string name = "Store Tower " + (tower + 1);
        card.towerImage = Kit.Image(name + " Card", button);
        card.towerDps = Kit.Text(name + " Card Dps", button);
        card.towerLevel = Kit.Text(name + " Card Level", button);
        card.towerRange = Kit.Text(name + " Card Range", button);
        card.levels = Enumerable.Range(0, 4).Select(l => new TowerButtonController.TowerButtonLevel
        {
            towerImage = TowerSprites[tower][l],
            towerDps = TowerPrefabs.Dps[tower][l],
            towerLevel = l + 1,
            towerRange = TowerPrefabs.Ranges[tower][l],
        }).ToArray();
    }

    /// <summary>
    /// A lazily built cache that Build does not clear.
    /// </summary>
    static Sprite[][] towerSprites;
    static Sprite[][] TowerSprites
    {
        get
        {
            // Four sprites per tower name n: "n Lv1" to "n Lv4".
            return towerSprites ?? (towerSprites = TowerPrefabs.Names.Select(n => Enumerable.Range(1, 4).Select(l => Kit.Sprite(n + " Lv" + l)).ToArray()).ToArray());
        }
    }

    /// <summary>
    /// Each SelectedTower gets its own copies of the tower's per-level arrays, taken at the tower's
    /// index in TowerPrefabs.
    /// </summary>
    static SelectedTower TowerData(int tower)
    {
        return new SelectedTower
        {
            towerName = TowerPrefabs.DisplayNames[tower],
            levelImages = TowerSprites[tower].ToArray(),
            levelCosts = TowerPrefabs.Costs[tower].ToArray(),
            levelDps = TowerPrefabs.Dps[tower].ToArray(),
            levelFireRates = TowerPrefabs.FireRates[tower].ToArray(),
            levelRange = TowerPrefabs.Ranges[tower].ToArray(),
        };
    }

    // ---------------------------------------------------------------- hangar (ship setup)

    static void BuildShipSetup(MainMenuControl menu)
    {
        // The hangar starts hidden.
        GameObject canvas = Kit.Canvas("Ship Setup Canvas", null, false);
        Kit.Add<Animator>(canvas);
        menu.shipSetup = canvas;
        var setup = Kit.Add<ShipSetup>(canvas);
        // These per-point steps are handed to ShipSetup.
        setup.healthIncrease = 5f;
        setup.damageMultIncrease = 0.05f;
        setup.speedMultIncrease = 0.02f;
        setup.fireRateMultIncrease = 0.05f;
        // The same cached sprite arrays as the main menu preview.
        setup.shipSprites = ShipSprites;
        setup.trailSprites = TrailSprites;
        // A click runs the click sound, then CycleShip, then EquipSound2. The Button's image goes
        // into buttonShip.
        setup.buttonShip = Btn("Cycle Ship", canvas, setup.CycleShip, sound.EquipSound2).image;
        setup.buttonTrail = Btn("Cycle Trail", canvas, setup.CycleTrail, sound.EquipSound2).image;
        setup.trailLength = Kit.Text("Trail Length", canvas);
        // The middle panel's label text is set to "Upgrades" when built.
        setup.middlePanelName = Kit.Text("Middle Panel Name", canvas, "Upgrades");
        Btn("Upgrades", canvas, setup.UpgradeMenuToggle);
        Btn("Abilities", canvas, setup.AbilityMenuToggle);
        Btn("Towers", canvas, setup.TowerMenuToggle);
        Btn("Window Swap", canvas, setup.WindowSwap);
        Btn("Ship Setup Back", canvas, menu.BTPMFromShipSetup);
        Hint("Ship Setup Hint", canvas, "把武器拖进槽位即可装备.");

        // The three sub-menus and the weapons panel are built after ShipSetup exists, since they
        // store themselves into it.
        BuildUpgradeMenu(setup, canvas);
        BuildAbilityMenu(setup, canvas);
        BuildTowerMenu(setup, canvas);
        BuildWeaponsPanel(canvas);
    }

    /// <summary>
    /// A hangar menu that its Animator's "active" bool slides in and out: the clips show and hide
    /// its CanvasGroup.
    /// </summary>
    static GameObject Menu(string name, GameObject parent)
    {
        // The Canvas stays enabled. Visibility comes only from the CanvasGroup, which starts
        // hidden.
        GameObject go = Kit.Canvas(name, parent);
        CanvasGroup group = Hidden(Kit.Add<CanvasGroup>(go));
        Kit.Add<Animator>(go);
        // When the Animator's "active" bool changes, the CanvasGroup is shown or hidden to match.
        Kit.Add<AnimatorClips>(go).OnBool("active", shown => Show(group, shown));
        return go;
    }

    static void BuildUpgradeMenu(ShipSetup setup, GameObject canvas)
    {
        // ShipSetup gets the menu object, its Animator and its GraphicRaycaster.
        GameObject menu = Menu("Upgrade Menu", canvas);
        setup.upgradeMenu = menu;
        setup.upgradeMenuAnimator = menu.GetComponent<Animator>();
        setup.upgradePanelGR = menu.GetComponent<GraphicRaycaster>();
        setup.currentAvailabelUpgradePoints = Kit.Text("Upgrade Points", menu);
        setup.healthAmount = Kit.Text("Health Amount", menu);
        setup.damageMult = Kit.Text("Damage Mult", menu);
        setup.speedMult = Kit.Text("Speed Mult", menu);
        setup.fireRateMult = Kit.Text("Fire Rate Mult", menu);
        setup.pInvestedInHealth = Kit.Text("Points In Health", menu);
        setup.pInvestedInDamage = Kit.Text("Points In Damage", menu);
        setup.pInvestedInSpeed = Kit.Text("Points In Speed", menu);
        setup.pInvestedInFireRate = Kit.Text("Points In Fire Rate", menu);
        // A foreach variable is fresh on each pass, so each lambda gets its own stat name.
        foreach (string stat in new[] { "Health", "Damage", "Speed", "Fire Rate" })
        {
            Btn("Add " + stat, menu, () => setup.ApplyUpgradePoint(stat));
            Btn("Remove " + stat, menu, () => setup.RemoveUpgradePoint(stat));
        }
        Btn("Reset Upgrades", menu, setup.ResetUpgrades);

        // setup.skillButtons lists the offensive tree's nodes first, then the defensive tree's,
        // each in table order.
        var skills = new List<SkillButton>();
        skills.AddRange(SkillTree(true, OffensiveSkills, menu));
        skills.AddRange(SkillTree(false, DefensiveSkills, menu));
        setup.skillButtons = skills.ToArray();
    }

    /// <summary>
    /// Works in two passes. First it creates every node, then it links parents and children, so a
    /// node may appear in the table before its parents do.
    /// </summary>
    static IEnumerable<SkillButton> SkillTree(bool offensive, (int index, int cost, bool starter, int[] parents, string info)[] nodes, GameObject menu)
    {
        string kind = offensive ? "Offensive" : "Defensive";
        GameObject tree = Kit.Obj(kind + " Tree", menu);
        var byIndex = new Dictionary<int, SkillButton>();
        foreach (var node in nodes)
            byIndex[node.index] = Skill(offensive, node.index, node.cost, node.starter, node.info, tree);
        foreach (var node in nodes)
        {
            SkillButton skill = byIndex[node.index];
            // Maps parent index values to buttons. An index missing from the tree throws
            // KeyNotFoundException.
            skill.parents = node.parents.Select(p => byIndex[p]).ToArray();
            // The children are the nodes whose parents contain this index. In the offensive tree,
            // nodes 10 and 11 each get child 12.
            skill.children = nodes.Where(n => n.parents.Contains(node.index)).Select(n => byIndex[n.index]).ToArray();
            // One arrow per parent link, named after both ends, e.g. "Defensive Arrow 3-6" and
            // "Defensive Arrow 4-6" for node 6.
            foreach (int parent in node.parents)
            {
                GameObject arrowGo = Kit.Image(kind + " Arrow " + parent + "-" + node.index, tree).gameObject;
                var arrow = Kit.Add<SkillArrow>(arrowGo);
                arrow.offensiveSkill = offensive;
                arrow.parentIndex = parent;
                arrow.childIndex = node.index;
                arrow.disabledColor = new Color(0.4f, 0.4f, 0.4f, 1f);
                arrow.enabledColor = Color.white;
                arrow.purchasedColor = new Color(1f, 0.8f, 0.2f, 1f);
            }
        }
        // Returns a deferred query over the nodes in table order. AddRange enumerates it at once.
        return nodes.Select(n => byIndex[n.index]);
    }

    /// <summary>A skill node, with its own info panel (a CanvasGroup) holding the unlock or remove button.</summary>
    static SkillButton Skill(bool offensive, int index, int cost, bool starter, string description, GameObject tree)
    {
        // Names are unique per tree and index. The same index (e.g. 2) exists in both trees.
        string name = (offensive ? "Offensive" : "Defensive") + " Skill " + index;
        Button button = Btn(name, tree);
        // The skill button starts with interactable set to false.
        button.interactable = false;
        Kit.Add<Shadow>(button.gameObject);
        Kit.Add<Animator>(button.gameObject);
        var skill = Kit.Add<SkillButton>(button.gameObject);
        skill.offensiveSkill = offensive;
        skill.skillIndex = index;
        skill.upgradePointCost = cost;
        skill.starterSkill = starter;
        skill.button = button;
        skill.buttonImageOverlay = Kit.Image(name + " Icon", button.gameObject);
        skill.buttonImageOverlayShadow = Kit.Add<Shadow>(skill.buttonImageOverlay.gameObject);
        // Each color has a half-alpha variant, passed in pairs to SkillButton.
        skill.activeColor = new Color(0.3f, 1f, 0.5f, 1f);
        skill.activeColorLowA = new Color(0.3f, 1f, 0.5f, 0.5f);
        skill.availableColor = Color.white;
        skill.availableColorLowA = new Color(1f, 1f, 1f, 0.5f);
        skill.availableTextColor = Color.white;
        skill.availableTextColorLowA = new Color(1f, 1f, 1f, 0.5f);
        skill.unavailableTextColor = new Color(1f, 0.3f, 0.3f, 1f);
        skill.unavailableTextColorLowA = new Color(1f, 0.3f, 0.3f, 0.5f);
        skill.unavailableTextColor2 = new Color(0.5f, 0.5f, 0.5f, 1f);
        skill.unavailableTextColor2LowA = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        // Each skill has its own info canvas, hidden by its CanvasGroup until shown.
        GameObject info = Kit.Canvas(name + " Info", tree);
        skill.skillInfo = Hidden(Kit.Add<CanvasGroup>(info));
        Kit.Add<Animator>(info);
        Kit.Text(name + " Description", info, description);
        skill.transactionText = Kit.Text(name + " Cost", info);
        Kit.Add<Shadow>(skill.transactionText.gameObject);
        // The label of the unlock/remove button is kept so SkillButton can change its text.
        Button toggle = Btn(name + " Unlock", info, skill.SkillToggle);
        skill.skillInfoButtonText = Kit.Text(name + " Unlock Label", toggle.gameObject);
        Btn(name + " Close", info, skill.CloseSkillInfo);

        // Added last, so a click plays the click sound before SelectSkill runs.
        button.onClick.AddListener(skill.SelectSkill);
        return skill;
    }

    /// <summary>
    /// Built like the upgrade menu, with one button per ability.
    /// </summary>
    static void BuildAbilityMenu(ShipSetup setup, GameObject canvas)
    {
        GameObject menu = Menu("Ability Menu", canvas);
        setup.abilityMenu = menu;
        setup.abilityMenuAnimator = menu.GetComponent<Animator>();
        setup.abilityPanelGR = menu.GetComponent<GraphicRaycaster>();
        var manager = Kit.Add<AbilityButtonManager>(menu);
        // Parallel to AbilityNames.
        manager.abilityButtons = new GameObject[AbilityNames.Length];
        for (int i = 0; i < AbilityNames.Length; i++)
        {
            int index = i;
            Button b = Btn("Ability " + (i + 1), menu);
            Kit.Add<ParticleSystem>(b.gameObject);
            Kit.Text("Ability " + (i + 1) + " Name", b.gameObject, AbilityNames[i]);
            var panelButton = Kit.Add<AbilityPanelButton>(b.gameObject);
            // The AbilityPanelButton is given the ability's index i.
            panelButton.abilityIndex = i;
            panelButton.circleCheck = Check("Ability " + (i + 1) + " Check", b.gameObject);
            // A click runs the click sound, then ChooseSpecial, then the effects, then EquipSound.
            b.onClick.AddListener(() => setup.ChooseSpecial(index));
            b.onClick.AddListener(panelButton.PlayEffects);
            b.onClick.AddListener(sound.EquipSound);
            manager.abilityButtons[i] = b.gameObject;
        }
    }

    /// <summary>
    /// Built like the ability menu, plus a level browser for the selected tower.
    /// </summary>
    static void BuildTowerMenu(ShipSetup setup, GameObject canvas)
    {
        GameObject menu = Menu("Tower Menu", canvas);
        setup.towerMenu = menu;
        setup.towerMenuAnimator = menu.GetComponent<Animator>();
        setup.towerPanelGR = menu.GetComponent<GraphicRaycaster>();

        // The selected tower's image, name and per-level stats, with buttons to step its level.
        GameObject infoGo = Kit.Obj("Selected Tower Info", menu);
        Kit.Add<Animator>(infoGo);
        var info = Kit.Add<SelectedTowerInfo>(infoGo);
        info.turretImage = Kit.Image("Selected Tower Image", infoGo);
        info.towerName = Kit.Text("Selected Tower Name", infoGo);
        info.level = Kit.Text("Selected Tower Level", infoGo);
        info.cost = Kit.Text("Selected Tower Cost", infoGo);
        info.dps = Kit.Text("Selected Tower Dps", infoGo);
        info.fireRate = Kit.Text("Selected Tower Fire Rate", infoGo);
        info.range = Kit.Text("Selected Tower Range", infoGo);
        info.levelChangeSound = Kit.Audio("Level Change Sound", infoGo);
        Btn("Previous Level", infoGo, info.PreviousLevel);
        Btn("Next Level", infoGo, info.NextLevel);

        // One tower button per DisplayNames entry.
        var manager = Kit.Add<TowerButtonManager>(menu);
        manager.towerButtons = new GameObject[TowerPrefabs.DisplayNames.Length];
        for (int i = 0; i < TowerPrefabs.DisplayNames.Length; i++)
        {
            int index = i;
            Button b = Btn("Tower " + (i + 1), menu);
            Kit.Text("Tower " + (i + 1) + " Name", b.gameObject, TowerPrefabs.DisplayNames[i]);
            var panelButton = Kit.Add<TowerPanelButton>(b.gameObject);
            // Each button gets its own copied tower data.
            panelButton.towerInfo = TowerData(i);
            // A click runs the click sound, then ChooseTower, then ShowTowerInfo, then EquipSound.
            b.onClick.AddListener(() => setup.ChooseTower(index));
            b.onClick.AddListener(panelButton.ShowTowerInfo);
            b.onClick.AddListener(sound.EquipSound);
            manager.towerButtons[i] = b.gameObject;
        }
    }

    /// <summary>
    /// The three equipped slots, a select slot a weapon (holding it until it is equipped; the panel
    /// hides the select slots of unowned weapons), the draggable weapons and the equipped figures.
    /// </summary>
    static void BuildWeaponsPanel(GameObject canvas)
    {
        // A SelectedWeaponsPanel on its own object inside the hangar canvas.
        GameObject panelGo = Kit.Obj("Weapons Panel", canvas);
        var panel = Kit.Add<SelectedWeaponsPanel>(panelGo);
        panel.weaponNames = new Text[3];
        panel.weaponDps = new Text[3];
        panel.availableSlots = new GameObject[3];
        panel.equipedWeaponSlots = new Transform[3];
        // Three equipped slots.
        for (int k = 0; k < 3; k++)
        {
            GameObject slot = Kit.Image("Slot" + (k + 1), panelGo).gameObject;
            Kit.Add<Animator>(slot);
            Kit.Add<ParticleSystem>(slot);
            // Only these three equipped slots turn on useEffects; the select slots keep the
            // default.
            Kit.Add<WeaponSlot>(slot).useEffects = true;
            panel.availableSlots[k] = slot;
            panel.equipedWeaponSlots[k] = slot.transform;
            // The name and dps texts are children of the panel, not of the slot.
            panel.weaponNames[k] = Kit.Text("Slot " + (k + 1) + " Weapon", panelGo);
            panel.weaponDps[k] = Kit.Text("Slot " + (k + 1) + " Dps", panelGo);
            Kit.Add<Animator>(panel.weaponDps[k].gameObject);
        }
        // The average dps text has its own Animator.
        panel.avgDps = Kit.Text("Average Dps", panelGo);
        Kit.Add<Animator>(panel.avgDps.gameObject);
        // The update clips swap in the new name while the text is faded out.
        panel.equipedAbility = Kit.Text("Equipped Ability", panelGo);
        // The equipped ability text has its own Animator.
        Kit.Add<Animator>(panel.equipedAbility.gameObject);
        // One-shot: each time the Animator enters "Equipped Ability Update", UpdateCurrentAbility
        // runs and the state resets, so the next update plays again.
        Kit.Add<AnimatorClips>(panel.equipedAbility.gameObject).On("Equipped Ability Update", panel.UpdateCurrentAbility, true);
        panel.equipedTower = Kit.Text("Equipped Tower", panelGo);
        Kit.Add<Animator>(panel.equipedTower.gameObject);
        // The same one-shot setup for the equipped tower text.
        Kit.Add<AnimatorClips>(panel.equipedTower.gameObject).On("Equipped Tower Update", panel.UpdateCurrentTower, true);

        // Both arrays are parallel to WeaponNames, one select slot and one weapon each.
        panel.weaponSelectSlots = new GameObject[WeaponNames.Length];
        panel.weapons = new Transform[WeaponNames.Length];
        for (int w = 0; w < WeaponNames.Length; w++)
        {
            // One select slot per weapon, holding that weapon's item as a child.
            GameObject select = Kit.Image("Select" + (w + 1), panelGo).gameObject;
            Kit.Add<WeaponSlot>(select);
            GameObject item = Kit.Image("Weapon" + (w + 1), select).gameObject;
            Kit.Text("Weapon" + (w + 1) + " Label", item, WeaponNames[w]);
            // The draggable item gets its own CanvasGroup.
            Kit.Add<CanvasGroup>(item);
            var weapon = Kit.Add<WeaponItem>(item);
            weapon.weaponName = WeaponNames[w];
            weapon.weaponIndex = w;
            // Read from the same WeaponDps array that the store text uses.
            weapon.weaponDps = WeaponDps[w];
            // The drag handler's parentPanel is the weapons panel's transform.
            Kit.Add<DragHandler>(item).parentPanel = panelGo.transform;
            panel.weaponSelectSlots[w] = select;
            panel.weapons[w] = item.transform;
        }
    }

    // ---------------------------------------------------------------- small builders

    /// <summary>A button that also clicks (SoundPlayer).</summary>
    static Button Btn(string name, GameObject parent, params UnityAction[] onClick)
    {
        // The click sound is the first listener, so it plays before every handler in onClick.
        Button button = Kit.Button(name, parent, sound.ButtonClickSound);
        // The handlers are added in argument order, which is the order they run on a click.
        foreach (UnityAction action in onClick) button.onClick.AddListener(action);
        return button;
    }

    static Toggle Tog(string name, GameObject parent, UnityAction<bool> onChanged)
    {
        // Every toggle made here starts off.
        return Kit.Toggle(name, parent, false, onChanged);
    }

    /// <summary>
    /// A panel that its Animator fades in and out: a Canvas with its raycaster, and the CanvasGroup
    /// that the show and hide clips set. It starts hidden.
    /// </summary>
    static GameObject Group(string name, GameObject parent, string showState, string hideState)
    {
        // The Canvas stays enabled; only the CanvasGroup hides the panel.
        GameObject go = Kit.Canvas(name, parent);
        CanvasGroup group = Hidden(Kit.Add<CanvasGroup>(go));
        Kit.Add<Animator>(go);
        // Entering the show state shows the group, and entering the hide state hides it. Other
        // states leave it unchanged.
        Kit.Add<AnimatorClips>(go).On(showState, () => Show(group, true)).On(hideState, () => Show(group, false));
        return go;
    }

    /// <summary>
    /// Returns the same group after hiding it.
    /// </summary>
    static CanvasGroup Hidden(CanvasGroup group)
    {
        Show(group, false);
        return group;
    }

    /// <summary>
    /// Hidden means alpha 0, no interaction and no raycast blocking, so a hidden panel neither
    /// shows nor takes touches.
    /// </summary>
    static void Show(CanvasGroup group, bool shown)
    {
        group.alpha = shown ? 1f : 0f;
        group.interactable = shown;
        group.blocksRaycasts = shown;
    }
}

/// <summary>
/// Stands for the clips of an Animator's controller, which the stand-in Animator lacks: when the
/// Animator enters a state (Play) or a bool parameter changes, the clip's effect is applied after
/// the frame's Updates, as Unity's animation step does. A one-shot clip goes back to the idle state
/// when done, so playing it again applies it again.
/// </summary>
public class AnimatorClips : MonoBehaviour
{
    /// <summary>
    /// Maps a state name to its effect and whether to go back to the idle state "" after running
    /// it.
    /// </summary>
    readonly Dictionary<string, (UnityAction effect, bool oneShot)> states = new Dictionary<string, (UnityAction, bool)>();
    /// <summary>
    /// The bool callbacks, keyed by parameter name.
    /// </summary>
    readonly Dictionary<string, UnityAction<bool>> bools = new Dictionary<string, UnityAction<bool>>();
    /// <summary>
    /// The last value seen for each parameter. It starts false, so the callback runs only once the
    /// Animator's value first differs from false.
    /// </summary>
    readonly Dictionary<string, bool> boolValues = new Dictionary<string, bool>();
    /// <summary>
    /// Fetched on the first LateUpdate, so the Animator only needs to exist by then.
    /// </summary>
    Animator animator;
    /// <summary>
    /// Starts as "", the idle state, so an Animator that has not been played yet triggers nothing.
    /// </summary>
    string lastState = "";

    /// <summary>
    /// Registering a state again replaces its effect. Returns this so the calls can be chained.
    /// </summary>
    public AnimatorClips On(string state, UnityAction effect, bool oneShot = false)
    {
        states[state] = (effect, oneShot);
        return this;
    }

    /// <summary>
    /// Registering again resets the recorded value to false.
    /// </summary>
    public AnimatorClips OnBool(string parameter, UnityAction<bool> effect)
    {
        bools[parameter] = effect;
        boolValues[parameter] = false;
        return this;
    }

    /// <summary>
    /// Runs after every Update of the frame, so effects see the state set during that frame.
    /// </summary>
    void LateUpdate()
    {
        if (animator == null) animator = GetComponent<Animator>();
        string state = animator.currentState;
        // An effect runs once per entry into its state. Staying in the state, or calling Play with
        // the same state again, does not repeat a non-one-shot effect.
        if (state != lastState)
        {
            lastState = state;
            // An unregistered state only updates lastState.
            if (states.TryGetValue(state, out var clip))
            {
                clip.effect();
                // Example: Play("Equipped Tower Update") runs UpdateCurrentTower here, then the
                // state goes back to "", so a later Play of it counts as a new entry.
                if (clip.oneShot)
                {
                    animator.Play("");
                    lastState = "";
                }
            }
        }
        // Each registered bool is polled every frame; its callback gets the new value only when
        // the value changes.
        foreach (var pair in bools)
        {
            bool value = animator.GetBool(pair.Key);
            if (value == boolValues[pair.Key]) continue;
            // The new value is recorded before the callback runs.
            boolValues[pair.Key] = value;
            pair.Value(value);
        }
    }
}
