/*
 * Moves the camera onto the object named Player every frame and plays a shake by setting the
 * animator's shake trigger.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private GameObject player;
    public Animator camAnim;

    void Start()
    {
        player = GameObject.Find("Player");
    }

    public void CamShake()
    {
        camAnim.SetTrigger("shake");
    }

    void Update()
    {
        // Once the player is gone, the camera stays at its last position.
        if (player != null)
        {
            transform.position = player.transform.position;
        }
    }
}
