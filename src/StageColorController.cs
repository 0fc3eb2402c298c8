using UnityEngine;
using UnityEngine.Tilemaps;

public class StageColorController : MonoBehaviour
{
    [Header("Unity Setup")]
    public TilemapRenderer bg;
    public GameObject grid;

    private Material bgMat;
    [HideInInspector] public Color lowAlphaColor;

    private void Start()
    {
        // The shared material is edited, so the colour change affects every renderer that uses it
        // and persists in the editor asset.
        bgMat = bg.sharedMaterial;
    }

    private void Update()
    {
        // Looked up every frame so a tint set elsewhere on the tilemap is followed live.
        Color color = grid.GetComponent<Tilemap>().color;

        bgMat.color = color;

        // Sets an color with a low alpha to be used in the plasma turret
        lowAlphaColor = new Color(color.r, color.g, color.b, 0.5f);
    }
}
