/*
 * Draws on-screen buttons each GUI pass to record from the first microphone, then save the clip
 * through SavWav or play it back on this object's AudioSource; the save and playback buttons
 * appear only once a recording has started.
 */
using UnityEngine;

public class RC_RecordAudio : MonoBehaviour {

    AudioSource audio;
    AudioClip myAudioClip;
    string microphoneName;
	
	void Start () {
        audio = GetComponent<AudioSource>();
        // Needs at least one microphone; an empty device list throws here.
        microphoneName = Microphone.devices[0];
	}

    void OnGUI()
    {
        if (Microphone.IsRecording(microphoneName))
        {
            if (GUI.Button(new Rect(10, 10, 150, 100), "Stop Record"))
            {
                Microphone.End(microphoneName);
            }
        }
        else
        {
            if (GUI.Button(new Rect(10, 10, 150, 100), "Record"))
            {
                // Non-looping 60-second clip at 44100 Hz; recording stops by itself when the clip
                // is full.
                myAudioClip = Microphone.Start(microphoneName, false, 60, 44100);
            }
        }

        if (myAudioClip != null)
        {
            GUI.Label(new Rect(10, 110, 150, 10), SavWav.savePath);

            if (GUI.Button(new Rect(10, 120, 150, 100), "Save Recording"))
            {
                SavWav.Save("myfile", myAudioClip);
            }

            if (audio.isPlaying)
            {
                if (GUI.Button(new Rect(10, 220, 150, 100), "Stop"))
                {
                    audio.Stop();
                }
            }
            else
            {
                if (GUI.Button(new Rect(10, 220, 150, 100), "Play"))
                {
                    if (myAudioClip)
                    {
                        audio.clip = myAudioClip;
                        audio.Play();
                    }
                }
            }
        }
    }
}
