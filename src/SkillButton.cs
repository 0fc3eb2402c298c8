/*
 * Drives one node of a skill tree: it restores the node's bought state from the save at start,
 * shows an info panel with an unlock or remove action, and spends or refunds upgrade points when
 * the player acts. Nodes are wired to each other through the parents and children arrays and read
 * each other's purchased flag, which is the shared state the tree's rules depend on. Buying a node
 * makes its children interactable, and a node can only be removed while every purchased child
 * still has some other purchased parent. After each change ShipSetup is asked to refresh skill
 * states and text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillButton : MonoBehaviour {

	[Header ("Button Settings")]

	public bool offensiveSkill;
	public int skillIndex;
	public int upgradePointCost = 2;
	public bool starterSkill;
	public bool infoOnly;
	[Header ("Button Setup")]
	public Button button;
	public Color activeColor;
	public Color activeColorLowA;
	public Color availableColor;
	public Color availableColorLowA;
	public Color availableTextColor;
	public Color availableTextColorLowA;
	public Color unavailableTextColor;
	public Color unavailableTextColorLowA;
	public Color unavailableTextColor2;
	public Color unavailableTextColor2LowA;
	[Header ("Unity Setup")]
	public SkillButton[] parents;
	public SkillButton[] children;
	public Image buttonImageOverlay;
	public Shadow buttonImageOverlayShadow;
	[Header ("Skill Info")]
	public CanvasGroup skillInfo;
	public Text skillInfoButtonText;
	public Text transactionText;
	[HideInInspector]
	public bool purchased;

	private Animator animator;

	void Start ()
	{
		animator = gameObject.GetComponent<Animator>();

		// A saved unlock paints the node active and opens its children for purchase; a node that
		// is not unlocked keeps whatever interactable state the scene gave it, except a starter
		// skill, which is opened below.
		if (offensiveSkill == true)
		{
			if (SaveManager.Instance.IsOffensiveSkillUnlocked (skillIndex) == true)
			{
				button.image.color = activeColor;
				button.gameObject.GetComponent<Shadow> ().effectColor = activeColorLowA;
				buttonImageOverlay.color = activeColor;
				buttonImageOverlayShadow.effectColor = activeColorLowA;
				purchased = true;
				for (int i = 0; i < children.Length; i++)
				{
					children[i].button.interactable = true;
				}
			}
		}
		else
		{
			if (SaveManager.Instance.IsDefensiveSkillUnlocked (skillIndex) == true)
			{
				button.image.color = activeColor;
				button.gameObject.GetComponent<Shadow> ().effectColor = activeColorLowA;
				buttonImageOverlay.color = activeColor;
				buttonImageOverlayShadow.effectColor = activeColorLowA;
				purchased = true;
				for (int i = 0; i < children.Length; i++)
				{
					children[i].button.interactable = true;
				}
			}
		}

		if (starterSkill == true)
		{
			button.interactable = true;
		}
		UpdateStates ();
	}

	void Update ()
	{

		// Info-only nodes are re-applied every frame: the button face is made fully transparent
		// and the overlay greyed. A starter info-only node is shut off entirely, while a
		// non-starter one is closed once any parent is bought and open while none is.
		if (infoOnly == true)
		{
			button.image.color = new Color (0, 0, 0, 0);
			buttonImageOverlay.color = unavailableTextColor2;
			buttonImageOverlayShadow.effectColor = unavailableTextColor2LowA;
			if (starterSkill == true)
			{
				button.interactable = false;
				button.GetComponent<Image> ().raycastTarget = false;
				skillInfo.gameObject.SetActive (false);
				skillInfo.GetComponent<Canvas> ().enabled = false;
				skillInfo.GetComponent<GraphicRaycaster> ().enabled = false;
			}
			else
			{
				skillInfoButtonText.GetComponentInParent<Animator> ().enabled = false;
				if (IsParentPurchased () == true)
				{
					button.interactable = false;
					button.GetComponent<Image> ().raycastTarget = false;
					skillInfo.GetComponent<Canvas> ().enabled = false;
					skillInfo.GetComponent<GraphicRaycaster> ().enabled = false;
					skillInfo.gameObject.SetActive (false);
				}
				else
				{
					button.interactable = true;
					skillInfo.gameObject.SetActive (true);
					button.GetComponent<Image> ().raycastTarget = true;
					skillInfo.GetComponent<Canvas> ().enabled = true;
					skillInfo.GetComponent<GraphicRaycaster> ().enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Asks the scene's ShipSetup to refresh all skill states, then makes sure a starter node that
	/// is not info-only stays clickable.
	/// </summary>
	public void UpdateStates ()
	{
		FindObjectOfType<ShipSetup> ().UpdateSkillStates ();
		if (starterSkill == true)
		{
			if (infoOnly == false)
			{
				button.interactable = true;
			}
		}
	}

	/// <summary>
	/// True when at least one parent is purchased; a node with no parents returns false.
	/// </summary>
	bool IsParentPurchased ()
	{
		if (parents.Length >= 1)
		{
			int parentsPurchased = 0;
			for (int i = 0; i < parents.Length; i++)
			{
				if (parents [i].purchased == true)
				{
					parentsPurchased++;
				}
			}
			if (parentsPurchased > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Same rule applied to children: any purchased child gives true, and an empty array gives
	/// false.
	/// </summary>
	bool IsChildPurchased ()
	{
		if (children.Length >= 1)
		{
			int childPurchased = 0;
			for (int i = 0; i < children.Length; i++)
			{
				if (children [i].purchased == true)
				{
					childPurchased++;
				}
			}
			if (childPurchased > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Decides whether this node may be removed. Each purchased child must have a purchased parent
	/// other than this node; for example, a child with parents this and B passes only if B is
	/// purchased. With no purchased children the answer is true.
	/// </summary>
	bool IsOtherParentAvailable (SkillButton[] childButtons)
	{
		List<SkillButton> purchasedChildren = new List<SkillButton>();

		for (int i = 0; i < childButtons.Length; i++)
		{
			if (childButtons [i].purchased == true)
			{
				purchasedChildren.Add (childButtons [i]);
			}
		}

		if (purchasedChildren.Count >= 1)
		{
			// Each purchased child looks for each parent
			// Track if the parent has been purchased
			int purchasedParents = 0; // if a parent has been found on this purchased child, increment this count
			// Track if every purchased child has a parent that has been purchased
			int adequateChildFound = 0; 

			for (int i = 0; i < purchasedChildren.Count; i++)
			{
				for (int j = 0; j < purchasedChildren[i].parents.Length; j++)
				{
					if (purchasedChildren[i].parents[j] != this && purchasedChildren[i].parents[j].purchased == true)
					{
						purchasedParents++;
					}
				}
				if (purchasedParents >= 1)
				{
					adequateChildFound++;
				}
				// Reset so each child is judged on its own parents only.
				purchasedParents = 0;
			}

			if (adequateChildFound == purchasedChildren.Count)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{

			return true;
		}
	}

	/// <summary>
	/// Shows the info panel and fills it for one of three cases. A non-starter info-only node gets
	/// its action disabled. An unbought node gets an unlock action whose cost colour depends on
	/// having enough upgrade points. A bought node gets a remove action that is enabled only when
	/// IsOtherParentAvailable allows it.
	/// </summary>
	public void SelectSkill ()
	{
		skillInfo.alpha = 1f;
		skillInfo.interactable = true;
		skillInfo.blocksRaycasts = true;
		if (infoOnly == true && starterSkill == false)
		{
			skillInfoButtonText.text = "---";
			transactionText.text = "成本" + upgradePointCost.ToString () + " 以上";
			transactionText.color = unavailableTextColor2;
			transactionText.gameObject.GetComponent<Shadow> ().effectColor = unavailableTextColor2LowA;
			skillInfoButtonText.GetComponentInParent<Button> ().interactable = false;
		}
		else if (purchased == false)
		{
			skillInfoButtonText.text = "解锁";
			transactionText.text = "成本"+upgradePointCost.ToString () + " 以上";
			// With 3 points and a cost of 2, the cost text takes the available colours and the
			// action is enabled; with 1 point both show as unavailable.
			if (SaveManager.Instance.state.upgradePoints < upgradePointCost)
			{
				transactionText.color = unavailableTextColor;
				transactionText.gameObject.GetComponent<Shadow> ().effectColor = unavailableTextColorLowA;
			}
			else
			{
				transactionText.color = availableTextColor;
				transactionText.gameObject.GetComponent<Shadow> ().effectColor = availableTextColorLowA;
			}
			if (SaveManager.Instance.state.upgradePoints < upgradePointCost)
			{
				skillInfoButtonText.GetComponentInParent<Button> ().interactable = false;
			}
			else
			{
				skillInfoButtonText.GetComponentInParent<Button> ().interactable = true;
			}
		}
		else
		{
			if (IsOtherParentAvailable(children) == true)
			{
				skillInfoButtonText.text = "Remove";
				skillInfoButtonText.GetComponentInParent<Button> ().interactable = true;
				transactionText.text = "+" + upgradePointCost.ToString () + " UP";
				transactionText.color = availableTextColor;
				transactionText.gameObject.GetComponent<Shadow> ().effectColor = availableTextColorLowA;
			}
			else
			{
				skillInfoButtonText.text = "Remove";
				skillInfoButtonText.GetComponentInParent<Button> ().interactable = false;
				transactionText.text = "+" + upgradePointCost.ToString () + " UP";
				transactionText.color = unavailableTextColor;
				transactionText.gameObject.GetComponent<Shadow> ().effectColor = unavailableTextColorLowA;
			}
		}
	}

	/// <summary>
	/// Spends points, saves the unlock and paints the node active only when the balance covers the
	/// cost. With too few points nothing changes except the text and state refresh at the end,
	/// which run in both cases.
	/// </summary>
	public void UnlockSkill ()
	{
		if (SaveManager.Instance.state.upgradePoints >= upgradePointCost)
		{
			CloseSkillInfo();
			FindObjectOfType<SoundPlayer>().SkillUnlockSound();
			// Layer -1 with normalized time 0 restarts the state from its first frame, even if it
			// is already playing.
			animator.Play ("Skill Button Unlock",-1,0f);
			SaveManager.Instance.state.upgradePoints -= upgradePointCost;
			if (offensiveSkill == true)
			{
				SaveManager.Instance.UnlockOffensiveSkill (skillIndex);
			}
			else
			{
				SaveManager.Instance.UnlockDefensiveSkill (skillIndex);
			}
			purchased = true;
			button.image.color = activeColor;
			button.gameObject.GetComponent<Shadow> ().effectColor = activeColorLowA;
			buttonImageOverlay.color = activeColor;
			buttonImageOverlayShadow.effectColor = activeColorLowA;

		}
		FindObjectOfType<ShipSetup>().UpdateText();
		UpdateStates ();
	}

	/// <summary>
	/// Removal is gated by IsOtherParentAvailable: when it passes, the save entry is cleared, a
	/// bought node refunds its cost and the panel closes. The available colours and the ShipSetup
	/// refresh are applied whether or not the gate passed.
	/// </summary>
	public void RemoveSkill ()
	{
		if (IsOtherParentAvailable(children) == true)
		{
			FindObjectOfType<SoundPlayer>().SkillSellSound();
			if (offensiveSkill == true)
			{
				SaveManager.Instance.RemoveOffensiveSkill (skillIndex);
			}
			else
			{
				SaveManager.Instance.RemoveDefensiveSkill (skillIndex);
			}
			if (purchased == true)
			{
				// Only what was bought is refunded.
				SaveManager.Instance.state.upgradePoints += upgradePointCost;
				animator.Play ("Skill Button Remove",-1,0f);
			}
			purchased = false;

			CloseSkillInfo ();
		}
		button.image.color = availableColor;

		button.gameObject.GetComponent<Shadow> ().effectColor = availableColorLowA;

		buttonImageOverlay.color = availableColor;
		buttonImageOverlayShadow.effectColor = availableColorLowA;
		FindObjectOfType<ShipSetup>().UpdateText();
		UpdateStates ();
	}

	/// <summary>
	/// Clears the save entry before calling RemoveSkill, which refunds a bought skill if its check
	/// passes; else the refund is given here. Non-starter nodes are then locked.
	/// </summary>
	public void ClearSkill ()
	{
		if (offensiveSkill == true)
		{
			SaveManager.Instance.RemoveOffensiveSkill (skillIndex);
		}
		else
		{
			SaveManager.Instance.RemoveDefensiveSkill (skillIndex);
		}
		button.image.color = availableColor;

		button.gameObject.GetComponent<Shadow>().effectColor = availableColorLowA;

		buttonImageOverlay.color = availableColor;
		buttonImageOverlayShadow.effectColor = availableColorLowA;

		RemoveSkill ();
		if (starterSkill == false)
		{
			button.interactable = false;
		}
		if (purchased == true)
		{
			// RemoveSkill kept it for a purchased child and gave nothing back.
			SaveManager.Instance.state.upgradePoints += upgradePointCost;
			animator.Play ("Skill Button Remove",-1,0f);
		}
		purchased = false;
	}

	/// <summary>
	/// Bound to the info panel's action: a purchased node is removed, and otherwise an unlock is
	/// attempted.
	/// </summary>
	public void SkillToggle ()
	{
		if (purchased == true)
		{
			RemoveSkill ();
		}
		else
		{
			UnlockSkill ();
		}
	}

	/// <summary>
	/// Hides the panel by fading it out and making it ignore input, without deactivating its
	/// GameObject.
	/// </summary>
	public void CloseSkillInfo ()
	{
		skillInfo.alpha = 0f;
		skillInfo.interactable = false;
		skillInfo.blocksRaycasts = false;
	}
}
