/*
 * Damages this GameObject's H2DCharacterStats when it enters a trigger tagged Danger, taking the
 * amount from that object's RC_DamageArea and passing a zero vector. The other trigger and
 * collision callbacks are empty.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class RC_CollisionManager : MonoBehaviour {
    private H2DCharacterStats stats;

    void Start() {
        stats = GetComponent<H2DCharacterStats>();
    }

    void OnTriggerEnter2D(Collider2D other) {
        if(other.tag == "Danger") {
            stats.Damage(other.gameObject.GetComponent<RC_DamageArea>().damage, Vector2.zero);
        }
    }
    void OnTriggerStay2D(Collider2D other) { }
    void OnTriggerExit2D(Collider2D other) { }

    void OnCollisionEnter2D(Collision2D coll) { }
    void OnCollisionStay2D(Collision2D coll) { }
    void OnCollisionExit2D(Collision2D coll) { }
}
