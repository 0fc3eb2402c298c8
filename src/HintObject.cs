/*
 * Every frame, shows hintHolder when the saved hintsOn flag is set and hides it otherwise.
 */
using UnityEngine;

public class HintObject : MonoBehaviour
{
    [Header("Setup")]
    public GameObject hintHolder;

    void Update()
    {
        if(SaveManager.Instance.state.hintsOn)
        {
            hintHolder.SetActive(true);
        }
        else
        {
            hintHolder.SetActive(false);
        }
    }
}
