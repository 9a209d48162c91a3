/*
 * Keeps an AudioSource playing random clips from audioList with a random pause before each one.
 * Whenever the source is idle, a coroutine waits between loopDelayMin and loopDelayMax seconds and
 * then plays a clip; canLoop stops Update from starting overlapping waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayFromList : MonoBehaviour
{
    private AudioSource src;
    public List<AudioClip> audioList = new List<AudioClip>();
    public float loopDelayMin = 1;
    public float loopDelayMax = 2;

    private bool canLoop = true;

    void Awake()
    {
        src = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (!src.isPlaying && canLoop)
        {
            StartCoroutine("PlaySound");
        }
    }

    IEnumerator PlaySound()
    {
        canLoop = false;
        yield return new WaitForSeconds(Random.Range(loopDelayMin, loopDelayMax));
        src.clip = audioList[Random.Range(0, audioList.Count)];
        src.Play();
        canLoop = true;
    }
}
