using UnityEngine;

/// <summary>
/// Health of a 2D character. Damage is shown on lifeBar when one is assigned.
/// </summary>
public class H2DCharacterStats : MonoBehaviour
{
    public int health = 10;
    public H2DHudLifeBar lifeBar;

    /// <summary>
    /// Damage is truncated, so 2.7 deals 2, and health stops at 0. A zero pushback leaves the body alone.
    /// </summary>
    public void Damage(float damage, Vector2 pushback)
    {
        health -= (int)damage;
        if (health < 0) health = 0;

        if (pushback != Vector2.zero)
        {
            GetComponent<Rigidbody2D>().AddForce(pushback, ForceMode2D.Impulse);
        }

        if (lifeBar != null)
        {
            lifeBar.SetHealthBar(health);
        }
    }
}
