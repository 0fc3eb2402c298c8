/*
 * Runs the tutorial as a single coroutine of timed steps that set hint text and toggle indicator
 * objects. At four points it spawns a wave of targets and waits until all are gone. Other waits
 * are for the special ability to become active and for turretCount, raised by TurretBox, to exceed
 * zero. Update prunes destroyed targets from currentTargets and, once a wave has finished
 * spawning, raises allTargetsDestroyed. The sequence ends by calling Die on the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    [Header("Tutorial Setup")]
    public CanvasGroup hintHudCG;
    public Text hintText;
    public GameObject target;
    public GameObject targetSpawnEffect;
    public Transform[] firstTargetPositions;
    public Transform[] secondTargetPositions;
    public Transform[] thirdTargetPositions;
    public Transform[] fourthTargetPositions;
    public GameObject specialAbilityButtonBlocker;

    [Header("Control Indicators")]
    public GameObject leftJoystickHint;
    public GameObject rightJoystickHint;
    public GameObject weaponSwitchHint;
    public GameObject specialAbilityHint;
    public GameObject levelAndXpHint;
    public GameObject killStreakHint;
    public GameObject xpMultiplierHint;
    public GameObject powerBarHint;
    public GameObject goldHint;
    public GameObject towerCrateHint;

    /// <summary>
    /// Raised by TurretBox.BuildTurret on tutorial boxes; the routine only waits for a value above
    /// zero.
    /// </summary>
    public int turretCount;

    /// <summary>
    /// Destroyed targets compare equal to null under Unity's object equality, which is how Update
    /// notices they were killed.
    /// </summary>
    List<GameObject> currentTargets = new List<GameObject>();

    bool allTargetsDestroyed = false;
    /// <summary>
    /// Stays false until SpawnTargets has placed its last target, so an empty list partway through
    /// spawning cannot end a wave early.
    /// </summary>
    bool checkingForTargets = false;

    void Start()
    {
        StartCoroutine(RunTutorial());
    }

    void Update()
    {
        currentTargets.RemoveAll(item => item == null);

        // Both flags flip together, so each wave raises allTargetsDestroyed only once.
        if (currentTargets.Count == 0 && checkingForTargets)
        {
            allTargetsDestroyed = true;
            checkingForTargets = false;
        }
    }

    #region Routines

    IEnumerator RunTutorial()
    {
        yield return new WaitForSeconds(2);
        hintText.text = "欢迎来到炫彩飞机!";
        yield return new WaitForSeconds(2);
        hintText.text = "这个简单的教程将教你基础操作.";
        yield return new WaitForSeconds(5);
        hintText.text = "首先让我们进入基本控制.";
        yield return new WaitForSeconds(2);
        hintText.text = "用你的左操纵杆移动飞机.";
        leftJoystickHint.SetActive(true);
        yield return new WaitForSeconds(8);
        leftJoystickHint.SetActive(false);
        hintText.text = "用你的右操纵杆瞄准射击.";
        rightJoystickHint.SetActive(true);
        yield return new WaitForSeconds(8);
        rightJoystickHint.SetActive(false);

        // Reset before each wave so the wait below cannot pass on the previous wave's result.
        allTargetsDestroyed = false;

        hintText.text = "现在你知道如何控制你的飞机，那试着消灭一些目标吧!";
        StartCoroutine(SpawnTargets(firstTargetPositions));

        // SpawnTargets runs alongside this; the wait passes only after Update sees the list empty
        // with checking switched on.
        yield return new WaitUntil(() => allTargetsDestroyed);

        hintText.text = "干得好!";
        yield return new WaitForSeconds(2);

        hintText.text = "炫彩飞机可以让你自定义你的武器.";
        yield return new WaitForSeconds(5);
        hintText.text = "要在武器之间切换，请使用武器切换按钮.";
        weaponSwitchHint.SetActive(true);
        yield return new WaitForSeconds(10);
        weaponSwitchHint.SetActive(false);

        allTargetsDestroyed = false;

        hintText.text = "试着用你的新武器消灭更多的目标!";
        StartCoroutine(SpawnTargets(secondTargetPositions));

        yield return new WaitUntil(() => allTargetsDestroyed);

        hintText.text = "真棒!";
        yield return new WaitForSeconds(2);

        powerBarHint.SetActive(true);
        hintText.text = "击杀敌人会给你的能量槽充能.";
        yield return new WaitForSeconds(4);
        hintText.text = "当能量槽满了，你就可以使用你的特殊能力!";
        yield return new WaitForSeconds(5);

        powerBarHint.SetActive(false);
        specialAbilityHint.SetActive(true);
        specialAbilityButtonBlocker.SetActive(false);

        hintText.text = "点击特殊能力按钮，试着消灭更多的目标!";
        // Looks up the AbilityManager again every frame until it reports abilityActive; the third
        // wave spawns only after that.
        yield return new WaitUntil(() => FindObjectOfType<AbilityManager>().abilityActive);
        specialAbilityHint.SetActive(false);

        allTargetsDestroyed = false;
        StartCoroutine(SpawnTargets(thirdTargetPositions));

        yield return new WaitUntil(() => allTargetsDestroyed);

        hintText.text = "干得好!";
        yield return new WaitForSeconds(2);

        goldHint.SetActive(true);
        hintText.text = "击杀敌人可以得到金币，可以用来购买和升级塔!";
        yield return new WaitForSeconds(7);

        towerCrateHint.SetActive(true);

        goldHint.SetActive(false);
        hintText.text = "现在，靠近武器箱并点击它.";
        // Waits until a tutorial tower box has been built at least once.
        yield return new WaitUntil(() => { return turretCount > 0; });

        towerCrateHint.SetActive(false);
        hintText.text = "现在你的炮塔开始自动攻击了!";
        yield return new WaitForSeconds(1);

        allTargetsDestroyed = false;
        StartCoroutine(SpawnTargets(fourthTargetPositions));

        yield return new WaitUntil(() => allTargetsDestroyed);

        hintText.text = "很酷，对吧?";
        yield return new WaitForSeconds(2);

        hintText.text = "在游戏过程中，炮塔可以随时进行购买和升级.";
        yield return new WaitForSeconds(5);

        levelAndXpHint.SetActive(true);
        hintText.text = "击杀敌人也可以获得XP点数.";
        yield return new WaitForSeconds(4);
        hintText.text = "获得足够的xp可以提升你的等级.";
        yield return new WaitForSeconds(4);
        hintText.text = "升级可获得升级点，可用于升级飞机!";
        yield return new WaitForSeconds(7);
        levelAndXpHint.SetActive(false);

        killStreakHint.SetActive(true);
        hintText.text = "在不受伤害的情况下击杀敌人会增加你的连击数.";
        yield return new WaitForSeconds(7);

        xpMultiplierHint.SetActive(true);
        hintText.text = "连击数越高，你获得的xp就越多!";
        yield return new WaitForSeconds(6);
        xpMultiplierHint.SetActive(false);
        killStreakHint.SetActive(false);

        hintText.text = "基本教程到此结束!";
        yield return new WaitForSeconds(3);

        hintText.text = "您可以随时在“选项”菜单中重播教程.";
        yield return new WaitForSeconds(4);

        hintText.text = "祝你好运.";
        yield return new WaitForSeconds(1);

        // Ends the tutorial by calling Die on the first PlayerController found.
        FindObjectOfType<PlayerController>().Die();
    }

    IEnumerator SpawnTargets(Transform[] spawnpoints)
    {
        // Targets appear 0.1 s apart after a 1 s delay, so a five-point array finishes spawning
        // after about 1.5 s.
        yield return new WaitForSeconds(1);

        for (int i = 0; i < spawnpoints.Length; i++)
        {
            GameObject newTarget = Instantiate(target, spawnpoints[i].position, Quaternion.identity);
            Instantiate(targetSpawnEffect, spawnpoints[i].position, Quaternion.identity);

            currentTargets.Add(newTarget);

            yield return new WaitForSeconds(0.1f);
        }

        // With an empty spawnpoints array this switches checking on with an empty list, and the
        // wave ends on the next Update.
        checkingForTargets = true;
    }

    #endregion
}
