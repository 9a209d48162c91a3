/*
 * Spins the object about its own position around axis at speed degrees per second.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public Vector3 axis;
    public float speed = 10.0F;


    void Update()
    {
        transform.RotateAround(transform.position, axis, Time.deltaTime * speed);
    }
}
