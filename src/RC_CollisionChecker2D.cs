/*
 * Sends a configurable message to its own GameObject whenever it touches a trigger or collider
 * whose tag is listed in dangerousTags.
 */
using UnityEngine;

public class RC_CollisionChecker2D : MonoBehaviour {
    public string[] dangerousTags;
    public string methodNameOnCollision = "Damage";
    
    private void OnTriggerStay2D(Collider2D col) {
        CheckCollision(col.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D col) {
        CheckCollision(col.gameObject);
    }

    private void OnCollisionEnter2D(Collision2D col) {
        CheckCollision(col.gameObject);
    }

    private void OnCollisionStay2D(Collision2D col) {
        CheckCollision(col.gameObject);
    }

    private void CheckCollision(GameObject obj) {
        // Stops at the first matching tag, so one callback sends the message at most once.
        foreach (string tag in dangerousTags) {
            if (obj.tag == tag) {
                SendMessage(methodNameOnCollision);
                return;
            }
        }
    }
}
