/*
 * Plays the attached AudioSource's own clip when the one 2D physics event chosen by the serialized
 * mode occurs, and None plays on no event. Each callback checks mode before playing, so the other
 * collision and trigger callbacks are ignored, and Play restarts the clip if it is still sounding.
 */
using UnityEngine;

/// 
/// Plays sounds on hit/rock/etc.
/// 
[RequireComponent(typeof(AudioSource))]
public class PlayOnHit2DEvent : MonoBehaviour
{
    public enum Hit2DEventMode { None, OnCollisionEnter, OnCollisionExit, OnTriggerEnter, OnTriggerExit }
    [SerializeField]
    Hit2DEventMode mode;

    private AudioSource audiosrc;
    private GameObject servitor;

    private void Awake()
    {
        audiosrc = GetComponent<AudioSource>();
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (mode == Hit2DEventMode.OnCollisionEnter)
        {
            audiosrc.Play();
        }
    }

    private void OnCollisionExit2D(Collision2D col)
    {
        if (mode == Hit2DEventMode.OnCollisionExit)
        {
            audiosrc.Play();
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (mode == Hit2DEventMode.OnTriggerEnter)
        {
            audiosrc.Play();
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (mode == Hit2DEventMode.OnTriggerExit)
        {
            audiosrc.Play();
        }
    }
}
