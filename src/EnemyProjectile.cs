using System.Collections;
using UnityEngine;

public class EnemyProjectile : MonoBehaviour
{
    [Header("Special Attributes")] public bool limitVelocity;
    public float maxVelocity = 10f;
    [Header("Projectile Attributes")] public float damage = 20f;
    public float speed = 1f;
    public float lifetime = 5f;
    public float numberOfBounces = 0;
    [Header("Unity Setup")] public Rigidbody2D rb;
    public GameObject hitEffect;
    public GameObject bounceEffect;
    private Vector3 impactPosition;
    private bool alreadyDestroyed;

    private void Start()
    {
        //set the projectile to destroy after a certain amount of time
        StartCoroutine(StartLifetime());

        // Add force to the projectile
        rb.AddRelativeForce(Vector2.up * speed, ForceMode2D.Impulse);

        // Scales damage by half the saved difficulty multiplier, so a multiplier of 2 leaves the
        // inspector damage unchanged; 4 gives 20 * 4 / 2 = 40.
        damage *= SaveManager.Instance.state.enemyDifficultyMult / 2;
    }

    private void Update()
    {
        // The bounce counter goes negative only after a collision when it was already zero, so
        // that is the collision that ends the projectile, unless it already ended it with Hit().
        if (numberOfBounces < 0 && !alreadyDestroyed) Hit();
    }

    private void FixedUpdate()
    {
        if (limitVelocity == true)
        {
            if (rb.velocity.magnitude > maxVelocity)
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Saved so that Hit places its effect at the last contact point rather than at the
        // projectile's centre.
        impactPosition = collision.contacts[0].point;

        if (collision.collider.CompareTag("Player"))
        {
            //apply damage to player
            collision.collider.GetComponentInParent<PlayerController>().TakeDamage(damage);
            Hit();
        }
        else if (collision.collider.CompareTag("Explosive Barrel"))
        {
            //apply damage to barrel
            collision.collider.GetComponent<ExplosiveBarrel>().TakeDamage(damage);
            Hit();
        }
        else if (collision.collider.CompareTag("Destroyable Block"))
        {
            //apply damage to block
            collision.collider.GetComponent<DestroyableBlock>().TakeDamage(damage * 2);
        }

        // instantiate bounce effect
        if (numberOfBounces != 0) Instantiate(bounceEffect, impactPosition, Quaternion.identity);
        numberOfBounces--;
    }

    public void Hit()
    {
        // Set before Destroy so that the lifetime coroutine, if it still resumes, does not spawn a
        // second hit effect.
        alreadyDestroyed = true;
        Instantiate(hitEffect, impactPosition, Quaternion.identity);
        Destroy(gameObject);
    }

    private IEnumerator StartLifetime()
    {
        yield return new WaitForSeconds(lifetime);
        if (!alreadyDestroyed)
        {
            Instantiate(hitEffect, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}
