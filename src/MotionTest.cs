using UnityEngine;

public class MotionTest : MonoBehaviour 
{
	public float rate;
	public float amplitude;

	private Vector3 initial;

	// Use this for initialization
	void Start () 
	{
		initial = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 pos = initial;

		// Circles the start point in the x-z plane with radius amplitude, at rate radians per
		// second. y stays fixed.
		pos.x = initial.x + Mathf.Sin(Time.time * rate) * amplitude;
		pos.z = initial.z + Mathf.Cos(Time.time * rate) * amplitude;

		transform.position = pos;
	}
}
