/*
 * Holds one item's type, name and description and, when DisplayInfo is called, hands them to the
 * InfoPanelController found at Start.
 */
using UnityEngine;
using UnityEngine.UI;


public class InfoButton : MonoBehaviour
{
    [Header("Info Settings")]
    public string itemType;
    public string itemName;
    [TextArea(5, 5)]
    public string info;


    private InfoPanelController ipc;

    // Start is called before the first frame update
    void Start()
    {
        ipc = FindObjectOfType<InfoPanelController>();
    }

    public void DisplayInfo()
    {
        ipc.OpenInfoPanel(itemType, itemName, info);
    }
}
