using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 15 and 16 for each enemy prefab: it attacks the player in a loaded stage, and EnemyControl.Kill
/// pays its EnemyDrop and counts the kill. The stage's wave spawner is stopped so that only the test's
/// enemies are about.
/// </summary>
public class EnemyTests : GameTest
{
    public static IEnumerable<object[]> Classes() { return EnemyPrefabs.Names.Select(n => new object[] { n }); }

    static PlayerController LoadStage()
    {
        SceneManager.LoadScene("Stage 1");
        PlayerLoop.Step();
        Find<WaveSpawner>().enabled = false;
        PlayerLoop.Run(0.1f);
        return Find<PlayerController>();
    }

    static GameObject Spawn(string className, PlayerController player, float dx = 3.5f)
    {
        return Object.Instantiate(EnemyPrefabs.Get(className), player.transform.position + new Vector3(dx, 0f, 0f), Quaternion.identity);
    }

    [Theory]
    [MemberData(nameof(Classes))]
    public void EnemyAttacksThePlayerAndPaysItsDropWhenKilled(string className)
    {
        PlayerController player = LoadStage();
        float health = player.health;
        GameObject enemy = Spawn(className, player);
        Assert.Equal("Enemy", enemy.tag);

        float time = 0f;
        while (player.health >= health && time < 30f)
        {
            PlayerLoop.Step();
            time += PlayerLoop.StepSeconds;
        }
        Assert.True(player.health < health, className + " did not hurt the player in 30 s");
        Assert.True(enemy != null, className + " is gone");

        var control = enemy.GetComponent<EnemyControl>();
        EnemyDrop drop = control.enemyDrop;
        var state = SaveManager.Instance.state;
        int gold = player.gold, xpEarned = state.xpEarned, crystals = state.crystals, multiplier = state.xpMultiplier;
        float power = player.power;
        int kills = Find<GameOverMenu>().enemiesKilled;

        control.TakeDamage(control.health + 1f, false);
        PlayerLoop.Step();

        Assert.True(enemy == null, className + " did not die");
        Assert.Equal(gold + drop.gold, player.gold);
        Assert.Equal(Mathf.Min(power + drop.power, 80f), player.power, 3);
        Assert.Equal(xpEarned + drop.xp * multiplier, state.xpEarned);
        Assert.Equal(crystals + drop.crystals, state.crystals);
        Assert.Equal(kills + 1, Find<GameOverMenu>().enemiesKilled);
        Assert.True(drop.gold > 0 && drop.xp > 0 && drop.power > 0);
        if (control.isBossEnemy) Assert.False(Find<WaveSpawner>().bossFight);
        PlayerLoop.Run(1f);
    }

    [Fact]
    public void ASecondBossBecomesItsRegularForm()
    {
        PlayerController player = LoadStage();
        GameObject first = Spawn("ShootingEnemyBOSS", player);
        PlayerLoop.Step();
        Assert.True(Find<WaveSpawner>().bossFight);

        foreach (string boss in EnemyPrefabs.Names.Where(n => n.EndsWith("BOSS") && n != "ShootingEnemyBOSS"))
        {
            GameObject second = Spawn(boss, player, -3.5f);
            PlayerLoop.Step();
            PlayerLoop.Step();
            Assert.True(second == null, boss + " stayed");
            string regular = boss.Substring(0, boss.Length - 4);
            GameObject replacement = Object.FindObjectsOfType<EnemyControl>().Select(c => c.gameObject)
                .FirstOrDefault(g => g.GetComponents<MonoBehaviour>().Any(m => m.GetType().Name == regular));
            Assert.True(replacement != null, boss + " left no " + regular);
            Object.Destroy(replacement);
            PlayerLoop.Step();
        }
        Assert.True(first != null);
    }

    [Fact]
    public void BossShieldShowsInShieldedStatesOnly()
    {
        PlayerController player = LoadStage();
        GameObject boss = Spawn("TeleportEnemyBOSS", player, 5f);
        PlayerLoop.Run(0.2f);
        GameObject shield = boss.GetComponentInChildren<EnemyShield>(true).gameObject;
        Assert.True(shield.activeInHierarchy);

        // The second state (CHARGE) is unshielded.
        PlayerLoop.Run(boss.GetComponent<TeleportEnemyBOSS>().stateDuration);
        Assert.False(shield.activeInHierarchy);
    }
}
