/*
 * Debug keys that edit the saved state directly: W and S change level by one, and Q and A add or
 * remove 50 crystals.
 */
using UnityEngine;

public class DevKit : MonoBehaviour
{
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            SaveManager.Instance.state.level++;
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            SaveManager.Instance.state.level--;
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            SaveManager.Instance.state.crystals += 50;
        }

        if(Input.GetKeyDown(KeyCode.A))
        {
            SaveManager.Instance.state.crystals -= 50;
        }
    }
}
