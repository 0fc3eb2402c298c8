/*
 * Sets up one stage-select button from the save: its best wave, whether it is locked for the
 * player's level, and which medals are lit.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageButton : MonoBehaviour {

	[Header ("Level Button Settings")]

	public int levelInt;
	public int levelRequired;
	[Header ("Unity Setup")]
	public Text highScore;
	public Button stageButton;
	public GameObject stageName;
	public GameObject highScoreInforText;
	public Text levelRequiredText;
	public int[] medalRequirements;
	public CanvasGroup[] medals;

	public void Start ()
	{
		UpdateButton ();
	}

	public void UpdateButton ()
	{
		// levelInt is one-based, so stage 1 reads bestWaves[0]; a best of 0 shows as ---.
		if (SaveManager.Instance.state.bestWaves[levelInt -1] != 0)
		{
			highScore.text = SaveManager.Instance.state.bestWaves[levelInt-1].ToString();
		}
		else
		{
			highScore.text = "---";
		}
		if (levelRequired > SaveManager.Instance.state.level)
		{
			stageButton.interactable = false;
			levelRequiredText.text = "达到 Lv" + levelRequired.ToString ();
			highScore.text = string.Empty;
			stageName.SetActive (false);
			highScoreInforText.SetActive (false);
		}
		// medalRequirements must be at least as long as medals; a medal is only ever lit here,
		// never dimmed.
		for (int i = 0; i < medals.Length; i++)
		{
			if (SaveManager.Instance.state.bestWaves[levelInt -1] >= medalRequirements [i])
			{
				medals[i].alpha = 1;
			}
		}
	}
}
