/*
 * Every frame, copies the grid Tilemap's color to the background material, to the listed images at
 * half alpha, and to the listed shadows, each of which keeps its own alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;

public class MainMenuColorControl : MonoBehaviour
{
    [Header("Unity Setup")]
    public TilemapRenderer bg;
    public GameObject grid;
    public Image[] imagesToChange;
    public Shadow[] shadowsToChange;

    Material bgMat;

    [HideInInspector]
    public Color lowAlphaColor;

    private void Start()
    {
        // sharedMaterial is the material asset itself, so every renderer using it takes the new
        // color.
        bgMat = bg.sharedMaterial;
    }

    void Update()
    {
        Color c = grid.GetComponent<Tilemap>().color;
        bgMat.color = c;
        lowAlphaColor = new Color(c.r, c.g, c.b, 0.5f);

        for (int i = 0; i < imagesToChange.Length; i++)
        {
            imagesToChange[i].color = lowAlphaColor;
        }

        for (int i = 0; i < shadowsToChange.Length; i++)
        {
            Color newColor = c;
            newColor.a = shadowsToChange[i].effectColor.a;
            shadowsToChange[i].effectColor = newColor;
        }
    }
}
