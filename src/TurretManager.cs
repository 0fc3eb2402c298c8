/*
 * Swaps each placeholder box for a copy of the equipped tower prefab, or the first tower in the
 * tutorial. Each frame that some box has reported the player in range, it picks the nearest box
 * that isn't maxed and whose cost the player can pay. It then moves the selection sprite and
 * purchase canvas onto that box and fills in the price, label and range marker. Buy charges the
 * player and builds or upgrades that box; Cancel, and frames with no box in range, hide the
 * canvas. turretInRange is the hand-off: TurretBox.Update sets it and GetClosestTurret clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TurretManager : MonoBehaviour
{
    [Header("Tutorial")]
    public bool isTutorial;

    [Header("Unity Setup")]
    public TurretBox[] turretBoxes;
    /// <summary>
    /// The boxes actually in play; the inspector array only holds placeholders, which Start
    /// destroys.
    /// </summary>
    public List<TurretBox> turretBoxList = new List<TurretBox>();

    public GameObject selectSprite;
    public GameObject turretCanvas;

    public Transform turretRangeMarker;

    public Text info;
    public Text cost;
    public Text buttonText;

    [HideInInspector]
    public TurretBox closestBox;
    [HideInInspector]
    public bool turretInRange;

    private PlayerController player;

    [HideInInspector]
    public TurretBox currentTurretBox;

    private void Start()
    {
        player = FindObjectOfType<PlayerController>();

        if (!isTutorial)
        {
            SaveManager.Instance.currentTower = SaveManager.Instance.towers[SaveManager.Instance.state.equipedTowerIndex];
        }
        else
        {
            SaveManager.Instance.currentTower = SaveManager.Instance.towers[0];
        }

        for (int i = 0; i < turretBoxes.Length; i++)
        {
            GameObject newTurretBox = Instantiate(SaveManager.Instance.currentTower, turretBoxes[i].transform.position, Quaternion.identity);

            if (isTutorial)
            {
                newTurretBox.GetComponent<TurretBox>().isTutorialLevel = true;
            }

            turretBoxList.Add(newTurretBox.GetComponent<TurretBox>());
            // Only the placeholder is destroyed; the new box was already placed at its position.
            Destroy(turretBoxes[i].gameObject);
        }
    }

    void Update()
    {
        // GetClosestTurret clears the flag, so the selection stays up only while boxes keep
        // setting it again.
        if (turretInRange)
        {
            GetClosestTurret();
        }
        else
        {
            selectSprite.SetActive(false);
            Cancel();
        }
    }

    public void GetClosestTurret()
    {
        turretInRange = false;
        float shortestDistance = Mathf.Infinity;

        if (player != null)
        {
            var playerPosition = player.transform.position;

            foreach (TurretBox turretBox in turretBoxList)
            {
                var distance = Vector3.Distance(turretBox.transform.position, playerPosition);

                // The box must not be maxed, must be nearer than the best so far, and must cost no
                // more than the player's gold.
                if (!turretBox.maxLevelReached && distance < shortestDistance &&turretBox.cost <= player.gold)
                {
                    closestBox = turretBox;
                    shortestDistance = distance;
                }
            }

            selectSprite.SetActive(true);
            selectSprite.transform.position = closestBox.transform.position;

            turretCanvas.transform.position = closestBox.transform.position;

            // Affordability is checked again because closestBox can be a box kept from an earlier
            // pass.
            if (closestBox.cost <= player.gold)
            {
                SelectTurret(closestBox);
            }
        }
    }

    public void SelectTurret(TurretBox selectedBox)
    {
        currentTurretBox = selectedBox;

        cost.text = currentTurretBox.cost.ToString();
        info.text = currentTurretBox.turretName;
        buttonText.text = currentTurretBox.turretLevelText;

        // The marker scale is levels[turretLevel + 1].newRange × 1.65, times the same skill factor
        // the turret range uses. For example, range 3 with skill 2 gives 3 × 1.65 × 1.2 = 5.94.
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(5))
        {
            turretRangeMarker.localScale = new Vector3((currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f) * 1.5f, (currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f) * 1.5f, 1);
        }
        else if (SaveManager.Instance.IsDefensiveSkillUnlocked(2))
        {
            turretRangeMarker.localScale = new Vector3((currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f) * 1.2f, (currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f) * 1.2f, 1);
        }
        else
        {
            turretRangeMarker.localScale = new Vector3(currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f, currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f, 1);
        }

        turretCanvas.SetActive(true);
    }

    public void Buy()
    {
        // Gold is deducted at the current price before BuildTurret recomputes cost for the next
        // purchase.
        player.gold -= currentTurretBox.cost;

        currentTurretBox.BuildTurret();
        currentTurretBox = null;

        turretCanvas.SetActive(false);
    }

    public void Cancel()
    {
        currentTurretBox = null;

        turretCanvas.SetActive(false);
    }
}
