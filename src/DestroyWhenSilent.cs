/*
 * Removes its game object on the first frame the attached AudioSource is not playing.
 */
using UnityEngine;

public class DestroyWhenSilent : MonoBehaviour {

    private AudioSource src;
	
	void Start () {
	    src = GetComponent<AudioSource>();
	}
	
	
	void Update () {
        if (!src.isPlaying)
        {
            Destroy(gameObject);
        }
	}
}
