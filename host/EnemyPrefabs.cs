/*
 * Builds enemy prefab GameObjects in code and caches them by class name, so each one is built
 * once. Get looks in the cache and otherwise dispatches through Build to one builder per class.
 * Every builder starts from Root, adds the enemy class through Enemy or Boss, and fills its fields
 * with child objects (fire points, trails, particles, line renderers, sprites) and with projectile
 * prefabs. Reusable pieces, meaning the death decal and each named projectile, sit in a second
 * cache keyed by name, so builders asking for the same name share one object. Boss calls Get for
 * its regular form, so building a boss also builds that enemy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The enemy prefabs of the stages, one a class, as their Unity prefab assets would hold them: tagged Enemy
/// on layer 14, with Rigidbody2D, collider, sprite, Animator, EnemyControl and EnemyDrop, and every field of
/// the class wired to children of the prefab or to other prefabs. Built once; prefabs survive scene loads.
/// Fire points sit outside the body's collider, since the stand-in's physics has no layer collision matrix.
/// </summary>
public static class EnemyPrefabs
{
    /// <summary>
    /// Exactly the fourteen class names Build has a case for.
    /// </summary>
    public static readonly string[] Names =
    {
        "ShootingEnemy", "BurstEnemy", "ChargeEnemy", "FloatingEnemy", "LaserEnemy", "SeekshotEnemy", "TeleportEnemy",
        "ShootingEnemyBOSS", "BurstEnemyBOSS", "ChargeEnemyBOSS", "FloatingEnemyBOSS", "LaserEnemyBOSS",
        "SeekshotEnemyBOSS", "TeleportEnemyBOSS",
    };

    /// <summary>
    /// Class name to finished prefab; filled by Get and never emptied here.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Piece name to shared prefab: "decal" and every projectile name.
    /// </summary>
    static readonly Dictionary<string, GameObject> shared = new Dictionary<string, GameObject>();

    public static GameObject Get(string className)
    {
        // A prefab is cached only after Build returns, so an unknown name throws each time and
        // leaves no entry.
        if (!prefabs.TryGetValue(className, out GameObject prefab))
        {
            prefab = Build(className);
            prefabs[className] = prefab;
        }
        return prefab;
    }

    static GameObject Build(string className)
    {
        switch (className)
        {
            case "ShootingEnemy": return Shooting();
            case "BurstEnemy": return Burst();
            case "ChargeEnemy": return Charge();
            case "FloatingEnemy": return Floating();
            case "LaserEnemy": return Laser();
            case "SeekshotEnemy": return Seekshot();
            case "TeleportEnemy": return Teleport();
            case "ShootingEnemyBOSS": return ShootingBoss();
            case "BurstEnemyBOSS": return BurstBoss();
            case "ChargeEnemyBOSS": return ChargeBoss();
            case "FloatingEnemyBOSS": return FloatingBoss();
            case "LaserEnemyBOSS": return LaserBoss();
            case "SeekshotEnemyBOSS": return SeekshotBoss();
            case "TeleportEnemyBOSS": return TeleportBoss();
        }
        throw new System.ArgumentException("No enemy prefab for " + className);
    }

    // ---- shared pieces ----

    static GameObject Decal()
    {
        // All enemies share this one decal, built on first use.
        if (shared.TryGetValue("decal", out GameObject decal)) return decal;
        decal = Kit.Prefab("Enemy Death Decal");
        decal.layer = StageScene.EffectLayer;
        decal.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Enemy Death Decal");
        return shared["decal"] = decal;
    }

    /// <summary>An EnemyProjectile prefab, on the enemy projectile layer unless the scene's rays want another.</summary>
    public static GameObject Projectile(string name, float speed, float damage, float radius = 0.1f, float lifetime = 4f,
        float bounces = 0f, bool limitVelocity = false, float maxVelocity = 10f, int layer = StageScene.EnemyProjectileLayer)
    {
        // The first call with a name fixes the projectile's settings; later calls with that name
        // return it unchanged whatever they pass.
        if (shared.TryGetValue(name, out GameObject go)) return go;
        go = Kit.Shot(name, layer, radius);
        var p = go.AddComponent<EnemyProjectile>();
        p.rb = go.GetComponent<Rigidbody2D>();
        p.speed = speed;
        p.damage = damage;
        p.lifetime = lifetime;
        p.numberOfBounces = bounces;
        p.limitVelocity = limitVelocity;
        p.maxVelocity = maxVelocity;
        p.hitEffect = Kit.Effect("Enemy Bullet Hit Effect", 0.5f);
        p.bounceEffect = Kit.Effect("Enemy Bullet Bounce Effect", 0.5f);
        return shared[name] = go;
    }

    /// <summary>
    /// Speed 7, damage 10, default radius 0.1, lifetime 4 s and no bounces.
    /// </summary>
    static GameObject Bullet() { return Projectile("Enemy Bullet", 7f, 10f); }
    static GameObject BossBullet() { return Projectile("Boss Bullet", 7f, 20f, 0.12f); }

    /// <summary>A point on a circle of radius r around the parent, turned so its up faces outward at deg (0 = ahead).</summary>
    static Transform Point(GameObject parent, string name, float r, float deg)
    {
        // Local position is (-sin a, cos a)·r and the z rotation is deg, so the point's up axis
        // points away from the centre. Example: r 1.1 and deg -15 give about (0.28, 1.06); deg 90
        // puts the point at (-r, 0), on the left.
        float a = deg * Mathf.Deg2Rad;
        GameObject go = Kit.Obj(name, parent, -Mathf.Sin(a) * r, Mathf.Cos(a) * r);
        go.transform.localRotation = Quaternion.Euler(0f, 0f, deg);
        return go.transform;
    }

    static Transform[] Points(GameObject parent, string name, float r, params float[] degs)
    {
        var points = new Transform[degs.Length];
        // Children are named with their index, e.g. "Fire Point 0".
        for (int i = 0; i < degs.Length; i++) points[i] = Point(parent, name + " " + i, r, degs[i]);
        return points;
    }

    static Transform[] Ring(GameObject parent, string name, float r, int count, float start)
    {
        var degs = new float[count];
        // Evenly spaced from start: 4 at 0 gives 0, 90, 180 and 270, while 4 at 45 gives 45, 135,
        // 225 and 315, so a pair of rings with a half-step offset covers twice as many directions.
        for (int i = 0; i < count; i++) degs[i] = start + i * 360f / count;
        return Points(parent, name, r, degs);
    }

    static TrailRenderer Trail(GameObject parent, string name, float time = 0.4f)
    {
        // Sits 0.3 behind the centre, opposite the fire points, which lie on local +y.
        var trail = Kit.Obj(name, parent, 0f, -0.3f).AddComponent<TrailRenderer>();
        trail.time = time;
        return trail;
    }

    static ParticleSystem Particles(GameObject parent, string name)
    {
        return Kit.Obj(name, parent).AddComponent<ParticleSystem>();
    }

    static SpriteRenderer Sprite(GameObject parent, string name, float alpha = 1f)
    {
        var sr = Kit.Obj(name, parent).AddComponent<SpriteRenderer>();
        sr.sprite = Kit.Sprite(name);
        // Alpha 0 creates glows that start invisible.
        sr.color = new Color(1f, 1f, 1f, alpha);
        return sr;
    }

    static GameObject Graphics(GameObject root, string name)
    {
        // A "Graphics" child holding a single sprite child named after the enemy, which is why
        // GetComponentsInChildren on it later finds that one renderer.
        GameObject graphics = Kit.Obj("Graphics", root);
        Sprite(graphics, name + " Sprite");
        return graphics;
    }

    /// <summary>
    /// The root every enemy shares: tag, layer, body, collider, sprite, Animator (EnemyControl plays the damage
    /// state on it), EnemyControl with its effects, difficulty particles and glow, and EnemyDrop.
    /// </summary>
    public static GameObject Root(string name, float radius, float health, float impactDamage, float bulletDamage,
        int gold, int xp, int crystals, float power, out EnemyControl control)
    {
        // Parameters run: collider radius, EnemyControl health and damages, then the EnemyDrop
        // amounts; control hands the new EnemyControl back for the builder to change.
        GameObject root = Kit.Prefab(name);
        root.tag = "Enemy";
        root.layer = StageScene.EnemyLayer;
        var rb = root.AddComponent<Rigidbody2D>();
        // Zero gravity keeps the body from falling in the 2D plane; the drag slows it when no
        // force is applied.
        rb.gravityScale = 0f;
        rb.drag = 0.5f;
        root.AddComponent<CircleCollider2D>().radius = radius;
        root.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
        root.AddComponent<Animator>();

        control = root.AddComponent<EnemyControl>();
        control.health = health;
        control.impactDamage = impactDamage;
        control.bulletDamage = bulletDamage;
        // The damage state's name is the prefab name plus " Damaged", e.g. "Burst Enemy Damaged".
        control.damageAnimation = name + " Damaged";
        control.difficultyParticles = Particles(root, "Difficulty Particles");
        control.difficultyGlow = Sprite(root, "Difficulty Glow", 0f);
        control.deathEffect = Kit.Effect("Enemy Death Effect", 1f);
        control.deathForce = Kit.Effect("Enemy Death Force", 0.2f);
        control.useDeathForce = true;
        control.pickupEplosionForce = Kit.Effect("Pickup Explosion Force", 0.2f);
        control.deathDecals = new[] { Decal() };
        control.deathDecalColor = new Color(0.9f, 0.2f, 0.3f, 1f);

        var drop = root.AddComponent<EnemyDrop>();
        drop.gold = gold;
        drop.xp = xp;
        drop.crystals = crystals;
        drop.power = power;
        // EnemyControl keeps a reference to the EnemyDrop just added to the same root.
        control.enemyDrop = drop;
        return root;
    }

    /// <summary>
    /// The enemy class on the root, with the references that the classes hold under the same names:
    /// the body, the EnemyControl, the ray origin and the shoot sound.
    /// </summary>
    static T Enemy<T>(GameObject root, EnemyControl control) where T : MonoBehaviour
    {
        // Each value is passed as a lambda and only run when the class has that field, so the "Ray
        // Pos" and "Shoot Sound" children are created only for classes that declare rayPos or
        // shootSound.
        T enemy = root.AddComponent<T>();
        control.enemyComponent = enemy;
        Wire(enemy, "rb", () => root.GetComponent<Rigidbody2D>());
        Wire(enemy, "enemyControl", () => control);
        Wire(enemy, "rayPos", () => Kit.Obj("Ray Pos", root).transform);
        Wire(enemy, "shootSound", () => Kit.Audio("Shoot Sound", root));
        return enemy;
    }

    /// <summary>
    /// A boss: the shared root, heavier and limiting the enemies about it, and its class with the
    /// regular form that a second boss becomes, its state-switch effect and 12 s states.
    /// </summary>
    static T Boss<T>(string name, string regular, float health, float impactDamage, float bulletDamage) where T : MonoBehaviour
    {
        // Every boss gets collider radius 0.7 and drops 60 gold, 150 xp, 10 crystals and 20 power.
        GameObject root = Root(name, 0.7f, health, impactDamage, bulletDamage, 60, 150, 10, 20f, out EnemyControl control);
        control.isBossEnemy = true;
        control.maxEnemiesWithBoss = 3;
        control.percentChanceToSpawn = 15f;
        // Mass 2 makes the same forces move a boss half as fast as a regular enemy of mass 1.
        root.GetComponent<Rigidbody2D>().mass = 2f;
        T boss = Enemy<T>(root, control);
        // Building a boss builds or reuses its regular prefab through Get, and reuses it from the
        // cache when that was already built.
        Wire(boss, "enemyToReplace", () => Get(regular));
        Wire(boss, "stateSwitchEffect", () => Particles(root, "State Switch Effect"));
        Wire(boss, "stateDuration", () => 12f);
        return boss;
    }

    /// <summary>Sets the class's field of that name, where it has one, as the prefab's inspector holds it.</summary>
    static void Wire(object target, string field, Func<object> value)
    {
        // GetField with only a name finds public fields only, so a private field of that name is
        // left alone.
        FieldInfo f = target.GetType().GetField(field);
        if (f != null) f.SetValue(target, value());
    }

    /// <summary>
    /// The boss's shield: shieldAnimator on a holder, under it the "Enemy Shield" trigger with EnemyShield. The
    /// host's ShieldAnimation plays the part of the animation clips that show the shield while SHIELDED is set.
    /// </summary>
    static Animator Shield(GameObject root, float radius)
    {
        // Two animators: the holder's is returned for the boss's shieldAnimator, and the shield's
        // own goes to EnemyShield.
        GameObject holder = Kit.Obj("Shield Holder", root);
        var animator = holder.AddComponent<Animator>();
        GameObject shield = Kit.Obj("Shield", holder);
        shield.tag = "Enemy Shield";
        shield.layer = StageScene.ShieldLayer;
        var collider = shield.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = true;
        shield.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Enemy Shield");
        var es = shield.AddComponent<EnemyShield>();
        es.animator = shield.AddComponent<Animator>();
        // Each boss shield starts with 200 health.
        es.health = 200f;
        var show = holder.AddComponent<ShieldAnimation>();
        show.animator = animator;
        show.shield = shield;
        return animator;
    }

    // ---- regular enemies ----

    static GameObject Shooting()
    {
        GameObject root = Root("Shooting Enemy", 0.35f, 60f, 10f, 10f, 5, 10, 0, 4f, out EnemyControl ec);
        var e = Enemy<ShootingEnemy>(root, ec);
        e.projectile = Bullet();
        e.firePoints = Points(root, "Fire Point", 0.6f, 0f);
        e.shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f);
        e.trails = new[] { Trail(root, "Trail") };
        e.moveForce = 0.15f;
        e.maxVelocity = 3f;
        e.fireDistance = 6f;
        e.patrolDistance = 4f;
        e.fireRate = 0.8f;
        e.lookSpeed = 8f;
        return root;
    }

    static GameObject Burst()
    {
        GameObject root = Root("Burst Enemy", 0.4f, 80f, 10f, 10f, 6, 12, 0, 5f, out EnemyControl ec);
        var e = Enemy<BurstEnemy>(root, ec);
        e.graphics = Graphics(root, "Burst Enemy").transform;
        // Speed 5 and damage 20, twice the regular bullet's damage.
        e.projectile = Projectile("Burst Bullet", 5f, 20f);
        // Two rings of four, offset 45°, together cover eight directions 45° apart at 0.7 from the
        // centre.
        e.firstFirePoints = Ring(root, "First Fire Point", 0.7f, 4, 0f);
        e.secondFirePoints = Ring(root, "Second Fire Point", 0.7f, 4, 45f);
        e.burstEffect = Kit.Effect("Burst Effect", 0.3f);
        e.trails = new[] { Trail(root, "Trail") };
        e.burstFire = false;
        e.moveForce = 8f;
        e.maxVelocity = 2.5f;
        e.patrolDistance = 4f;
        e.fireRate = 0.6f;
        e.lookSpeed = 4f;
        return root;
    }

    static GameObject Charge()
    {
        GameObject root = Root("Charge Enemy", 0.4f, 70f, 15f, 10f, 5, 10, 0, 4f, out EnemyControl ec);
        var e = Enemy<ChargeEnemy>(root, ec);
        e.ghostEnemy = false;
        e.shooting = false;
        e.firePoints = Points(root, "Fire Point", 0.65f, 0f);
        e.projectile = Bullet();
        e.shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f);
        // Two booster particle systems, left and right, both at the root's centre.
        e.boosters = new[] { Particles(root, "Booster Left"), Particles(root, "Booster Right") };
        e.chargeSound = Kit.Audio("Charge Sound", root);
        e.trails = new[] { Trail(root, "Trail") };
        e.moveForce = 8f;
        e.maxVelocity = 3f;
        e.maxVelocityWhileCharge = 10f;
        e.chargeRate = 0.5f;
        e.chargeDistance = 4.5f;
        e.chargeDuration = 0.6f;
        e.patrolDistance = 3f;
        e.chargeForce = 12f;
        e.lookSpeed = 6f;
        return root;
    }

    static GameObject Floating()
    {
        // bulletDamage 0 leaves only contact damage (15); this enemy has no fire points or
        // projectile.
        GameObject root = Root("Floating Enemy", 0.35f, 50f, 15f, 0f, 4, 8, 0, 3f, out EnemyControl ec);
        var e = Enemy<FloatingEnemy>(root, ec);
        e.graphics = Graphics(root, "Floating Enemy");
        e.trails = new[] { Trail(root, "Trail") };
        e.blade = false;
        // Strong enough to turn inside the player's reach: with no collision response in the stand-in's
        // physics, a weak pull would leave it circling the ship.
        e.moveForce = 15f;
        e.maxVelocity = 2.5f;
        e.lookSpeed = 4f;
        e.smartMovement = true;
        return root;
    }

    static GameObject Laser()
    {
        // The beam hurts the player by bulletDamage on every physics step it touches, so it is small.
        GameObject root = Root("Laser Enemy", 0.4f, 90f, 10f, 0.1f, 8, 15, 1, 6f, out EnemyControl ec);
        ec.isLaser = true;
        var e = Enemy<LaserEnemy>(root, ec);
        e.graphics = Graphics(root, "Laser Enemy");
        // Two guns 0.22 either side of the centre line, 0.55 ahead.
        e.firePoints = new[] { Kit.Obj("Fire Point 0", root, -0.22f, 0.55f).transform, Kit.Obj("Fire Point 1", root, 0.22f, 0.55f).transform };
        e.laserSound = Kit.Audio("Laser Sound", root);
        e.shootEffect = Kit.Effect("Laser Shoot Effect", 0.5f, false);
        e.hitEffect = Kit.Effect("Laser Hit Effect", 0.5f, false);
        // Both beams start disabled and zero-width.
        e.lineRenderer1 = LineRenderer(root, "Laser 1");
        e.lineRenderer2 = LineRenderer(root, "Laser 2");
        e.chargeGlow1 = Sprite(root, "Charge Glow 1", 0f);
        e.chargeGlow2 = Sprite(root, "Charge Glow 2", 0f);
        e.trails = new[] { Trail(root, "Trail") };
        e.moveForce = 6f;
        e.maxVelocity = 2.5f;
        e.fireDistance = 5.5f;
        e.patrolDistance = 4.5f;
        e.laserRange = 7f;
        e.fireRate = 0.25f;
        e.laserTime = 1.5f;
        e.lookSpeed = 5f;
        e.laserWidthMultiplier = 1f;
        return root;
    }

    static LineRenderer LineRenderer(GameObject parent, string name)
    {
        var line = Kit.Obj(name, parent).AddComponent<LineRenderer>();
        // Disabled and zero-width, so nothing is drawn until the laser code turns the line on and
        // widens it.
        line.enabled = false;
        line.startWidth = line.endWidth = 0f;
        return line;
    }

    static GameObject Seekshot()
    {
        GameObject root = Root("Seekshot Enemy", 0.35f, 70f, 10f, 8f, 6, 12, 0, 5f, out EnemyControl ec);
        var e = Enemy<SeekshotEnemy>(root, ec);
        e.projectile = SeekShot();
        // Two muzzles 0.2 either side, 0.6 ahead.
        e.firePoints = new[] { Kit.Obj("Fire Point 0", root, -0.2f, 0.6f).transform, Kit.Obj("Fire Point 1", root, 0.2f, 0.6f).transform };
        e.shootEffect = Kit.Effect("Seekshot Shoot Effect", 0.3f);
        e.trails = new[] { Trail(root, "Trail") };
        e.burstFire = true;
        e.numberOfRounds = 2;
        e.burstRate = 5f;
        e.moveForce = 0.12f;
        e.maxVelocity = 2.5f;
        e.fireDistance = 6f;
        e.patrolDistance = 4.5f;
        e.fireRate = 0.5f;
        e.lookSpeed = 6f;
        return root;
    }

    /// <summary>
    /// Speed 5, damage 8, radius 0.1, lifetime 5 s, one bounce, and velocity capped at 6.
    /// </summary>
    static GameObject SeekShot() { return Projectile("Seek Shot", 5f, 8f, 0.1f, 5f, 1f, true, 6f); }

    static GameObject Teleport()
    {
        GameObject root = Root("Teleport Enemy", 0.35f, 70f, 10f, 10f, 8, 15, 1, 6f, out EnemyControl ec);
        var e = Enemy<TeleportEnemy>(root, ec);
        e.graphics = Graphics(root, "Teleport Enemy");
        e.chaseEnemy = false;
        e.shootNormally = true;
        e.shootOnTeleport = true;
        e.chargeDistance = 5f;
        // Both shots can leave the same fire point in one frame: a bounce each lets them pass each other.
        e.regularProjectile = Projectile("Teleport Enemy Bullet", 7f, 10f, 0.1f, 4f, 1f);
        e.teleportProjectile = Projectile("Teleport Shot", 9f, 12f, 0.1f, 4f, 1f);
        e.firePoints = Points(root, "Fire Point", 0.6f, 0f);
        e.fireRate = 0.5f;
        e.teleportSound = Kit.Audio("Teleport Sound", root);
        e.shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f);
        // The one trail component goes into both trailRenderers and trails.
        TrailRenderer trail = Trail(root, "Trail");
        e.trailRenderers = new[] { trail };
        e.trails = new[] { trail };
        e.teleportIn = Kit.Effect("Teleport In Effect", 0.6f).GetComponent<ParticleSystem>();
        e.teleportOut = Kit.Effect("Teleport Out Effect", 0.6f).GetComponent<ParticleSystem>();
        e.moveForce = 0.12f;
        e.maxVelocity = 2.5f;
        e.fireDistance = 6f;
        e.patrolDistance = 4f;
        e.teleportRate = 0.5f;
        e.lookSpeed = 8f;
        e.ogTrailTime = 0.4f;
        return root;
    }

    // ---- bosses: each has states as many as its code indexes, and the regular form as enemyToReplace ----

    static GameObject ShootingBoss()
    {
        var e = Boss<ShootingEnemyBOSS>("Shooting Enemy BOSS", "ShootingEnemy", 900f, 20f, 20f);
        GameObject root = e.gameObject;
        e.shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f);
        e.spriteRenderers = new[] { root.GetComponent<SpriteRenderer>() };
        // Three states: three bullets at -15°, 0° and 15°; a five-point spread fired in bursts of
        // three; and a single sniper shot at speed 14 and damage 40.
        e.bossStates = new[]
        {
            new ShootingBossState { newSprite = Kit.Sprite("Shooting Boss Default"), projectile = BossBullet(),
                firePoints = Points(root, "Default Fire Point", 1.1f, -15f, 0f, 15f), moveForce = 10f, maxVelocity = 2.5f,
                fireDistance = 7f, patrolDistance = 5f, fireRate = 1f, lookSpeed = 5f },
            new ShootingBossState { newSprite = Kit.Sprite("Shooting Boss Burst Spread"), burstFire = true, numberOfRounds = 3,
                burstRate = 6f, projectile = BossBullet(), firePoints = Points(root, "Spread Fire Point", 1.1f, -30f, -15f, 0f, 15f, 30f),
                moveForce = 10f, maxVelocity = 2.5f, fireDistance = 6f, patrolDistance = 4.5f, fireRate = 0.5f, lookSpeed = 5f },
            new ShootingBossState { newSprite = Kit.Sprite("Shooting Boss Sniper"), projectile = Projectile("Sniper Shot", 14f, 40f),
                firePoints = Points(root, "Sniper Fire Point", 1.1f, 0f), moveForce = 8f, maxVelocity = 2f,
                fireDistance = 10f, patrolDistance = 7f, fireRate = 0.7f, lookSpeed = 10f },
        };
        return root;
    }

    static GameObject BurstBoss()
    {
        var e = Boss<BurstEnemyBOSS>("Burst Enemy BOSS", "BurstEnemy", 1000f, 20f, 20f);
        GameObject root = e.gameObject;
        GameObject graphics = Graphics(root, "Burst Enemy BOSS");
        e.graphics = graphics.transform;
        // The Graphics child holds one sprite, so this array has a single renderer.
        e.spriteRenderers = graphics.GetComponentsInChildren<SpriteRenderer>();
        e.burstEffect = Kit.Effect("Burst Effect", 0.3f);
        e.shieldAnimator = Shield(root, 1.05f);
        // One bullet prefab is shared by all three states.
        GameObject bullet = Projectile("Burst Boss Bullet", 5f, 20f, 0.12f);
        // Ring pairs 6 and 6 offset 30°, 4 and 4 offset 45°, and 8 and 8 offset 22.5°, giving 12,
        // 8 and 16 directions. Only the last state has no shield, and it moves and fires fastest.
        e.bossStates = new[]
        {
            new BurstBossState { newSprite = Kit.Sprite("Burst Boss Default"), shielded = true, projectile = bullet,
                firstFirePoints = Ring(root, "Default First", 1.1f, 6, 0f), secondFirePoints = Ring(root, "Default Second", 1.1f, 6, 30f),
                moveForce = 8f, maxVelocity = 2f, patrolDistance = 5f, fireRate = 0.5f, lookSpeed = 3f },
            new BurstBossState { newSprite = Kit.Sprite("Burst Boss Burst"), shielded = true, burstFire = true, numberOfRounds = 3,
                burstRate = 5f, projectile = bullet, firstFirePoints = Ring(root, "Burst First", 1.1f, 4, 0f),
                secondFirePoints = Ring(root, "Burst Second", 1.1f, 4, 45f), moveForce = 8f, maxVelocity = 2f, patrolDistance = 5f,
                fireRate = 0.4f, lookSpeed = 3f },
            new BurstBossState { newSprite = Kit.Sprite("Burst Boss Unshielded"), shielded = false, projectile = bullet,
                firstFirePoints = Ring(root, "Unshielded First", 1.1f, 8, 0f), secondFirePoints = Ring(root, "Unshielded Second", 1.1f, 8, 22.5f),
                moveForce = 12f, maxVelocity = 3f, patrolDistance = 4f, fireRate = 0.8f, lookSpeed = 4f },
        };
        return root;
    }

    static GameObject ChargeBoss()
    {
        var e = Boss<ChargeEnemyBOSS>("Charge Enemy BOSS", "ChargeEnemy", 900f, 30f, 15f);
        GameObject root = e.gameObject;
        e.shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f);
        e.boosters = new[] { Particles(root, "Booster Left"), Particles(root, "Booster Right") };
        e.chargeSound = Kit.Audio("Charge Sound", root);
        e.spriteRenderers = new[] { root.GetComponent<SpriteRenderer>() };
        // The top-level movement values match the first state's.
        e.moveForce = 10f;
        e.maxVelocity = 3f;
        // The mine is a projectile with speed 0, damage 25, radius 0.2 and lifetime 8 s. The
        // sixteen mine points are 22.5° apart at 1.2.
        e.bossStates = new[]
        {
            new ChargeBossState { newSprite = Kit.Sprite("Charge Boss Default"), moveForce = 10f, maxVelocity = 3f,
                maxVelocityWhileCharge = 11f, chargeRate = 0.5f, chargeDistance = 5f, chargeDuration = 0.6f, patrolDistance = 3.5f,
                chargeForce = 14f, lookSpeed = 5f },
            new ChargeBossState { newSprite = Kit.Sprite("Charge Boss Shoot Charge"), shooting = true, projectile = BossBullet(),
                firePoints = Points(root, "Charge Fire Point", 1.1f, -20f, 0f, 20f), moveForce = 10f, maxVelocity = 3f,
                maxVelocityWhileCharge = 11f, chargeRate = 0.5f, chargeDistance = 5.5f, chargeDuration = 0.6f, patrolDistance = 3.5f,
                chargeForce = 14f, lookSpeed = 5f },
            // Mine drops pick one of fire points 0-7 and one of 8-15.
            new ChargeBossState { newSprite = Kit.Sprite("Charge Boss Mine Dropper"), shooting = true, disableCharge = true,
                projectile = Projectile("Enemy Mine", 0f, 25f, 0.2f, 8f), firePoints = Ring(root, "Mine Point", 1.2f, 16, 0f),
                moveForce = 10f, maxVelocity = 3f, maxVelocityWhileCharge = 3f, chargeRate = 1f, chargeDistance = 8f,
                chargeDuration = 0.5f, patrolDistance = 3f, chargeForce = 0f, lookSpeed = 5f },
        };
        return root;
    }

    static GameObject FloatingBoss()
    {
        var e = Boss<FloatingEnemyBOSS>("Floating Enemy BOSS", "FloatingEnemy", 800f, 25f, 15f);
        GameObject root = e.gameObject;
        EnemyControl ec = root.GetComponent<EnemyControl>();
        // Bursts into shots when it dies.
        ec.explosive = true;
        ec.projectile = BossBullet();
        // Eight death shots, 45° apart, use the boss bullet.
        ec.firePoints = Ring(root, "Death Fire Point", 1.1f, 8, 0f);
        GameObject graphics = Graphics(root, "Floating Enemy BOSS");
        e.graphics = graphics;
        e.spriteRenderers = graphics.GetComponentsInChildren<SpriteRenderer>();
        GameObject blades = Kit.Obj("Blades", graphics);
        Sprite(blades, "Floating Boss Blades");
        // The Rotator spins only the blades sprite, at each state's rotatorSpeed: 90 while
        // shielded, 720 in blade mode.
        e.graphicRotator = blades.AddComponent<Rotator>();
        e.shieldAnimator = Shield(root, 1.05f);
        e.bossStates = new[]
        {
            new FloatingBossState { newSprite = Kit.Sprite("Floating Boss Default"), shielded = true, moveForce = 20f,
                maxVelocity = 2.5f, lookSpeed = 4f, smartMovement = true, rotatorSpeed = 90f },
            new FloatingBossState { newSprite = Kit.Sprite("Floating Boss Blade"), blade = true, moveForce = 30f,
                maxVelocity = 4f, lookSpeed = 6f, smartMovement = true, rotatorSpeed = 720f },
        };
        return root;
    }

    static GameObject LaserBoss()
    {
        // The beam's per-step damage is 0.15.
        var e = Boss<LaserEnemyBOSS>("Laser Enemy BOSS", "LaserEnemy", 1000f, 20f, 0.15f);
        GameObject root = e.gameObject;
        root.GetComponent<EnemyControl>().isLaser = true;
        e.graphics = Graphics(root, "Laser Enemy BOSS");
        e.laserSound = Kit.Audio("Laser Sound", root);
        e.shootEffect = Kit.Effect("Laser Shoot Effect", 0.5f, false);
        e.hitEffect = Kit.Effect("Laser Hit Effect", 0.5f, false);
        // One mode object a state (modeObjects uses bossStates' indices), holding that state's guns.
        string[] modes = { "Default", "Split Fire", "Spinning" };
        // One gun ahead; two guns at ±20°; or two opposite guns (0° and 180°) on a mode object
        // that the Rotator turns at 60.
        float[][] angles = { new[] { 0f }, new[] { -20f, 20f }, new[] { 0f, 180f } };
        e.modeObjects = new GameObject[3];
        e.bossStates = new LaserBossState[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject mode = Kit.Obj(modes[i] + " Mode", root);
            if (i == 2) mode.AddComponent<Rotator>().speed = 60f;
            e.modeObjects[i] = mode;
            var state = new LaserBossState
            {
                firePoints = Points(mode, "Fire Point", 1f, angles[i]),
                lineRenderer1 = LineRenderer(mode, "Laser 1"),
                chargeGlow1 = Sprite(mode, "Charge Glow 1", 0f),
                moveForce = 10f, maxVelocity = 2.5f, fireDistance = i == 2 ? 5f : 6.5f, patrolDistance = 4.5f, laserRange = 8f,
                fireRate = 0.3f, laserTime = i == 2 ? 3f : 1.5f, lookSpeed = 4f, fireLookSpeed = 0.5f, laserWidthMultiplier = 1.5f,
            };
            // A second line renderer and glow exist only for the two-gun states (1 and 2); state 0
            // leaves lineRenderer2 and chargeGlow2 null.
            if (angles[i].Length > 1)
            {
                state.lineRenderer2 = LineRenderer(mode, "Laser 2");
                state.chargeGlow2 = Sprite(mode, "Charge Glow 2", 0f);
            }
            e.bossStates[i] = state;
        }
        // The top-level fields point at state 1's objects, which has both beams.
        e.lineRenderer1 = e.bossStates[1].lineRenderer1;
        e.lineRenderer2 = e.bossStates[1].lineRenderer2;
        e.chargeGlow1 = e.bossStates[1].chargeGlow1;
        e.chargeGlow2 = e.bossStates[1].chargeGlow2;
        return root;
    }

    static GameObject SeekshotBoss()
    {
        var e = Boss<SeekshotEnemyBOSS>("Seekshot Enemy BOSS", "SeekshotEnemy", 900f, 20f, 15f);
        GameObject root = e.gameObject;
        e.shootEffect = Kit.Effect("Seekshot Shoot Effect", 0.3f);
        e.spriteRenderers = new[] { root.GetComponent<SpriteRenderer>() };
        e.bossStates = new[]
        {
            new SeekshotBossState { newSprite = Kit.Sprite("Seekshot Boss Default"), projectile = Projectile("Boss Seek Shot", 5f, 16f, 0.12f, 5f, 1f, true, 6f),
                shootEffect = Kit.Effect("Seekshot Shoot Effect", 0.3f), firePoints = Points(root, "Default Fire Point", 1.1f, -20f, 0f, 20f),
                moveForce = 10f, maxVelocity = 2.5f, fireDistance = 7f, patrolDistance = 5f, fireRate = 0.8f, lookSpeed = 5f },
            new SeekshotBossState { newSprite = Kit.Sprite("Seekshot Boss Burst"), burstFire = true, numberOfRounds = 3, burstRate = 6f,
                projectile = Projectile("Boss Seek Shot", 5f, 16f, 0.12f, 5f, 1f, true, 6f), shootEffect = Kit.Effect("Seekshot Burst Effect", 0.3f),
                firePoints = new[] { Kit.Obj("Burst Fire Point 0", root, -0.25f, 1.1f).transform, Kit.Obj("Burst Fire Point 1", root, 0.25f, 1.1f).transform }, moveForce = 10f, maxVelocity = 2.5f,
                fireDistance = 7f, patrolDistance = 5f, fireRate = 0.35f, lookSpeed = 5f },
            new SeekshotBossState { newSprite = Kit.Sprite("Seekshot Boss Big Shot"), projectile = Projectile("Big Seek Shot", 4f, 50f, 0.3f, 6f),
                shootEffect = Kit.Effect("Big Shot Effect", 0.5f), firePoints = Points(root, "Big Shot Fire Point", 1.2f, 0f),
                moveForce = 8f, maxVelocity = 2f, fireDistance = 8f, patrolDistance = 5.5f, fireRate = 0.5f, lookSpeed = 4f },
        };
        return root;
    }

    static GameObject TeleportBoss()
    {
        var e = Boss<TeleportEnemyBOSS>("Teleport Enemy BOSS", "TeleportEnemy", 900f, 25f, 15f);
        GameObject root = e.gameObject;
        GameObject graphics = Graphics(root, "Teleport Enemy BOSS");
        e.graphics = graphics;
        e.spriteRenderers = graphics.GetComponentsInChildren<SpriteRenderer>();
        e.teleportSound = Kit.Audio("Teleport Sound", root);
        e.shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f);
        e.teleportIn = Kit.Effect("Teleport In Effect", 0.6f).GetComponent<ParticleSystem>();
        e.teleportOut = Kit.Effect("Teleport Out Effect", 0.6f).GetComponent<ParticleSystem>();
        e.shieldAnimator = Shield(root, 1.05f);
        e.ogTrailTime = 0.4f;
        // One trail object a state; UpdateState shows only the current state's.
        e.trailRenderers = new[] { Trail(root, "Default Trail"), Trail(root, "Charge Trail"), Trail(root, "Normal Shot Trail") };
        // Both projectiles are shared by all three states and also set at the top level.
        GameObject shot = BossBullet(), teleportShot = Projectile("Boss Teleport Shot", 9f, 20f, 0.12f);
        e.regularProjectile = shot;
        e.teleportProjectile = teleportShot;
        e.bossStates = new[]
        {
            new TeleportBossState { newSprite = Kit.Sprite("Teleport Boss Default"), shielded = true, shootOnTeleport = true,
                regularProjectile = shot, teleportProjectile = teleportShot, shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f),
                firePoints = Points(root, "Default Fire Point", 1.1f, -15f, 0f, 15f), trailRenderers = new[] { e.trailRenderers[0].gameObject },
                chargeDistance = 5f, fireRate = 0.5f, moveForce = 10f, maxVelocity = 2.5f, fireDistance = 7f, patrolDistance = 4.5f,
                teleportRate = 0.4f, lookSpeed = 6f },
            new TeleportBossState { newSprite = Kit.Sprite("Teleport Boss Charge"), chaseEnemy = true, shootOnTeleport = true,
                regularProjectile = shot, teleportProjectile = teleportShot, shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f),
                firePoints = Points(root, "Charge Fire Point", 1.1f, 0f), trailRenderers = new[] { e.trailRenderers[1].gameObject },
                chargeDistance = 3f, fireRate = 0.5f, moveForce = 30f, maxVelocity = 6f, fireDistance = 7f, patrolDistance = 4.5f,
                teleportRate = 0.8f, lookSpeed = 6f },
            new TeleportBossState { newSprite = Kit.Sprite("Teleport Boss Normal Shot"), shootNormally = true, shootOnTeleport = false,
                regularProjectile = shot, teleportProjectile = teleportShot, shootEffect = Kit.Effect("Enemy Shoot Effect", 0.3f),
                firePoints = Points(root, "Normal Fire Point", 1.1f, -10f, 10f), trailRenderers = new[] { e.trailRenderers[2].gameObject },
                chargeDistance = 5f, fireRate = 1f, moveForce = 10f, maxVelocity = 2.5f, fireDistance = 7f, patrolDistance = 4.5f,
                teleportRate = 0.3f, lookSpeed = 6f },
        };
        return root;
    }
}

/// <summary>
/// Stands in for the boss shield's animation clips: the shield shows (object active) while the shield
/// animator's SHIELDED bool is set, as the bosses' UpdateState sets it. EnemyShield may destroy the shield.
/// </summary>
public class ShieldAnimation : MonoBehaviour
{
    public Animator animator;
    public GameObject shield;

    void Update()
    {
        // A destroyed shield compares equal to null in Unity, so the animator is no longer polled
        // once EnemyShield removes it.
        if (shield == null) return;
        bool shown = animator.GetBool("SHIELDED");
        // SetActive is called only when the flag differs from the current state, not every frame.
        if (shield.activeSelf != shown) shield.SetActive(shown);
    }
}
