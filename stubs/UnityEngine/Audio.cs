// Stand-in for Unity's audio, a plain device: clips hold samples, sources keep a play clock that
// follows the frame loop, the mixer stores its groups and exposed values, and the microphone fills
// a clip from the host's signal while recording.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool GetData(float[] target, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, target, 0, Math.Min(target.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    /// <summary>time runs with the frames; it holds at the clip's length for the frame it ends in, then stops or loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float panStereo;
        public float spatialBlend;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        public float time;

        bool playing, paused;
        float oneShotLeft;

        public bool isPlaying => playing && !paused || oneShotLeft > 0;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            paused = false;
            time = 0;
        }

        public void Stop()
        {
            playing = paused = false;
            time = 0;
            oneShotLeft = 0;
        }

        public void Pause() { paused = playing; }

        /// <summary>
        /// In this stub, volumeScale is ignored and the one-shot only keeps isPlaying true for the
        /// clip's length, whereas Unity plays the clip at the source volume scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1)
        {
            if (oneShot != null) oneShotLeft = Math.Max(oneShotLeft, oneShot.length);
        }

        internal void Step(float dt)
        {
            oneShotLeft -= dt;
            if (!playing || paused) return;
            if (time >= clip.length)
            {
                if (loop) time = 0;
                else { playing = false; time = 0; }
                return;
            }
            time = Math.Min(time + dt * Math.Abs(pitch), clip.length);
        }
    }

    public static class Microphone
    {
        /// <summary>The devices the host has plugged in.</summary>
        public static string[] devices = new string[0];
        /// <summary>What the microphone hears at a time in seconds; the host may set it.</summary>
        public static Func<float, float> signal = t => 0.5f * Mathf.Sin(2 * Mathf.PI * 440 * t);

        static AudioClip recording;
        static string recordingDevice;
        static bool looping;
        static int position;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = AudioClip.Create(deviceName, lengthSec * frequency, 1, frequency, false);
            recordingDevice = deviceName;
            looping = loop;
            position = 0;
            return recording;
        }

        public static bool IsRecording(string deviceName) => recording != null && recordingDevice == deviceName;
        public static void End(string deviceName) { if (IsRecording(deviceName)) recording = null; }

        internal static void Step(float dt)
        {
            if (recording == null) return;
            int count = (int)Math.Round(dt * recording.frequency);
            float[] chunk = new float[1];
            for (int i = 0; i < count; i++)
            {
                if (position >= recording.samples)
                {
                    if (!looping) { recording = null; return; }
                    position = 0;
                }
                chunk[0] = signal((Time.time - dt) + (float)i / recording.frequency);
                recording.SetData(chunk, position++);
            }
        }

        internal static void Reset()
        {
            recording = null;
            devices = new string[0];
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    /// <summary>Built by the host from the names of the groups under "Master".</summary>
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public AudioMixer(params string[] groupNames)
        {
            name = "Mixer";
            groups.Add(new AudioMixerGroup { name = "Master", audioMixer = this });
            foreach (string g in groupNames) groups.Add(new AudioMixerGroup { name = g, audioMixer = this });
        }

        /// <summary>"Master" matches Master and every group under it; another path matches that group.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => subPath == "Master" || g.name == subPath).ToArray();

        /// <summary>
        /// In this stub, any name is stored and true is returned, whereas Unity returns false when
        /// the mixer has no exposed parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
