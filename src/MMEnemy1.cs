/*
 * Moves a 2D rigidbody toward a random point chosen every one to three seconds, and fires
 * projectiles from each fire point while that point is within fireDistance. ChangeTargetPos
 * reschedules itself and sets the shared target that FixedUpdate aims, fires and moves by. Inside
 * patrolDistance the body backs off at a third of moveForce instead of advancing. The reloading
 * flag, set by the Reload coroutine, spaces shots by 1/fireRate seconds, and dirChosen holds an
 * obstacle-avoidance side for four seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MMEnemy1 : MonoBehaviour
{
    public GameObject projectile;
    public Transform[] firePoints;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4f;
    public float patrolDistance = 4f;
    public float fireRate = 1f;
    public float lookSpeed = 8f;
    bool reloading;
    int avoidDir = 0;
    bool dirChosen;

    int layerMask;
    Vector3 target;
    float targetUpdateRate;

    void Start()
    {
        // The raycast mask includes every layer except 14.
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
        // The 90 degree offset is there because forward is the local up axis; a target directly
        // above gives angle 90 and rotation 0.
        Quaternion targetRotation = Quaternion.Euler(0f, 0f, angle - 90);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, lookSpeed * Time.deltaTime);

        // The distance tested is to the current random target point, and the pair of comparisons
        // is the same as lookPos.magnitude <= fireDistance.
        if(lookPos.magnitude < fireDistance || lookPos.magnitude == fireDistance)
        {
            if(!reloading)
            {
                ShootPlayer();
            }
        }

        if (lookPos.magnitude < patrolDistance || lookPos.magnitude == patrolDistance)
        {
            // With moveForce 1 this is a force of about 0.33 toward local down, slowing or
            // reversing the approach.
            rb.AddRelativeForce(Vector2.up * -moveForce/3, ForceMode2D.Force);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }

        RaycastHit2D hit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);
        Debug.DrawRay(rayPos.position, rayPos.up, Color.blue);

        if (hit && !hit.collider.CompareTag("Player"))
        {
            ChoseDir();

            if (avoidDir == 0)
            {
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

    void ShootPlayer()
    {
        // Started first so reloading becomes true at once, as a coroutine runs to its first yield
        // inside StartCoroutine; the next FixedUpdate then skips firing.
        StartCoroutine(Reload());

        shootSound.Play();

        for (int i = 0; i < firePoints.Length; ++i)
        {
            GameObject _projectile;
            _projectile = Instantiate(projectile, firePoints[i].position, this.transform.rotation);
            // Each projectile takes this object's rotation, so all fly along the body's facing,
            // and each copies its damage from enemyControl.
            _projectile.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
        }
    }

    IEnumerator Reload()
    {
        reloading = true;
        // A fireRate of 2 gives a 0.5 s gap; a fireRate of 0 makes the wait infinite, so reloading
        // stays true.
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    void ChoseDir()
    {
        if(!dirChosen)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, rayPos.right, Color.red);

            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
            Debug.DrawRay(rayPos.position, -rayPos.right, Color.blue);

            // A ray that hits nothing reports distance 0, yet its side is the open one.
            float right = hitRight ? hitRight.distance : Mathf.Infinity;
            float left = hitLeft ? hitLeft.distance : Mathf.Infinity;
            if(right > left)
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
