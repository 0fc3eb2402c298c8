/*
 * Colours a skill-tree connector arrow from the saved unlock state of the two skills it joins. It
 * polls the save every tenth of a second, so it follows purchases and removals without being told.
 * The offensiveSkill flag picks which skill list parentIndex and childIndex are looked up in.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillArrow : MonoBehaviour {

	[Header ("Arrow Settings")]

	public bool offensiveSkill;
	public int parentIndex;
	public int childIndex;
	[Header ("Arrow Colors")]
	public Color disabledColor;
	public Color enabledColor;
	public Color purchasedColor;
	private Image arrow;

	void Start ()
	{

		// Connect the Image component
		arrow = GetComponent<Image>();

		// InvokeRepeating finds the method by its name string, so renaming UpdateArrow silently
		// stops the polling; the first call runs at once, then every 0.1 seconds.
		InvokeRepeating ("UpdateArrow", 0f, 0.1f);
	}

	/// <summary>
	/// Both skills unlocked gives purchasedColor, only the parent unlocked gives enabledColor, and
	/// a locked parent gives disabledColor whatever the child's state is.
	/// </summary>
	void UpdateArrow ()
	{

		if (offensiveSkill == false)
		{
			if (SaveManager.Instance.IsDefensiveSkillUnlocked (parentIndex) == true && SaveManager.Instance.IsDefensiveSkillUnlocked (childIndex) == true )
			{
				arrow.color = purchasedColor;
			}
			else if (SaveManager.Instance.IsDefensiveSkillUnlocked (parentIndex) == true && SaveManager.Instance.IsDefensiveSkillUnlocked (childIndex) == false)
			{
				arrow.color = enabledColor;
			}
			else if (SaveManager.Instance.IsDefensiveSkillUnlocked (parentIndex) == false && SaveManager.Instance.IsDefensiveSkillUnlocked (childIndex) == true)
			{
				arrow.color = disabledColor;
			}
			else if (SaveManager.Instance.IsDefensiveSkillUnlocked (parentIndex) == false && SaveManager.Instance.IsDefensiveSkillUnlocked (childIndex) == false)
			{
				arrow.color = disabledColor;
			}
		}
		else if (offensiveSkill == true)
		{
			if (SaveManager.Instance.IsOffensiveSkillUnlocked (parentIndex) == true && SaveManager.Instance.IsOffensiveSkillUnlocked (childIndex) == true )
			{
				arrow.color = purchasedColor;
			}
			else if (SaveManager.Instance.IsOffensiveSkillUnlocked (parentIndex) == true && SaveManager.Instance.IsOffensiveSkillUnlocked (childIndex) == false)
			{
				arrow.color = enabledColor;
			}
			else if (SaveManager.Instance.IsOffensiveSkillUnlocked (parentIndex) == false && SaveManager.Instance.IsOffensiveSkillUnlocked (childIndex) == true)
			{
				arrow.color = disabledColor;
			}
			else if (SaveManager.Instance.IsOffensiveSkillUnlocked (parentIndex) == false && SaveManager.Instance.IsOffensiveSkillUnlocked (childIndex) == false)
			{
				arrow.color = disabledColor;
			}
		}
	}
}
