using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three turret-box prefabs, in the order of SaveManager.towerNames: each box holds its four
/// levels and the Turret prefab that it builds; the turrets fire TurretProjectiles: the gun's
/// bullets, the missile tower's slow rockets, and the laser tower's blast around itself. Built once: prefabs outlive scene loads.
/// </summary>
public static class TowerPrefabs
{
    // As the Main Menu's tower cards and hangar show them: per tower, four levels of cost (gold), damage per
    // second, shots per second and range. A shot does the level's dps over its fire rate.
    public static readonly string[] Names = { "Gun Tower", "Missile Tower", "Laser Tower" };
    // The names the turret canvas and the Main Menu show (Names are the prefabs' and sprites' names).
    public static readonly string[] DisplayNames = { "机枪塔", "导弹塔", "激光塔" };
    public static readonly int[][] Costs = { new[] { 100, 150, 250, 400 }, new[] { 150, 225, 350, 500 }, new[] { 200, 300, 450, 650 } };
    public static readonly int[][] Dps = { new[] { 10, 18, 30, 45 }, new[] { 15, 25, 40, 60 }, new[] { 20, 35, 55, 80 } };
    public static readonly int[][] FireRates = { new[] { 2, 3, 4, 5 }, new[] { 1, 1, 2, 2 }, new[] { 5, 6, 8, 10 } };
    public static readonly float[][] Ranges = { new[] { 4f, 4.5f, 5f, 5.5f }, new[] { 5f, 5.5f, 6f, 6.5f }, new[] { 3.5f, 4f, 4.5f, 5f } };
    static readonly int[] LookSpeeds = { 5, 6, 7, 8 };

    static GameObject[] boxes;

    public static GameObject[] Build()
    {
        if (boxes == null)
        {
            boxes = new GameObject[Names.Length];
            for (int i = 0; i < boxes.Length; i++) boxes[i] = Box(i);
        }
        return boxes;
    }

    static GameObject Box(int tower)
    {
        GameObject box = Kit.Prefab(Names[tower] + " Box");
        box.layer = StageScene.TurretLayer;
        Kit.Add<SpriteRenderer>(box).sprite = Kit.Sprite("Tower Crate");
        TurretBox turretBox = Kit.Add<TurretBox>(box);
        turretBox.turretName = DisplayNames[tower];
        turretBox.turretPrefab = Turret(tower);
        turretBox.buyRange = 2.5f;
        turretBox.buildEffect = Kit.Effect("Build Effect");
        turretBox.levels = new TurretBox.TurretLevels[Costs[tower].Length];
        for (int l = 0; l < turretBox.levels.Length; l++)
        {
            turretBox.levels[l] = new TurretBox.TurretLevels
            {
                cost = Costs[tower][l],
                newDamage = Mathf.RoundToInt((float)Dps[tower][l] / FireRates[tower][l]),
                newFireRate = FireRates[tower][l],
                newLookSpeed = LookSpeeds[l],
                newRange = Ranges[tower][l],
                newSprite = Kit.Sprite(Names[tower] + " Lv" + (l + 1)),
            };
        }
        // The price tag over the crate: it shows whether the box is affordable; buying goes
        // through the turret canvas of TurretManager, so it sits on no canvas of its own.
        GameObject tag = Kit.Obj("Price Tag", box, 0f, 0.8f);
        tag.layer = StageScene.TurretLayer;
        Kit.Add<Image>(tag).sprite = Kit.Sprite("Price Tag");
        turretBox.selectButton = Kit.Add<Button>(tag);
        turretBox.selectButton.image = tag.GetComponent<Image>();
        return box;
    }

    static GameObject Turret(int tower)
    {
        GameObject turretObject = Kit.Prefab(Names[tower]);
        turretObject.layer = StageScene.TurretLayer;
        GameObject graphics = Kit.Obj("Graphics", turretObject);
        graphics.layer = StageScene.TurretLayer;
        Kit.Add<SpriteRenderer>(graphics).sprite = Kit.Sprite(Names[tower] + " Lv1");
        Turret turret = Kit.Add<Turret>(turretObject);
        turret.shootSound = Kit.Audio("Shoot Sound", turretObject);
        turret.projectile = Projectile(tower);
        // The laser tower burns what comes close: a blast around itself, with no aim.
        turret.isStatic = tower == 2;
        turret.firePoints = new[] { Kit.Point(turretObject, "Fire Point", 0f, turret.isStatic ? 0f : 0.6f) };
        return turretObject;
    }

    static GameObject Projectile(int tower)
    {
        GameObject shot = Kit.Shot(Names[tower] + " Projectile", StageScene.TurretProjectileLayer, 0.1f);
        TurretProjectile projectile = Kit.Add<TurretProjectile>(shot);
        projectile.rb = shot.GetComponent<Rigidbody2D>();
        projectile.speed = tower == 1 ? 5f : 10f;
        projectile.lifetime = tower == 1 ? 3f : 1.5f;
        projectile.hitEffect = Kit.Effect(tower == 1 ? "Missile Explosion Effect" : "Turret Hit Effect");
        projectile.bounceEffect = Kit.Effect("Turret Bounce Effect");
        if (tower == 2)
        {
            projectile.blast = true;
            projectile.blastRadius = 4.25f;
            projectile.hitEffect = Kit.Effect("Laser Burn Effect");
            projectile.bigBlastEffect = Kit.Effect("Big Laser Burn Effect");
            projectile.bigestBlastEffect = Kit.Effect("Biggest Laser Burn Effect");
        }
        else
        {
            projectile.bigBlastEffect = projectile.hitEffect;
            projectile.bigestBlastEffect = projectile.hitEffect;
        }
        return shot;
    }
}
