/*
 * Every 0.05 s, copies the equipped ship and trail sprites from the save state into the menu
 * images, so changes made elsewhere show up without an explicit call.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuCurrentShip : MonoBehaviour
{
    [Header("Player References")]
    public Image ship;
    public Image rightTrail;
    public Image leftTrail;

    [Header("Cosmetic Arrays")]
    public Sprite[] trails;
    public Sprite[] ships;

    [Header("Old Cosmetic Arrays")]
    //Colors
    public Color[] trailColors;
    public Color[] playerColors;

    public void Start()
    {
        InvokeRepeating("UpdatePlayer", 0, 0.05f);
    }

    public void UpdatePlayer()
    {
        // The saved indices must be valid positions in the sprite arrays.
        ship.sprite = ships[SaveManager.Instance.state.equipedShipIndex];
        
        // Both trail images take the same sprite.
        rightTrail.sprite = trails[SaveManager.Instance.state.equipedTrailIndex];
        leftTrail.sprite = trails[SaveManager.Instance.state.equipedTrailIndex];
    }

}
