/*
 * Passes its shake settings to RC_GameManager.ShakeCamera, at Start if autoPlay is set, then
 * destroys this component.
 */
using UnityEngine;

public class RC_CameraShake : MonoBehaviour
{
    public bool autoPlay = false;
    public float shakeAmount = 5f;
    public float shakeTime = 4f;
    public Vector3 shakeAxis = Vector3.one;

    void Start()
    {
        if (autoPlay) StartShake();
    }

    public void StartShake()
    {
        RC_GameManager.ShakeCamera(shakeAmount, shakeTime, shakeAxis);
        Destroy(this);
    }
}
