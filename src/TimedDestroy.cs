using UnityEngine;

/// <summary>
/// Destroys an obeject after a certain amount of time
/// </summary>
public class TimedDestroy : MonoBehaviour
{
    public bool  destroyChildren = true;
	public bool	 detachChildren;
    public float timeOut         = 1;

	void Start ()
    {
        // Invoke finds the method by name, so renaming DestroyNow breaks this call.
        Invoke("DestroyNow", timeOut);
    }

    // destroy this object
    void DestroyNow()
    {
    	if(destroyChildren)
        {
            // GetComponentsInChildren includes this object's own transform. Destroy takes effect
            // at the end of the frame.
            foreach (var child in GetComponentsInChildren<Transform>())
            {
                Destroy(child.gameObject);
            }
        }
        else if(detachChildren)
    	{
			transform.DetachChildren();
		}

        Destroy(gameObject);
    }
}
