/*
 * Passes a scene name from a button to the scene fader's FadeTo.
 */
using UnityEngine;

public class LevelSelector : MonoBehaviour
{
    public SceneFader fader;

    public void Select(string levelName)
    {
        fader.FadeTo(levelName);
    }
}
