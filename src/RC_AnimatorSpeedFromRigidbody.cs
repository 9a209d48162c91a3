using UnityEngine;

[RequireComponent (typeof (Animator))]
[RequireComponent (typeof (Rigidbody2D))]
public class RC_AnimatorSpeedFromRigidbody : MonoBehaviour {
    private Animator anim;
    private Rigidbody2D rb;

    [Tooltip("If the RigidBody velocity exceeds this value, the Animator will start")]
    public float threshold=15f;
     [Tooltip("Animator speed is RigidBody velocity * the value")]
    public float multiplier=0.1f;
    	// Use this for initialization
	void Start () {
        anim=GetComponent<Animator>();
        rb=GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {
        var vel=rb.velocity.magnitude;
        // The Animator stays stopped (speed 0) up to the threshold. With the default multiplier,
        // velocity 10 leaves it stopped, while velocity 20 exceeds 15 and plays at speed 2.0.
        anim.speed=( vel > threshold) ? vel*multiplier : 0;
	}
}
