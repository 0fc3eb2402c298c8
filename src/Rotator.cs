/*
 * Spins the object about z at speed degrees per second, optionally reversing it at random.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [Header("Rotation Settings")]
    public float speed = 1;

    public bool randomiseDirection = false;

    void Start()
    {
        if (randomiseDirection)
        {
            int randomDirection;
            // The integer Range excludes its upper bound, so this returns 0 or 1 and each
            // direction has an even chance.
            randomDirection = Random.Range(0, 2);

            if(randomDirection == 0) 
            {
                speed = speed * -1;
            }
            else 
            {
                speed = speed * 1;
            }
        }
    }

    void Update()
    {
        transform.Rotate(0f, 0f, speed * Time.deltaTime);
    }
}
