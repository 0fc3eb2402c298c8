using UnityEngine;
using UnityEngine.UI;

public class IntroTutorialCanvas : MonoBehaviour
{
    void Start()
    {
        SaveManager.Instance.LoadGameInfo("gameInfo");

        // On first launch hints are forced on and the flag is cleared, so the tutorial appears
        // only once; later launches hide it straight away.
        if (SaveManager.Instance.gameInfo.firstTimeLaunching == true)
        {
            FindObjectOfType<HintsToggle>().On();
            // Stored at once: the hints toggle's Start reloads the save and may run after this one.
            SaveManager.Instance.Save("save");
            SaveManager.Instance.gameInfo.firstTimeLaunching = false;
        }
        else
        {
            gameObject.SetActive(false);
        }

        // Saved in both branches so the cleared flag persists.
        SaveManager.Instance.SaveGameInfo("gameInfo");
    }

    public void No()
    {
        gameObject.SetActive(false);
    }
}
