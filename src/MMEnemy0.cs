/*
 * Steers a 2D rigidbody toward a random point that changes every one to three seconds, turning
 * gradually and pushing along its local up axis. Start begins a self-rescheduling Invoke chain in
 * ChangeTargetPos, which sets the shared target field that FixedUpdate steers by. When a short
 * forward ray hits something not tagged Player, ChoseDir picks a side at most once per four
 * seconds. FixedUpdate then adds a sideways-and-back push toward that side, and speed is clamped
 * to maxVelocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MMEnemy0 : MonoBehaviour
{
    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public Transform rayPos;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float lookSpeed = 8f;
    int avoidDir = 0;
    bool dirChosen;

    int layerMask;
    Vector3 target;
    float targetUpdateRate;

    void Start()
    {
        // Mask of every layer except layer 14, so all raycasts here ignore colliders on that
        // layer.
        layerMask = 1 << 14;
        layerMask = ~layerMask;

        targetUpdateRate = Random.Range(1f, 3f);
        // Each call schedules the next after its own new random interval.
        Invoke("ChangeTargetPos", 0f);
    }

    public void ChangeTargetPos()
    {
        float posX = Random.Range(-22f, 22f);
        float posY = Random.Range(-4.5f, 4.5f);

        target = new Vector3(posX, posY, 0f);
        targetUpdateRate = Random.Range(1f, 3f);
        Invoke("ChangeTargetPos", targetUpdateRate);
    }

    private void FixedUpdate()
    {
        Vector3 lookPos = target - transform.position;

        float angle = Mathf.Atan2(lookPos.y, lookPos.x) * Mathf.Rad2Deg;
        // Atan2 measures from the +x axis while the body moves along its local up, hence the 90
        // degree offset: a target straight to the right gives angle 0 and a z rotation of -90,
        // which turns up to face +x.
        Quaternion targetRotation = Quaternion.Euler(0f, 0f, angle - 90);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);

        rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);

        RaycastHit2D hit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (hit && !hit.collider.CompareTag("Player"))
        {
            ChoseDir();

            if (avoidDir == 0)
            {
                // avoidDir 0 pushes toward local right and backward; 1 pushes toward local left
                // and backward.
                rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
            }
        }

        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    void ChoseDir()
    {
        if (!dirChosen)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, rayPos.right, Color.red);

            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, -rayPos.right, Color.blue);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = hitRight ? hitRight.distance : Mathf.Infinity;
            float left = hitLeft ? hitLeft.distance : Mathf.Infinity;
            // Equal distances match neither branch, so avoidDir keeps its previous value.
            if (right > left)
            {
                avoidDir = 0;
            }

            if (left > right)
            {
                avoidDir = 1;
            }


            StartCoroutine(CheckIfDirWorks());
        }
    }

    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;

        yield return new WaitForSeconds(4);

        dirChosen = false;
    }
}
