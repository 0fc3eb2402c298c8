/*
 * Drives the options screen: after a one-second delay it shows the control mode stored in the save
 * state, lets buttons switch modes by index, and toggles the control setup panel between two
 * animations. The mode objects, their names and the saved index share one index space.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour {

    [Header("Unity Setup")]
    public CanvasGroup controlSetup;
    public GameObject[] controlModes;
    public string[] controlModeNames;
    public Text controlModeName;

    private bool controlsTabActive;
    
	// Use this for initialization
	public void Start () {
        StartCoroutine(SelectCurrentControlMode());
	}

    System.Collections.IEnumerator SelectCurrentControlMode()
    {
        yield return new WaitForSeconds(1f);
        SelectControlMode(SaveManager.Instance.state.controlMode);
    }

    /// <summary>
    /// Enables only the object at modeIndex and hides the rest, so with three modes and index 1,
    /// objects 0 and 2 are hidden; the label and saved index then follow.
    /// </summary>
    public void SelectControlMode(int modeIndex)
    {
        for (int i = 0; i < controlModes.Length; i++)
        {
            if (i == modeIndex)
            {
                controlModes[i].SetActive(true);
            }
            else
            {
                controlModes[i].SetActive(false);
            }
        }

        controlModeName.text = controlModeNames[modeIndex];

        SaveManager.Instance.state.controlMode = modeIndex;
    }

    public void ToggleControls()
    {
        if(controlsTabActive == false)
        {
            controlSetup.gameObject.GetComponent<Animator>().Play("Controls Setup Load", -1, 0);
            controlsTabActive = true;
        }
        else
        {
            controlSetup.gameObject.GetComponent<Animator>().Play("Control Setup Fade", -1, 0);
            controlsTabActive = false;
        }
        
    }
}
