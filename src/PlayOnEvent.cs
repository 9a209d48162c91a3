/*
 * Plays the AudioSource at one chosen lifecycle event; for OnDisable and OnDestroy it copies the
 * clip to a new helper object, whose DestroyWhenSilent removes it once silent, so the sound
 * outlives this object.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayOnEvent : MonoBehaviour {

    public enum EventMode
    {
        None, Start, OnEnable, OnDisable, OnDestroy
    }

    [SerializeField]
    EventMode mode;

    private AudioSource audiosrc;
    private GameObject servitor;

    /// <summary>
    /// Set in Awake because Unity runs Awake before OnEnable, where OnEnable mode already plays.
    /// </summary>
    void Awake()
    {
        audiosrc = GetComponent<AudioSource>();
    }

    void Start()
    {
        if (mode == EventMode.Start) audiosrc.Play();
    }

    void OnEnable()
    {
        // Re-enabling cuts off a helper that is still playing from the last disable.
        if (servitor != null)
        {
            //We now have servitor but has been Re-Enabled.
            Destroy(servitor);
        }
        if(mode == EventMode.OnEnable) audiosrc.Play();
    }

    void OnDisable()
    {
        if (mode == EventMode.OnDisable)
        {
            servitor = new GameObject(name + " [servitor]", typeof(AudioSource), typeof(DestroyWhenSilent));
            AudioSource servitorAudio = servitor.GetComponent<AudioSource>();
            // Only the clip is copied; volume and the other settings keep the new source's
            // defaults.
            servitorAudio.clip = audiosrc.clip;
            servitorAudio.Play();
        }
    }

    void OnDestroy()
    {
        if (mode == EventMode.OnDestroy)
        {
            servitor = new GameObject(name + " [servitor]", typeof(AudioSource), typeof(DestroyWhenSilent));
            AudioSource servitorAudio = servitor.GetComponent<AudioSource>();
            servitorAudio.clip = audiosrc.clip;
            servitorAudio.Play();
        }
    }
}
