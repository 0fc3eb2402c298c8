/*
 * On spawn, an effect object can shake the camera and schedule its own removal after lifetime
 * seconds.
 */
using UnityEngine;

public class FX : MonoBehaviour
{
    [Header("If Destroyed Externaly")] public ParticleSystem[] particleSystemsToStop;
    [Header("Effect Settings")]
    public bool autoDestroy = true;
    public bool cameraShake = false;
    public float lifetime = 1f;
    void Start()
    {
        if(cameraShake)
        {
            FindObjectOfType<CameraController>().CamShake();
        }

        if (autoDestroy)
        {
            Destroy(gameObject, lifetime);
        }
    }

    /// <summary>
    /// Stops the listed particle systems first, so their live particles can fade during the
    /// lifetime delay before the object is removed.
    /// </summary>
    public void Destroy()
    {
        if(particleSystemsToStop.Length > 0)
        {
            for (int i = 0; i < particleSystemsToStop.Length; i++)
            {
                particleSystemsToStop[i].Stop();
            }
        }
        Destroy(gameObject, lifetime);
    }

}
