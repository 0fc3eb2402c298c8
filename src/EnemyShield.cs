/*
 * Tracks a shield's health. TakeDamage lowers it and plays a hit animation while health is above
 * zero. Once health reaches zero, Update plays the break animation and destroys the object 0.55 s
 * later.
 */
using UnityEngine;

public class EnemyShield : MonoBehaviour
{
    [Header("Shield Settings")] public float health = 200;
    [Header("Unity Setup")] public Animator animator;
    private bool broken;

    private void Update()
    {
        if (health <= 0 && !broken)
        {
            broken = true;
            ShieldBreak();
        }
    }

    private void ShieldBreak()
    {
        Destroy(gameObject, 0.55F);
        animator.Play("Shield Break", -1, 0);
    }
    public void TakeDamage(float damage)
    {
        if(health > 0)
        {
            animator.Play("Shield Damaged", -1, 0);
            health -= damage;
        }
    }
}
