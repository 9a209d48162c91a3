/*
 * Plays the attached AudioSource's own clip when the one 3D physics event chosen by the serialized
 * mode occurs, and None plays on no event. Each callback checks mode before playing, so the other
 * collision and trigger callbacks are ignored, and Play restarts the clip if it is still sounding.
 */
using UnityEngine;

/// 
/// Plays sounds on hit/rock/etc.
/// 
[RequireComponent(typeof(AudioSource))]
public class PlayOnHit3DEvent : MonoBehaviour
{
    public enum Hit3DEventMode { None, OnCollisionEnter, OnCollisionExit, OnTriggerEnter, OnTriggerExit }
    [SerializeField]
    Hit3DEventMode mode;

    private AudioSource audiosrc;
    private GameObject servitor;

    private void Awake()
    {
        audiosrc = GetComponent<AudioSource>();
    }

    private void OnCollisionEnter(Collision col)
    {
        if (mode == Hit3DEventMode.OnCollisionEnter)
        {
            audiosrc.Play();
        }
    }

    private void OnCollisionExit(Collision col)
    {
        if (mode == Hit3DEventMode.OnCollisionExit)
        {
            audiosrc.Play();
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (mode == Hit3DEventMode.OnTriggerEnter)
        {
            audiosrc.Play();
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (mode == Hit3DEventMode.OnTriggerExit)
        {
            audiosrc.Play();
        }
    }
}
