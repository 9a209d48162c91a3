using UnityEngine;

/// <summary>
/// Rotate the transform's rotation so its up vector points up.
/// </summary>
public class KeepUpright : MonoBehaviour
{
    public Vector3 up = Vector3.up;
    public Vector3 forward = Vector3.forward;

    // Update is called once per frame
    void Update()
    {
        // Each frame the rotation is rebuilt from forward and up, discarding any other rotation
        // applied.
        Quaternion rot = transform.rotation;
        rot.SetLookRotation(forward, up);
        transform.rotation = rot;
    }
}
