/*
 * Loads Stage 1 with its wave spawner switched off, places enemy prefabs a few units beside the
 * player, and advances the game in fixed PlayerLoop steps while watching health, positions and the
 * stage's kill and boss state. LoadStage and Spawn are shared by every test. Elapsed time is
 * counted by adding PlayerLoop.StepSeconds per step, so every limit is in simulated seconds.
 * Teleports measures movement per step to tell a jump from ordinary flight. Any exception the game
 * logs fails the test when GameTest disposes it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 15 for each enemy prefab: it attacks the player in a loaded stage, and dies to damage, which
/// counts the kill (and ends the boss fight for a boss). The stage's wave spawner is stopped so that only the test's
/// enemies are about.
/// </summary>
public class EnemyTests : GameTest
{
    /// <summary>
    /// Each name becomes a one-argument row, so the theory runs once per enemy prefab.
    /// </summary>
    public static IEnumerable<object[]> Classes() { return EnemyPrefabs.Names.Select(n => new object[] { n }); }

    static PlayerController LoadStage()
    {
        SceneManager.LoadScene("Stage 1");
        // One step lets the loaded scene become active so Find sees its WaveSpawner. The spawner
        // is disabled before time runs, so no wave has started.
        PlayerLoop.Step();
        Find<WaveSpawner>().enabled = false;
        PlayerLoop.Run(0.1f);
        return Find<PlayerController>();
    }

    static GameObject Spawn(string className, PlayerController player, float dx = 3.5f)
    {
        // The default offset of 3.5 units puts the enemy to the player's right. The boss test
        // passes -3.5 to put the second boss on the left.
        return Object.Instantiate(EnemyPrefabs.Get(className), player.transform.position + new Vector3(dx, 0f, 0f), Quaternion.identity);
    }

    [Theory]
    [MemberData(nameof(Classes))]
    public void EnemyAttacksThePlayerAndCountsAsAKillWhenItDies(string className)
    {
        PlayerController player = LoadStage();
        float health = player.health;
        GameObject enemy = Spawn(className, player);
        Assert.Equal("Enemy", enemy.tag);

        float time = 0f;
        // Stops at the first step that lowers the player's health, or after 30 simulated seconds.
        while (player.health >= health && time < 30f)
        {
            PlayerLoop.Step();
            time += PlayerLoop.StepSeconds;
        }
        Assert.True(player.health < health, className + " did not hurt the player in 30 s");
        Assert.True(enemy != null, className + " is gone");

        var control = enemy.GetComponent<EnemyControl>();
        int kills = Find<GameOverMenu>().enemiesKilled;

        // Damage of health plus one kills in a single call, whatever the class's health is.
        control.TakeDamage(control.health + 1f, false);
        PlayerLoop.Step();

        // After a step the destroyed object compares equal to null through Unity's overloaded
        // equality.
        Assert.True(enemy == null, className + " did not die");
        Assert.Equal(kills + 1, Find<GameOverMenu>().enemiesKilled);
        // Only bosses touch WaveSpawner.bossFight, so the check is skipped for regular classes.
        if (control.isBossEnemy) Assert.False(Find<WaveSpawner>().bossFight);
        // One more second lets any callback that runs after the death fire, so a late exception is
        // logged and fails Dispose.
        PlayerLoop.Run(1f);
    }

    [Fact]
    public void ASecondBossBecomesItsRegularForm()
    {
        PlayerController player = LoadStage();
        GameObject first = Spawn("ShootingEnemyBOSS", player);
        // One step lets the first boss register and start the boss fight.
        PlayerLoop.Step();
        Assert.True(Find<WaveSpawner>().bossFight);

        // The regular form is named by dropping the four-letter BOSS suffix, e.g. ChargeEnemyBOSS
        // becomes ChargeEnemy.
        foreach (string boss in EnemyPrefabs.Names.Where(n => n.EndsWith("BOSS") && n != "ShootingEnemyBOSS"))
        {
            GameObject second = Spawn(boss, player, -3.5f);
            PlayerLoop.Step();
            PlayerLoop.Step();
            // With a boss already fighting, every other boss must be gone within two steps.
            Assert.True(second == null, boss + " stayed");
            string regular = boss.Substring(0, boss.Length - 4);
            GameObject replacement = Object.FindObjectsOfType<EnemyControl>().Select(c => c.gameObject)
                .FirstOrDefault(g => g.GetComponents<MonoBehaviour>().Any(m => m.GetType().Name == regular));
            Assert.True(replacement != null, boss + " left no " + regular);
            // The replacement is destroyed before the next boss, so FirstOrDefault cannot pick up
            // the previous one.
            Object.Destroy(replacement);
            PlayerLoop.Step();
        }
        Assert.True(first != null);
    }

    [Fact]
    public void AChargeBossKeepsItsStatesTopSpeedAfterACharge()
    {
        PlayerController player = LoadStage();
        var boss = Spawn("ChargeEnemyBOSS", player).GetComponent<ChargeEnemyBOSS>();
        // Lowering the first state's top speed to 4 makes it differ from the charge speed. At
        // every step maxVelocity must then be one of the two values, never a stale one.
        boss.bossStates[0].maxVelocity = 4f;
        bool charged = false;
        for (float t = 0f; t < 8f; t += PlayerLoop.StepSeconds)
        {
            PlayerLoop.Step();
            charged |= boss.maxVelocity == boss.maxVelocityWhileCharge;
            Assert.Contains(boss.maxVelocity, new[] { 4f, boss.maxVelocityWhileCharge });
        }
        Assert.True(charged);
    }

    /// <summary>
    /// A move of more than one unit within one step counts as a teleport. With stun set, zero
    /// damage that stuns is dealt before every step, so the enemy stays stunned throughout.
    /// </summary>
    static bool Teleports(GameObject enemy, float seconds, bool stun = false)
    {
        for (float t = 0f; t < seconds; t += PlayerLoop.StepSeconds)
        {
            if (stun) enemy.GetComponent<EnemyControl>().TakeDamage(0f, true);
            Vector3 last = enemy.transform.position;
            PlayerLoop.Step();
            if ((enemy.transform.position - last).magnitude > 1f) return true;
        }
        return false;
    }

    [Fact]
    public void ATeleportEnemyJumpsOnlyWithinFireDistanceAndNotWhileStunned()
    {
        PlayerController player = LoadStage();
        GameObject enemy = Spawn("TeleportEnemy", player);
        Assert.True(Teleports(enemy, 10f));
        // Fourteen units to the right is beyond the enemy's fire distance, so no jump is allowed
        // for 2.5 s.
        enemy.transform.position = player.transform.position + new Vector3(14f, 0f, 0f);
        Assert.False(Teleports(enemy, 2.5f), "teleported from beyond fireDistance");
        Object.Destroy(enemy);

        GameObject chaser = Spawn("TeleportEnemy", player, -3.5f);
        // A chasing teleporter is used for the stun check, after it has been shown to jump
        // unstunned.
        chaser.GetComponent<TeleportEnemy>().chaseEnemy = true;
        Assert.True(Teleports(chaser, 10f));
        Assert.False(Teleports(chaser, 2.5f, true), "teleported while stunned");
    }

    [Fact]
    public void ALaserEnemyStunnedWhileFiringRecovers()
    {
        PlayerController player = LoadStage();
        GameObject enemy = Spawn("LaserEnemy", player);
        LineRenderer beam = enemy.GetComponentInChildren<LineRenderer>();
        // Waits up to 20 s for the beam to turn on, then stuns the enemy mid-fire.
        for (float t = 0f; !beam.enabled && t < 20f; t += PlayerLoop.StepSeconds) PlayerLoop.Step();
        Assert.True(beam.enabled);
        // The stun ends before laserTime does; the beam's end must not tear it down again (no exception).
        enemy.GetComponent<EnemyControl>().TakeDamage(0f, true);
        PlayerLoop.Run(2f);
    }
}
