/*
 * Runs an in-game store where crystals, kept in the SaveManager save state, buy weapons, trails,
 * ships, abilities and towers. Each category has its own panel and its own array of StoreItem
 * buttons. At start, MainButtonUpdate draws owned and free items, and UpdateButtons then runs
 * every 0.1 seconds to enable the buttons the player can afford. Picking an unowned item goes
 * through an On*Select handler to BuyMenu, which records the category code and highlights the
 * button; ConfirmPurchase or CancelPurchase then acts on that shared state. Panel switches fade
 * one canvas out through DisableCanvas while another loads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StoreControl : MonoBehaviour
{
    /// <summary>
    /// Switched on by DisableCanvas for the length of each fade, so clicks are caught while an
    /// outgoing canvas is still visible.
    /// </summary>
    [Header("Raycast Blocker UI")]
    public GameObject raycastBlocker;

    /// <summary>
    /// Start fetches a Canvas, a GraphicRaycaster and an Animator from each of these objects, so
    /// every panel needs all three on the same object.
    /// </summary>
    [Header("Panel References")]
    public GameObject mainPanel;
    public GameObject weaponPanel;
    public GameObject trailPanel;
    public GameObject shipPanel;
    public GameObject abilityPanel;
    public GameObject towerPanel;

    /// <summary>
    /// The confirm dialog; buyText receives the cost prompt that BuyMenu builds.
    /// </summary>
    [Header("Buy Menu References")]
    public GameObject buyMenu;
    public Text buyText;

    /// <summary>
    /// Every owned item gets equipedSprite, whether it was bought, is free, or is equipped.
    /// </summary>
    [Header("Sprites and Colors")]
    public Sprite normalSprite;
    public Sprite equipedSprite;

    /// <summary>
    /// Index i in each array is the item index passed to SaveManager's unlock and ownership calls
    /// and stored as the equipped index, so array order must match the save data.
    /// </summary>
    [Header("Button List References")]
    public StoreItem[] weaponButtons;
    public StoreItem[] trailButtons;
    public StoreItem[] shipButtons;
    public StoreItem[] abilityButtons;
    public StoreItem[] towerButtons;

    /// <summary>
    /// Holds the index last passed to the matching On*Select handler. BuyMenu, ConfirmPurchase and
    /// CancelPurchase all act on it, so it must be set before the buy dialog opens.
    /// </summary>
    private int selectedWeaponIndex;
    private int selectedTrailIndex;
    private int selectedShipIndex;
    private int selectedAbilityIndex;
    private int selectedTowerIndex;

    /// <summary>
    /// Cached in Start from the panel objects. The Canvas controls whether the panel is visible and
    /// the GraphicRaycaster controls whether it takes clicks, so the two are switched separately
    /// during fades.
    /// </summary>
    private Canvas mainPanelC;
    private GraphicRaycaster mainPanelGR;

    private Canvas weaponPanelC;
    private GraphicRaycaster weaponPanelGR;

    private Canvas trailPanelC;
    private GraphicRaycaster trailPanelGR;

    private Canvas shipPanelC;
    private GraphicRaycaster shipPanelGR;

    private Canvas abilityPanelC;
    private GraphicRaycaster abilityPanelGR;

    private Canvas towerPanelC;
    private GraphicRaycaster towerPanelGR;

    private Canvas buyMenuC;
    private GraphicRaycaster buyMenuGR;

    /// <summary>
    /// Play calls on these Animators name states such as "Main Panel Fade" and "Weapon Panel Load",
    /// so those state names must exist in each controller.
    /// </summary>
    private Animator mainPanelA;
    private Animator weaponPanelA;
    private Animator trailPanelA;
    private Animator shipPanelA;
    private Animator abilityPanelA;
    private Animator towerPanelA;
    private Animator buyMenuA;

    private SelectedWeaponsPanel selectedWeaponsPanel;

    /// <summary>
    /// Category code set by BuyMenu: "W", "Tr", "S", "A" or "To". ConfirmPurchase and
    /// CancelPurchase branch on it, and any other value makes them act on no item.
    /// </summary>
    private string itemTypeToBuy;
    /// <summary>
    /// The button BuyMenu enlarged. ConfirmPurchase plays a ParticleSystem taken from it, so that
    /// object needs one.
    /// </summary>
    private GameObject currentlySelectedButton;

    /// <summary>
    /// One store entry as set up in the Inspector. A cost of 0 marks the item as free, and
    /// MainButtonUpdate unlocks free items in the save on every start.
    /// </summary>
    [System.Serializable]
    public class StoreItem
    {
        public int cost;
        public Image buttonImage;
        /// <summary>
        /// Shows the price. Once the item is owned, the first Image found on it or below it is
        /// hidden.
        /// </summary>
        public Text price;
        public Button button;
    }

    /// <summary>
    /// Components must be cached before any button or panel method runs, because those methods use
    /// the cached fields without checks.
    /// </summary>
    private void Start()
    {
        mainPanelC = mainPanel.GetComponent<Canvas>();
        mainPanelGR = mainPanel.GetComponent<GraphicRaycaster>();

        weaponPanelC = weaponPanel.GetComponent<Canvas>();
        weaponPanelGR = weaponPanel.GetComponent<GraphicRaycaster>();

        trailPanelC = trailPanel.GetComponent<Canvas>();
        trailPanelGR = trailPanel.GetComponent<GraphicRaycaster>();

        shipPanelC = shipPanel.GetComponent<Canvas>();
        shipPanelGR = shipPanel.GetComponent<GraphicRaycaster>();

        abilityPanelC = abilityPanel.GetComponent<Canvas>();
        abilityPanelGR = abilityPanel.GetComponent<GraphicRaycaster>();

        towerPanelC = towerPanel.GetComponent<Canvas>();
        towerPanelGR = towerPanel.GetComponent<GraphicRaycaster>();

        buyMenuC = buyMenu.GetComponent<Canvas>();
        buyMenuGR = buyMenu.GetComponent<GraphicRaycaster>();

        mainPanelA = mainPanel.GetComponent<Animator>();
        weaponPanelA = weaponPanel.GetComponent<Animator>();
        trailPanelA = trailPanel.GetComponent<Animator>();
        shipPanelA = shipPanel.GetComponent<Animator>();
        abilityPanelA = abilityPanel.GetComponent<Animator>();
        towerPanelA = towerPanel.GetComponent<Animator>();
        buyMenuA = buyMenu.GetComponent<Animator>();

        // Draws the buttons from ownership and unlocks free items before the equipped items are
        // applied.
        MainButtonUpdate();

        // Re-applies the saved equipped indices. Each Set call writes the same index back to the
        // state and gives that button the owned look, and an index outside its button array throws
        // here.
        SetShip(SaveManager.Instance.state.equipedShipIndex);
        SetTrail(SaveManager.Instance.state.equipedTrailIndex);
        SetAbility(SaveManager.Instance.state.equipedAbilityIndex);
        SetTower(SaveManager.Instance.state.equipedTowerIndex);

        selectedWeaponsPanel = FindObjectOfType<SelectedWeaponsPanel>();
        selectedWeaponsPanel.FirstWeaponSlotUpdate();

        // The method is invoked by name, so renaming UpdateButtons means changing this string too.
        // It runs at once and then every 0.1 seconds for as long as the component is active.
        InvokeRepeating("UpdateButtons", 0f, 0.1f);
    }

    /// <summary>
    /// Each item has one of three outcomes. Free items are unlocked and drawn as owned, owned items
    /// are drawn as owned, and the rest show their cost and start non-interactable until
    /// UpdateButtons finds enough crystals. The five loops differ only in the array and the
    /// SaveManager calls they use.
    /// </summary>
    public void MainButtonUpdate()
    {
        for (int i = 0; i < weaponButtons.Length; i++)
        {
            // For example, a cost of 0 unlocks index i in the save, so a free item counts as owned
            // from then on even though it was never bought.
            if (weaponButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockWeapon(i);

                weaponButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                weaponButtons[i].buttonImage.sprite = equipedSprite;
                weaponButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsWeaponOwned(i))
            {
                weaponButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                weaponButtons[i].buttonImage.sprite = equipedSprite;
                weaponButtons[i].price.text = string.Empty;
            }
            else
            {
                // For example, a cost of 300 shows "300", and the button stays disabled until the
                // balance reaches 300.
                weaponButtons[i].price.text = weaponButtons[i].cost.ToString();
                weaponButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < trailButtons.Length; i++)
        {
            if (trailButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockTrail(i);

                trailButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                trailButtons[i].buttonImage.sprite = equipedSprite;
                trailButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsTrailOwned(i))
            {
                trailButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                trailButtons[i].buttonImage.sprite = equipedSprite;
                trailButtons[i].price.text = string.Empty;
            }
            else
            {
                trailButtons[i].price.text = trailButtons[i].cost.ToString();
                trailButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < shipButtons.Length; i++)
        {
            if (shipButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockShip(i);

                shipButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                shipButtons[i].buttonImage.sprite = equipedSprite;
                shipButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsShipOwned(i))
            {
                shipButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                shipButtons[i].buttonImage.sprite = equipedSprite;
                shipButtons[i].price.text = string.Empty;
            }
            else
            {
                shipButtons[i].price.text = shipButtons[i].cost.ToString();
                shipButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < abilityButtons.Length; i++)
        {
            if (abilityButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockAbility(i);

                abilityButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                abilityButtons[i].buttonImage.sprite = equipedSprite;
                abilityButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsAbilityOwned(i))
            {
                abilityButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                abilityButtons[i].buttonImage.sprite = equipedSprite;
                abilityButtons[i].price.text = string.Empty;
            }
            else
            {
                abilityButtons[i].price.text = abilityButtons[i].cost.ToString();
                abilityButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < towerButtons.Length; i++)
        {
            if (towerButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockTower(i);

                towerButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                towerButtons[i].buttonImage.sprite = equipedSprite;
                towerButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsTowerOwned(i))
            {
                towerButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                towerButtons[i].buttonImage.sprite = equipedSprite;
                towerButtons[i].price.text = string.Empty;
            }
            else
            {
                towerButtons[i].price.text = towerButtons[i].cost.ToString();
                towerButtons[i].button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Only turns interactable on or off; it never touches sprites or text. An affordable item is
    /// enabled whether owned or not, but an unaffordable item is disabled only when unowned, so
    /// owned items keep whatever state they had.
    /// </summary>
    public void UpdateButtons()
    {
        for (int i = 0; i < weaponButtons.Length; i++)
        {
            // With 120 crystals, a 100-cost item is enabled, an unowned 150-cost item is disabled,
            // and an owned 150-cost item is left as it was.
            if (SaveManager.Instance.state.crystals >= weaponButtons[i].cost)
            {
                weaponButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsWeaponOwned(i))
            {
                weaponButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < trailButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= trailButtons[i].cost)
            {
                trailButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsTrailOwned(i))
            {
                trailButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < shipButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= shipButtons[i].cost)
            {
                shipButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsShipOwned(i))
            {
                shipButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < abilityButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= abilityButtons[i].cost)
            {
                abilityButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsAbilityOwned(i))
            {
                abilityButtons[i].button.interactable = false;
            }
        }

        for (int i = 0; i < towerButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= towerButtons[i].cost)
            {
                towerButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsTowerOwned(i))
            {
                towerButtons[i].button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Every To*Panel and BTMP method follows the same pattern. The outgoing raycaster goes off
    /// first so that panel takes no clicks while it fades, its canvas stays on for 0.5 seconds so
    /// the fade is visible, and the incoming canvas is enabled before its load animation plays.
    /// </summary>
    public void ToWeaponPanel()
    {
        mainPanelGR.enabled = false;
        // Layer -1 makes Unity play the first state with this name, and a normalized time of 0
        // restarts the clip even if it is already playing.
        mainPanelA.Play("Main Panel Fade", -1, 0f);
        // The canvas is hidden after 0.5 seconds whatever the clip's length, so a fade longer than
        // that is cut off.
        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        weaponPanelC.enabled = true;
        weaponPanelA.Play("Weapon Panel Load", -1, 0f); 
        weaponPanelGR.enabled = true;
    }

    public void ToTrailPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        trailPanelC.enabled = true;
        trailPanelA.Play("Trail Panel Load", -1, 0f);
        trailPanelGR.enabled = true;
    }

    public void ToShipPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        shipPanelC.enabled = true;
        shipPanelA.Play("Ship Panel Load", -1, 0f);
        shipPanelGR.enabled = true;
    }

    public void ToAbilityPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        abilityPanelC.enabled = true;
        abilityPanelA.Play("Ability Panel Load", -1, 0f);
        abilityPanelGR.enabled = true;
    }

    public void ToTowerPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        towerPanelC.enabled = true;
        towerPanelA.Play("Tower Panel Load", -1, 0f);
        towerPanelGR.enabled = true;
    }

    /// <summary>
    /// Does the reverse of the To*Panel methods and returns to the main panel; the five BTMP
    /// methods differ only in which panel fades out.
    /// </summary>
    public void BTMPFromWeapon()
    {
        weaponPanelGR.enabled = false;
        weaponPanelA.Play("Weapon Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(weaponPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    public void BTMPFromTrail()
    {
        trailPanelGR.enabled = false;
        trailPanelA.Play("Trail Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(trailPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    public void BTMPFromShip()
    {
        shipPanelGR.enabled = false;
        shipPanelA.Play("Ship Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(shipPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    public void BTMPAbility()
    {
        abilityPanelGR.enabled = false;
        abilityPanelA.Play("Ability Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(abilityPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    public void BTMPTower()
    {
        towerPanelGR.enabled = false;
        towerPanelA.Play("Tower Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(towerPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    /// <summary>
    /// Highlights the chosen button, writes the prompt and opens the dialog. For trails, ships,
    /// abilities and towers, the equipped button keeps its scale when the others are reset, while
    /// the weapon branch resets every button except the selected one. An unmatched code leaves the
    /// text and itemTypeToBuy unchanged but still opens the dialog.
    /// </summary>
    public void BuyMenu(string typeOfItem)
    {
        if (typeOfItem == "W")
        {
            for (int i = 0; i < weaponButtons.Length; i++)
            {
                if (selectedWeaponIndex != i)
                {
                    weaponButtons[i].button.gameObject.transform.localScale = Vector3.one;
                }
            }
            // Scales x and y up by 7.5 percent and keeps z at 1; ConfirmPurchase and
            // CancelPurchase set the scale back to Vector3.one.
            weaponButtons[selectedWeaponIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);
            currentlySelectedButton = weaponButtons[selectedWeaponIndex].button.gameObject;

            // The prompt carries the cost, so a cost of 250 puts 250 into the message.
            buyText.text = "是否花费 " + weaponButtons[selectedWeaponIndex].cost.ToString() + " 水晶购买此武器?";
            itemTypeToBuy = typeOfItem;
        }
        else if(typeOfItem == "Tr")
        {
            for (int i = 0; i < trailButtons.Length; i++)
            {
                if (selectedTrailIndex != i)
                {
                    // The equipped trail keeps whatever scale it has, so only other unselected
                    // buttons are reset.
                    if (i != SaveManager.Instance.state.equipedTrailIndex)
                    {
                        trailButtons[i].button.gameObject.transform.localScale = Vector3.one;
                    }
                }
            }
            trailButtons[selectedTrailIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);
            currentlySelectedButton = trailButtons[selectedTrailIndex].button.gameObject;

            buyText.text = "是否花费 " + trailButtons[selectedTrailIndex].cost.ToString() + " 水晶购买此拖尾?";
            itemTypeToBuy = typeOfItem;
        }
        else if(typeOfItem == "S")
        {
            for (int i = 0; i < shipButtons.Length; i++)
            {
                if (selectedShipIndex != i)
                {
                    if(i != SaveManager.Instance.state.equipedShipIndex)
                    {
                        shipButtons[i].button.gameObject.transform.localScale = Vector3.one;
                    }
                }
            }
            shipButtons[selectedShipIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);
            currentlySelectedButton = shipButtons[selectedShipIndex].button.gameObject;

            buyText.text = "是否花费 " + shipButtons[selectedShipIndex].cost.ToString() + " 水晶购买此飞机?";
            itemTypeToBuy = typeOfItem;
        }
        else if(typeOfItem == "A")
        {
            for (int i = 0; i < abilityButtons.Length; i++)
            {
                if (selectedAbilityIndex != i)
                {
                    if(i != SaveManager.Instance.state.equipedAbilityIndex)
                    {
                        abilityButtons[i].button.gameObject.transform.localScale = Vector3.one;
                    }
                }
            }
            abilityButtons[selectedAbilityIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);
            currentlySelectedButton = abilityButtons[selectedAbilityIndex].button.gameObject;

            buyText.text = "是否花费 " + abilityButtons[selectedAbilityIndex].cost.ToString() + " 水晶购买此能力?";
            itemTypeToBuy = typeOfItem;
        }
        else if(typeOfItem == "To")
        {
            for (int i = 0; i < towerButtons.Length; i++)
            {
                if (selectedTowerIndex != i)
                {
                    if(i != SaveManager.Instance.state.equipedTowerIndex)
                    { 
                        towerButtons[i].button.gameObject.transform.localScale = Vector3.one;
                    }
                }
            }

            towerButtons[selectedTowerIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);
            currentlySelectedButton = towerButtons[selectedTowerIndex].button.gameObject;

            buyText.text = "是否花费 " + towerButtons[selectedTowerIndex].cost.ToString() + " 水晶购买此炮塔?";
            itemTypeToBuy = typeOfItem;
        }

        // The dialog is opened directly here, while closing it goes through DisableCanvas so its
        // fade can play.
        buyMenuGR.enabled = true;
        buyMenuA.Play("Buy Menu Load", -1, 0f);
        buyMenuC.enabled = true;
    }

    /// <summary>
    /// Must follow BuyMenu, which sets itemTypeToBuy and currentlySelectedButton; the particle call
    /// after the branches dereferences that button. The cost is subtracted here without being
    /// compared to the balance, because affordability is handled earlier through UpdateButtons'
    /// interactable state.
    /// </summary>
    public void ConfirmPurchase()
    {
        if (itemTypeToBuy == "W")
        {
            // Unlocks the item in the save, then draws the button the way MainButtonUpdate's owned
            // case does. For example, 500 crystals and a cost of 200 leave 300.
            SaveManager.Instance.UnlockWeapon(selectedWeaponIndex);

            weaponButtons[selectedWeaponIndex].button.gameObject.transform.localScale = Vector3.one;
            weaponButtons[selectedWeaponIndex].buttonImage.sprite = equipedSprite;
            weaponButtons[selectedWeaponIndex].price.text = string.Empty;
            weaponButtons[selectedWeaponIndex].price.GetComponentInChildren<Image>().enabled = false;

            SaveManager.Instance.state.crystals -= weaponButtons[selectedWeaponIndex].cost;
        }
        else if(itemTypeToBuy == "Tr")
        {
            SaveManager.Instance.UnlockTrail(selectedTrailIndex);

            trailButtons[selectedTrailIndex].button.gameObject.transform.localScale = Vector3.one;
            trailButtons[selectedTrailIndex].buttonImage.sprite = equipedSprite;
            trailButtons[selectedTrailIndex].price.text = string.Empty;
            trailButtons[selectedTrailIndex].price.GetComponentInChildren<Image>().enabled = false;

            SaveManager.Instance.state.crystals -= trailButtons[selectedTrailIndex].cost;
        }
        else if(itemTypeToBuy == "S")
        {
            SaveManager.Instance.UnlockShip(selectedShipIndex);

            shipButtons[selectedShipIndex].button.gameObject.transform.localScale = Vector3.one;
            shipButtons[selectedShipIndex].buttonImage.sprite = equipedSprite;
            shipButtons[selectedShipIndex].price.text = string.Empty;
            shipButtons[selectedShipIndex].price.GetComponentInChildren<Image>().enabled = false;

            SaveManager.Instance.state.crystals -= shipButtons[selectedShipIndex].cost;
        }
        else if(itemTypeToBuy == "A")
        {
            SaveManager.Instance.UnlockAbility(selectedAbilityIndex);

            abilityButtons[selectedAbilityIndex].button.gameObject.transform.localScale = Vector3.one;
            abilityButtons[selectedAbilityIndex].buttonImage.sprite = equipedSprite;
            abilityButtons[selectedAbilityIndex].price.text = string.Empty;
            abilityButtons[selectedAbilityIndex].price.GetComponentInChildren<Image>().enabled = false;

            SaveManager.Instance.state.crystals -= abilityButtons[selectedAbilityIndex].cost;
        }

        else if(itemTypeToBuy == "To")
        {
            SaveManager.Instance.UnlockTower(selectedTowerIndex);

            towerButtons[selectedTowerIndex].button.gameObject.transform.localScale = Vector3.one;
            towerButtons[selectedTowerIndex].buttonImage.sprite = equipedSprite;
            towerButtons[selectedTowerIndex].price.text = string.Empty;
            towerButtons[selectedTowerIndex].price.GetComponentInChildren<Image>().enabled = false;

            SaveManager.Instance.state.crystals -= towerButtons[selectedTowerIndex].cost;
        }

        // The sound, particles and closing run after whichever branch matched, and also when none
        // did.
        SaveManager.Instance.buySound.Play();
        currentlySelectedButton.GetComponent<ParticleSystem>().Play();
        buyMenuGR.enabled = false;
        buyMenuA.Play("Buy Menu Fade", -1, 0f);
        StartCoroutine(DisableCanvas(buyMenuC, 0.5f));
    }

    /// <summary>
    /// Undoes only the highlight from BuyMenu; the save state, the balance and the selected index
    /// stay as they are.
    /// </summary>
    public void CancelPurchase()
    {
        switch (itemTypeToBuy)
        {
            case "W":
                weaponButtons[selectedWeaponIndex].button.gameObject.transform.localScale = Vector3.one;
                break;
            case "Tr":
                trailButtons[selectedTrailIndex].button.gameObject.transform.localScale = Vector3.one;
                break;
            case "S":
                shipButtons[selectedShipIndex].button.gameObject.transform.localScale = Vector3.one;
                break;
            case "A":
                abilityButtons[selectedAbilityIndex].button.gameObject.transform.localScale = Vector3.one;
                break;
            case "To":
                towerButtons[selectedTowerIndex].button.gameObject.transform.localScale = Vector3.one;
                break;
        }

        buyMenuGR.enabled = false;
        buyMenuA.Play("Buy Menu Fade", -1, 0f);
        StartCoroutine(DisableCanvas(buyMenuC, 0.5f));
    }

    /// <summary>
    /// Records the index for BuyMenu and opens the dialog only for an unowned weapon; for an owned
    /// weapon this method does nothing more. The other On*Select handlers work the same way with
    /// their own category code.
    /// </summary>
    public void OnWeaponSelect(int currentIndex)
    {
        selectedWeaponIndex = currentIndex;

        if (SaveManager.Instance.IsWeaponOwned(currentIndex))
        {

        }
        else
        {
            BuyMenu("W");
        }
    }

    /// <summary>
    /// Marks a trail as equipped in the save state and draws its button as owned, without hiding
    /// the price icon or changing other buttons. In this class it is called only from Start, as are
    /// SetShip, SetAbility and SetTower.
    /// </summary>
    private void SetTrail(int index)
    {
        SaveManager.Instance.state.equipedTrailIndex = index;
        trailButtons[index].price.text = string.Empty;
        trailButtons[index].buttonImage.sprite = equipedSprite;
    }

    public void OnTrailSelect(int currentIndex)
    {
        selectedTrailIndex = currentIndex;

        if (SaveManager.Instance.IsTrailOwned(currentIndex))
        {

        }
        else
        {
            BuyMenu("Tr");
        }
    }

    private void SetShip(int index)
    {
        SaveManager.Instance.state.equipedShipIndex = index;
        shipButtons[index].price.text = string.Empty;
        shipButtons[index].buttonImage.sprite = equipedSprite;
    }

    public void OnShipSelect(int currentIndex)
    {
        selectedShipIndex = currentIndex;

        if (SaveManager.Instance.IsShipOwned(currentIndex))
        {

        }
        else
        {
            BuyMenu("S");
        }
    }

    private void SetAbility(int index)
    {
        SaveManager.Instance.state.equipedAbilityIndex = index;
        abilityButtons[index].price.text = string.Empty;
        abilityButtons[index].buttonImage.sprite = equipedSprite;
    }

    public void OnAbilitySelect(int currentIndex)
    {
        selectedAbilityIndex = currentIndex;

        if (SaveManager.Instance.IsAbilityOwned(currentIndex))
        {

        }
        else
        {
            BuyMenu("A");
        }
    }

    private void SetTower(int index)
    {
        SaveManager.Instance.state.equipedTowerIndex = index;
        towerButtons[index].price.text = string.Empty;
        towerButtons[index].buttonImage.sprite = equipedSprite;
    }

    public void OnTowerSelect(int currentIndex)
    {
        selectedTowerIndex = currentIndex;

        if (SaveManager.Instance.IsTowerOwned(currentIndex))
        {

        }
        else
        {
            BuyMenu("To");
        }
    }

    /// <summary>
    /// Used by every fade and when the buy dialog closes. The blocker stays active for the delay
    /// and then the canvas is hidden; each caller has already turned that canvas's raycaster off.
    /// </summary>
    private IEnumerator DisableCanvas(Canvas canvas, float delay)
    {
        raycastBlocker.SetActive(true);
        yield return new WaitForSeconds(delay);
        raycastBlocker.SetActive(false);
        canvas.enabled = false;
    }
}
