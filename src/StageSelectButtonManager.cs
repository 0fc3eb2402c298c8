/*
 * Switches the stage-select screen between four groups of stage buttons, lettered A to D, and
 * highlights the matching letter tab. The chosen group is kept in
 * SaveManager.CurrentlySelectedStageLetterIndex, which Start reads to reopen the last group.
 * SelectButtonsToShow is the entry point that updates both the tab colours and which group's
 * buttons are active.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelectButtonManager : MonoBehaviour {

	[Header ("Unity Setup")]
	public GameObject [] alphaButtons;
	public GameObject [] betaButtons;
	public GameObject[] charlieButtons;
	public GameObject[] deltaButtons;
	public Button[] letterSelectButtons;
	public Color selectedButtonColor;
	public Color deselectedButtonColor;

	/// <summary>
	/// Index 0 to 3 maps to A to D; any other value leaves every group in its scene state and no
	/// tab highlighted.
	/// </summary>
	public void Start ()
	{
		// Show the stage group that was last selected
		if (SaveManager.CurrentlySelectedStageLetterIndex == 0)
		{
			SelectButtonsToShow ("A");
		}
		else if (SaveManager.CurrentlySelectedStageLetterIndex == 1)
		{
			SelectButtonsToShow ("B");
		}
		else if(SaveManager.CurrentlySelectedStageLetterIndex == 2)
		{
			SelectButtonsToShow ("C");
		}
		else if (SaveManager.CurrentlySelectedStageLetterIndex == 3)
		{
			SelectButtonsToShow ("D");
		}
	}

	/// <summary>
	/// Records the tab index for later visits and colours that tab selected and every other tab
	/// deselected; buttonIndex must be a valid index into letterSelectButtons.
	/// </summary>
	public void UpdateButtons (int buttonIndex)
	{
		SaveManager.CurrentlySelectedStageLetterIndex = buttonIndex;
		letterSelectButtons [buttonIndex].image.color = selectedButtonColor;
		for (int i = 0; i < letterSelectButtons.Length; i++)
		{
			if (i != buttonIndex)
			{
				letterSelectButtons [i].image.color = deselectedButtonColor;
			}
		}
	}

	/// <summary>
	/// Activates exactly one group and deactivates the other three; a letter other than A, B, C or
	/// D changes nothing, including the saved index.
	/// </summary>
	public void SelectButtonsToShow (string stageLetter)
	{
		if (stageLetter == "A")
		{
			UpdateButtons (0);
			for (int i = 0; i < alphaButtons.Length; i++)
			{
				alphaButtons [i].SetActive (true);
			}
			for (int i = 0; i < betaButtons.Length; i++)
			{
				betaButtons [i].SetActive (false);
			}
			for (int i = 0; i < charlieButtons.Length; i++)
			{
				charlieButtons [i].SetActive (false);
			}
			for (int i = 0; i < deltaButtons.Length; i++)
			{
				deltaButtons [i].SetActive (false);
			}
		}
		else if (stageLetter == "B")
		{
			UpdateButtons (1);
			for (int i = 0; i < alphaButtons.Length; i++)
			{
				alphaButtons [i].SetActive (false);
			}
			for (int i = 0; i < betaButtons.Length; i++)
			{
				betaButtons [i].SetActive (true);
			}
			for (int i = 0; i < charlieButtons.Length; i++)
			{
				charlieButtons [i].SetActive (false);
			}
			for (int i = 0; i < deltaButtons.Length; i++)
			{
				deltaButtons [i].SetActive (false);
			}
		}
		else if (stageLetter == "C")
		{
			UpdateButtons (2);
			for (int i = 0; i < alphaButtons.Length; i++)
			{
				alphaButtons [i].SetActive (false);
			}
			for (int i = 0; i < betaButtons.Length; i++)
			{
				betaButtons [i].SetActive (false);
			}
			for (int i = 0; i < charlieButtons.Length; i++)
			{
				charlieButtons [i].SetActive (true);
			}
			for (int i = 0; i < deltaButtons.Length; i++)
			{
				deltaButtons [i].SetActive (false);
			}
		}
		else if (stageLetter == "D")
		{
			UpdateButtons (3);
			for (int i = 0; i < alphaButtons.Length; i++)
			{
				alphaButtons [i].SetActive (false);
			}
			for (int i = 0; i < betaButtons.Length; i++)
			{
				betaButtons [i].SetActive (false);
			}
			for (int i = 0; i < charlieButtons.Length; i++)
			{
				charlieButtons [i].SetActive (false);
			}
			for (int i = 0; i < deltaButtons.Length; i++)
			{
				deltaButtons [i].SetActive (true);
			}
		}
	}
}
