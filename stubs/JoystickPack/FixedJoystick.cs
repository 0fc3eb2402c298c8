// Stand-in for the Joystick Pack asset's FixedJoystick (an on-screen stick from the Unity Asset
// Store), which cannot be had here. It keeps only what the game uses: the stick's input as
// Horizontal, Vertical and Direction, and JoystickSetup. SetDirection is a stand-in extra: the
// host's `move X Y` and `aim X Y` commands push the stick through it, as a finger would.
using UnityEngine;

/// <summary>
/// A stick that stays where it is placed; its input is a vector of length 0 to 1.
/// </summary>
public class FixedJoystick : MonoBehaviour
{
    private Vector2 input = Vector2.zero;

    public float Horizontal { get { return input.x; } }
    public float Vertical { get { return input.y; } }
    public Vector2 Direction { get { return new Vector2(Horizontal, Vertical); } }

    /// <summary>
    /// Called by GameManager after the resolution changes. The asset measures the stick again for
    /// the new screen; here that only recentres it, so no input is held across the change.
    /// </summary>
    public void JoystickSetup()
    {
        input = Vector2.zero;
    }

    /// <summary>
    /// Stand-in extra: holds the stick at this direction until the next call; (0, 0) lets go.
    /// </summary>
    public void SetDirection(Vector2 direction)
    {
        // As in the asset, a drag past the rim counts as full length 1.
        if (direction.magnitude > 1)
        {
            input = direction.normalized;
        }
        else
        {
            input = direction;
        }
    }
}
