/*
 * Checks, on each physics step, whether objects with a listed tag inside the CircleCollider2D
 * trigger can be seen. It casts a ray toward each one, limited to the trigger's radius and to the
 * vision-blocking layers. A target counts as visible when the nearest hit carries its tag. A
 * visible target within half of fieldOfViewAngle on either side of transform.right gets a
 * debugColor ray, and one outside gets a gray ray. The result is only drawn, not stored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Basic line of sight
/// </summary>
public class CharacterSight : MonoBehaviour
{
    public bool debug              = false;
    public float fieldOfViewAngle  = 60f;
    public List<string> targetTags = new List<string>();  //The target that the AI should be able to see.
    public List<string> visionBlockingLayers = new List<string>();
    public Color debugColor        = Color.green;

    private float fieldOfViewFromCenter = 30f;
    private Vector3 targetLastSighting;
    private CircleCollider2D col; // Reference to the sphere collider trigger component.
    private LayerMask layerMask;

    void Awake()
    {
    	col = GetComponent<CircleCollider2D>();
    	// Computed once here, so changing fieldOfViewAngle later moves the gizmo lines but not the
    	// test; 60 degrees gives 30 on each side.
    	fieldOfViewFromCenter = fieldOfViewAngle * 0.5f;

    	foreach(string layer in visionBlockingLayers)
    	{
    		// Each named layer sets its own bit; the ray hits only these layers, so a target must
    		// be on one of them to be seen at all.
    		layerMask = layerMask | (1 << LayerMask.NameToLayer(layer));
    	}
    }

    void OnDrawGizmosSelected()
	{
		if(col == null)
		{
			col = GetComponent<CircleCollider2D>();
		}

		Gizmos.color = Color.gray;
		Vector3 line = Quaternion.AngleAxis(fieldOfViewAngle / 2, transform.forward) * transform.right;
		Gizmos.DrawRay(transform.position, line * col.radius);
		line = Quaternion.AngleAxis(-fieldOfViewAngle / 2, transform.forward) * transform.right;
		Gizmos.DrawRay(transform.position, line * col.radius);
	}

    void OnTriggerStay2D(Collider2D other)
    {
    	string otherTag = other.gameObject.tag;

    	if(targetTags.Contains(otherTag))
    	{
			// Create a vector from the enemy to the player and store the angle between it and right.
		    Vector3 npcPosition      = transform.position;
		    Vector3 dirToTarget      = (other.transform.position - npcPosition).normalized;
		    float sphereRadius       = col.radius;
		    // Vector3.Angle is unsigned, so a target 20 degrees above or below the facing
		    // direction passes the same check.
		    float enemyToPlayerAngle = Vector3.Angle (dirToTarget, transform.right);

		    float npcToTargetDist    = Vector2.Distance(npcPosition, other.transform.position);

		    RaycastHit2D[] hits      = Physics2D.RaycastAll(npcPosition, dirToTarget, sphereRadius, layerMask);

		    if(hits.Length > 0)
		    {
		    	int index;
			    bool visible = IsTargetVisible(hits, otherTag, out index);

			    if(visible)
			    {
					if (enemyToPlayerAngle < fieldOfViewFromCenter)
					{
					    if(debug)
					    {
							Debug.DrawRay(npcPosition, dirToTarget * npcToTargetDist, debugColor);
						}
					}
					// If not, ray is gray
					else
					{
						if(debug)
						{
							Debug.DrawRay(npcPosition, dirToTarget * npcToTargetDist, Color.gray);
						}
					}
			    }
			}
    	}
    }

    /// <summary>
    /// Keeps the first hit with the smallest distance and reports its position through index; hits
    /// must not be empty, which the caller checks before calling.
    /// </summary>
    private bool IsTargetVisible(RaycastHit2D[] hits, string targetTag, out int index)
    {
    	float closestDist      = float.MaxValue;
    	Transform closestHit   = hits[0].transform;
    	index                  = 0;

    	for(int i = 0; i < hits.Length; i++)
    	{
    		if(hits[i].distance < closestDist)
    		{
    			closestDist = hits[i].distance;
    			closestHit  = hits[i].transform; 
    			index       = i;
    		}
    	}

    	print("closest object is " + closestHit.gameObject.name);

    	return (closestHit.tag == targetTag);
    }
}
