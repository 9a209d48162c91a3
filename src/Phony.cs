/*
 * Central audio manager: one-shot sounds are spawned as temporary GameObjects that carry an
 * AudioSource, and music tracks play on persistent child channel objects that cross-fade through
 * LeanTween. Nearly all state is static; the scene instance set in Awake is used only as the
 * parent for channel objects. Start fills the mixer-group table, and ImprintSound and ImprintTrack
 * index into it, so Start must run before any sound or track is imprinted. A sound goes through a
 * PlaySound overload, then PlaySoundParams builds the object and ImprintSound copies the settings;
 * PhonyPlayer then starts it and hands it to ManageSound, and Update destroys it once it stops.
 * Music goes through PlayChannel, which finds or registers a channel, imprints the track at volume
 * zero and tweens it up to the track volume.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;

#pragma warning disable CS0168

public class Phony : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; RegisterChannel parents every new channel object under it, so no channel can
    /// be registered before an instance has woken.
    /// </summary>
    public static Phony Instance;

    public static AudioMixer mixer;
    /// <summary>
    /// Filled in Start from the groups matching "Master" and keyed by group name; ImprintSound and
    /// ImprintTrack look up soundMixerGroup and musicMixerGroup here, and the Dictionary indexer
    /// throws KeyNotFoundException when a name is absent.
    /// </summary>
    private static Dictionary<string, AudioMixerGroup> mixerGroups = new Dictionary<string, AudioMixerGroup>();

    /// <summary>
    /// Searched linearly by FindSound; ValidateIDs throws at startup if two entries share an id.
    /// </summary>
    public static List<PhonySound> sounds = new List<PhonySound>();
    public static string soundMixerGroup = "SoundFx";

    /// <summary>
    /// Track library searched by FindTrack and TraceImprintedTrack; both iterate it directly, so it
    /// must be assigned before a channel is registered by id.
    /// </summary>
    public static PhonyTrack[] music;
    public static string musicMixerGroup = "Music";

    /// <summary>
    /// One-shot sources that have started playing; Update destroys each one's object once it stops.
    /// </summary>
    private static List<AudioSource> managed = new List<AudioSource>();
    /// <summary>
    /// AssignChannel throws when a track id is already held by a channel, so through it each id
    /// sits on at most one channel and FindChannel's first match is the only one.
    /// </summary>
    private static List<Channel> channels = new List<Channel>();

    /// <summary>
    /// Static places the sound at a fixed position, Child parents it to the target transform, and
    /// Mime neither parents nor positions it but hands the target to a Mime component.
    /// </summary>
    public enum LatchMode { Static, Child, Mime }

    /// <summary>
    /// Seconds that each PlayChannel fade-in and fade-out lasts; changed by SetChannelFade.
    /// </summary>
    private static float channelFade = 3f;
    /// <summary>
    /// Easing shared by every channel tween; SetTweenMode affects only tweens started afterwards.
    /// </summary>
    private static LeanTweenType tweenMode = LeanTweenType.linear;

    /// <summary>
    /// Inspector-editable settings that ImprintSound copies onto an AudioSource; pitchDisparity
    /// scales a random pitch offset of up to ±3 on each play.
    /// </summary>
    [Serializable]
    public class PhonySound
    {
        public string id;
        public AudioClip clip;
        [Range(0, 1)]
        public float volume = 0.8f;
        [Range(-3, 3)]
        public float pitch = 1;
        [Range(0, 1)]
        public float pitchDisparity;
        [Range(-1, 1)]
        public float panStereo;
        public bool loop;
    }

    /// <summary>
    /// Music entry whose volume is the fade-in target in PlayChannel and the immediate level in
    /// PlayChannelInstant.
    /// </summary>
    [Serializable]
    public class PhonyTrack
    {
        public string id;
        public AudioClip clip;
        [Range(0, 1)]
        public float volume = 0.8f;
        [SerializeField]
        public bool loop = true;
    }

    /// <summary>
    /// Persistent music player: a GameObject under the Phony instance with its own AudioSource,
    /// plus the track currently imprinted on it.
    /// </summary>
    [Serializable]
    public class Channel
    {
        public GameObject gameObject;
        public AudioSource audioSource;
        public PhonyTrack track;

        /// <summary>
        /// Passed to LeanTween as the setOnUpdate callback, so each tween step writes the
        /// interpolated value straight into the source volume.
        /// </summary>
        public void UpdateVolume(float val)
        {
            audioSource.volume = val;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The checks below only log. The group table is filled only when a mixer is present, and
        // ValidateIDs runs last, so duplicate ids throw after the groups are cached.
        if (mixer == null)
        {
            Debug.LogError("Phony requires a mixer to be assigned in order to function.");
        }

        if (sounds.Count == 0)
        {
            Debug.LogWarning("Phony does not have any sounds set.");
        }

        // Grab and save mixer groups
        if (mixer != null)
        {
            foreach (AudioMixerGroup i in mixer.FindMatchingGroups("Master"))
            {
                mixerGroups.Add(i.name, i);
            }
        }

        // Warns when only one group matched, because soundMixerGroup and musicMixerGroup are
        // looked up as separate names.
        if (mixerGroups.Count == 1)
        {
            Debug.LogWarning("Phony works best with multiple mixer groups.");
        }

        ValidateIDs();
    }

    void Update()
    {
        // Destroy managed sounds
        if (managed.Count > 0)
        {
            // Walks backwards so that RemoveAt and Remove don't shift entries still to be visited.
            // Null entries are sources whose objects were already destroyed, for example by
            // StopAllSounds, so they are dropped without another Destroy.
            for (int i = managed.Count - 1; i >= 0; --i)
            {
                if (managed[i] == null)
                {
                    managed.RemoveAt(i);
                    continue;
                }

                // A looping sound keeps playing and stays in the list until its loop is turned off
                // and the clip ends.
                if (!managed[i].isPlaying)
                {
                    GameObject soundObject = managed[i].gameObject;
                    managed.Remove(managed[i]);
                    Destroy(soundObject);
                }
            }
        }
    }

    //
    // ================ AUDIO ================
    //

    // Sounds

    public static GameObject PlaySound(string soundId, GameObject target, LatchMode latch = LatchMode.Static)
    {
        return PlaySound(soundId, target.transform, latch);
    }
    /// <summary>
    /// Throws instead of returning null when the id is unknown, so a misspelled id shows up at the
    /// call site.
    /// </summary>
    public static GameObject PlaySound(string soundId, Transform target, LatchMode latch = LatchMode.Static)
    {
        PhonySound sound = FindSound(soundId);
        if (sound != null)
        {
            return PlaySound(sound, target, latch);
        }
        throw new Exception("The passed string [" + soundId + "] does not match any sound ID in the manager. (check spelling/case?)");
    }

    public static GameObject PlaySound(string soundId, Vector3 target)
    {
        PhonySound sound = FindSound(soundId);
        if (sound != null)
        {
            return PlaySound(sound, target);
        }
        throw new Exception("The passed string [" + soundId + "] does not match any sound ID in the manager. (check spelling/case?)");
    }

    public void PlaySound(string soundId)
    {
        // Plays the sound by id at the main camera's current position, with Static latching.
        PlaySound(soundId, Camera.main.transform.position);
    }

    public void PlayRandomSound()
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Count-1; for example, 4 sounds give 0 to 3.
        int index = UnityEngine.Random.Range(0, sounds.Count);
        PlaySound(sounds[index], Camera.main.transform.position);
    }

    public static GameObject PlaySound(PhonySound sound, GameObject target, LatchMode latch = LatchMode.Static)
    {
        return PlaySound(sound, target.transform, latch);
    }
    public static GameObject PlaySound(PhonySound sound, Transform target, LatchMode latch = LatchMode.Static)
    {
        if (sound != null)
        {
            // Passes both the transform and its current position: Child and Mime use the
            // transform, and Static uses the position.
            return PlaySoundParams(sound, latch, target, target.position);
        }
        throw new Exception("The passed sound is null.");
    }

    public static GameObject PlaySound(PhonySound sound, Vector3 target)
    {
        if (sound != null)
        {
            // With no transform, only Static placement is possible, so the latch is fixed.
            return PlaySoundParams(sound, LatchMode.Static, null, target);
        }
        throw new Exception("The passed sound is null.");
    }

    public static GameObject PlaySound(List<string> soundIds, GameObject target, LatchMode latch = LatchMode.Static)
    {
        // Picks one id uniformly at random. An unknown id makes FindSound return null, and the
        // PhonySound overload then throws its "sound is null" exception.
        return PlaySound(FindSound(soundIds[UnityEngine.Random.Range(0, soundIds.Count)]), target, latch);
    }
    public static GameObject PlaySound(List<string> soundIds, Transform target, LatchMode latch = LatchMode.Static)
    {
        return PlaySound(FindSound(soundIds[UnityEngine.Random.Range(0, soundIds.Count)]), target, latch);
    }
    public static GameObject PlaySound(List<string> soundIds, Vector3 target)
    {
        return PlaySound(FindSound(soundIds[UnityEngine.Random.Range(0, soundIds.Count)]), target);
    }

    public static GameObject PlaySound(List<PhonySound> sounds, GameObject target, LatchMode latch = LatchMode.Static)
    {
        return PlaySound(sounds[UnityEngine.Random.Range(0, sounds.Count)], target, latch);
    }
    public static GameObject PlaySound(List<PhonySound> sounds, Transform target, LatchMode latch = LatchMode.Static)
    {
        return PlaySound(sounds[UnityEngine.Random.Range(0, sounds.Count)], target, latch);
    }
    public static GameObject PlaySound(List<PhonySound> sounds, Vector3 target)
    {
        return PlaySound(sounds[UnityEngine.Random.Range(0, sounds.Count)], target);
    }

    /// <summary>
    /// Builds a new GameObject on every call. Nothing plays inside this method: the PhonyPlayer
    /// added here starts playback in its own Start or Update, once ImprintSound has set the clip.
    /// </summary>
    private static GameObject PlaySoundParams(PhonySound sound, LatchMode latch, Transform target, Vector3 position)
    {
        GameObject soundObject;
        if (latch == LatchMode.Mime)
        {
            soundObject = new GameObject("PhonySound(" + sound.id + ")", typeof(AudioSource), typeof(PhonyPlayer), typeof(Mime));
            soundObject.GetComponent<Mime>().target = target;
        }
        else
        {
            soundObject = new GameObject(sound.id, typeof(AudioSource), typeof(PhonyPlayer));

            if (latch == LatchMode.Child)
            {
                // With worldPositionStays false the local offset is zero, so the sound sits
                // exactly at the target and moves with it; destroying the target also destroys the
                // sound.
                soundObject.transform.SetParent(target, false);
            }
            else
            {
                soundObject.transform.position = position;
            }
        }

        ImprintSound(sound, soundObject.GetComponent<AudioSource>());
        return soundObject;
    }

    public static void StopAllSounds()
    {
        // Destroys the objects but leaves their entries in managed; Update removes each entry once
        // it compares equal to null.
        foreach (AudioSource i in managed)
        {
            Destroy(i.gameObject);
        }
    }

    public static void StopAllAudio()
    {
        StopAllSounds();
        StopAllChannels();
    }

    // Music

    public static void PlayChannel(string trackId)
    {
        PlayChannel(trackId, false);
    }

    /// <summary>
    /// If the id is neither on a channel nor in music, RegisterChannel logs an error and returns
    /// null, and nothing plays. Unless parallel is set, every other playing channel tweens from its
    /// current volume to 0. Play is called even when the channel is already playing, which restarts
    /// the clip from the beginning.
    /// </summary>
    public static void PlayChannel(string trackId, bool parallel)
    {
        Channel channel = FindChannel(trackId);
        if (channel == null)
        {
            channel = RegisterChannel(trackId);
        }

        if (channel != null)
        {
            // Faded channels keep playing at volume 0; they are not stopped. The requested channel
            // only fades in.
            foreach (Channel i in channels)
            {
                if (!parallel && i != channel && i.audioSource.isPlaying)
                {
                    LeanTween.value(i.gameObject, i.audioSource.volume, 0, channelFade)
                        .setEase(tweenMode).setOnUpdate(i.UpdateVolume);
                }
            }

            // A new channel starts at 0 because of ImprintTrack. For example, with channelFade 3
            // and a track volume of 0.8, a linear tween reaches 0.4 after 1.5 seconds.
            LeanTween.value(channel.gameObject, channel.audioSource.volume, channel.track.volume, channelFade)
                .setEase(tweenMode).setOnUpdate(channel.UpdateVolume);

            channel.audioSource.Play();
        }
    }

    /// <summary>
    /// Uses no tweens: the other channels stop outright and the target jumps to its track volume.
    /// The stop loop also reaches the target channel, but the Play call that follows starts it
    /// again.
    /// </summary>
    public static void PlayChannelInstant(string trackId, bool parallel = false)
    {
        Channel channel = FindChannel(trackId);
        if (channel == null)
        {
            channel = RegisterChannel(trackId);
        }

        // Stop all other music channels
        if (!parallel)
        {
            foreach (Channel i in channels)
            {
                if (i.audioSource.isPlaying)
                {
                    i.audioSource.Stop();
                }
            }
        }

        channel.audioSource.volume = channel.track.volume;
        channel.audioSource.Play();
    }

    public static void StopChannel(string trackId)
    {
        // An unknown id is ignored.
        Channel channel = FindChannel(trackId);

        if (channel != null)
        {
            channel.audioSource.Stop();
        }
    }
    public static void StopChannel(Channel channel)
    {
        channel.audioSource.Stop();
    }

    public static void StopAllChannels()
    {
        if (channels.Count > 0)
        {
            foreach (Channel i in channels)
            {
                StopChannel(i);
            }
        }
    }

    //
    // ================ MANAGEMENT ================
    //
    // Channels
    public static Channel RegisterChannel()
    {
        Channel channel = new Channel();
        // The name uses channels.Count before the Add, which is the new channel's index;
        // RenameChannels restores this pattern after removals.
        channel.gameObject = new GameObject("Channel " + channels.Count, typeof(AudioSource));
        channels.Add(channel);
        channel.audioSource = channel.gameObject.GetComponent<AudioSource>();
        channel.gameObject.transform.SetParent(Instance.transform);
        return channel;
    }

    public static Channel RegisterChannel(PhonyTrack track)
    {
        if (track == null)
        {
            Debug.LogError("The track is null.");
            return null;
        }

        Channel channel = RegisterChannel();
        AssignChannel(channel, track);

        return channel;
    }

    public static Channel RegisterChannel(string trackId)
    {
        // Returns null after logging an error when the id is not in music, and PlayChannel treats
        // that null as nothing to play.
        if (FindTrack(trackId) == null)
        {
            Debug.LogError("The track couldn't be found.");
            return null;
        }

        Channel channel = RegisterChannel();
        AssignChannel(channel, FindTrack(trackId));

        return channel;
    }

    /// <summary>
    /// Throws when any channel, including the one being assigned, already holds a track with this
    /// id. The int overload indexes channels directly, and the track-only overload targets the most
    /// recently registered channel.
    /// </summary>
    public static void AssignChannel(Channel channel, PhonyTrack track)
    {
        if (FindChannel(track.id) != null)
        {
            throw new Exception();
        }

        channel.track = track;
        ImprintTrack(track, channel.audioSource);
    }
    public static void AssignChannel(int channel, PhonyTrack track)
    {
        if (FindChannel(track.id) != null)
        {
            throw new Exception();
        }

        channels[channel].track = track;
        ImprintTrack(track, channels[channel].audioSource);
    }
    public static void AssignChannel(PhonyTrack track)
    {
        if (FindChannel(track.id) != null)
        {
            throw new Exception();
        }

        channels[channels.Count - 1].track = track;
        ImprintTrack(track, channels[channels.Count - 1].audioSource);
    }

    /// <summary>
    /// Removing the entry, destroying its object and renaming the rest keeps object names equal to
    /// list indices; for example, removing Channel 1 of three renames the old Channel 2 to Channel
    /// 1.
    /// </summary>
    public static void UnregisterChannel(Channel channel)
    {
        if (!channels.Contains(channel))
        {
            Debug.LogError("The channel could not be unregistered as it does not seem to be registered.");
            return;
        }

        channels.Remove(channel);
        Destroy(channel.gameObject);
        RenameChannels();
    }
    public static void UnregisterChannel(int channelIndex)
    {
        // Valid indices run from 0 to Count-1; larger values are logged and ignored.
        if (channelIndex > channels.Count - 1)
        {
            Debug.LogError("The channel could not be unregistered as the index is too high.");
            return;
        }

        Channel channel = channels[channelIndex];

        channels.RemoveAt(channelIndex);
        Destroy(channel.gameObject);
        RenameChannels();
    }

    public static void UnregisterChannel(string trackId)
    {
        if (FindChannel(trackId) == null)
        {
            Debug.LogError("The channel could not be unregistered as it does not seem to be registered.");
            return;
        }

        Channel channel = FindChannel(trackId);

        channels.Remove(channel);
        Destroy(channel.gameObject);

        RenameChannels();
    }

    public static void UnregisterAllChannels()
    {
        if (channels.Count > 0)
        {
            // Iterates backwards because each UnregisterChannel call removes the entry it is
            // given; renaming runs after every removal.
            for (int i = channels.Count - 1; i >= 0; --i)
            {
                UnregisterChannel(channels[i]);
            }
        }
    }

    // Search

    public static Channel FindChannel(string trackId)
    {
        if (channels.Count > 0)
        {
            foreach (Channel i in channels)
            {
                // Channels with no track are skipped; returns the first match, or null when none
                // matches.
                if (i.track != null && i.track.id == trackId)
                {
                    return i;
                }
            }
        }
        return null;
    }

    public static void RenameChannels()
    {
        for (int i = 0; i < channels.Count; ++i)
        {
            channels[i].gameObject.name = "Channel " + i;
        }
    }

    public static void SetTweenMode(LeanTweenType mode)
    {
        tweenMode = mode;
    }

    public static PhonySound FindSound(string soundId)
    {
        foreach (PhonySound i in sounds)
        {
            // C# string equality is ordinal and case-sensitive, so ids must match exactly; a miss
            // returns null instead of throwing.
            if (i.id == soundId)
            {
                return i;
            }
        }
        return null;
    }

    public static PhonyTrack FindTrack(string trackId)
    {
        foreach (PhonyTrack i in music)
        {
            if (i.id == trackId)
            {
                return i;
            }
        }
        return null;
    }

    //
    // ================ SUPPORT ================
    //

    public static void ImprintSound(PhonySound src, AudioSource dest)
    {
        dest.clip = src.clip;
        dest.volume = src.volume;
        // Example: pitch 1 with disparity 0.5 and a random draw of 2 gives 2, and a draw of -3
        // gives -0.5; pitch 2.5 with disparity 1 and a draw of 2 gives 4.5, which the clamp
        // reduces to 3.
        dest.pitch = Mathf.Clamp(src.pitch + UnityEngine.Random.Range(-3f, 3f) * src.pitchDisparity, -3, 3);
        dest.panStereo = src.panStereo;
        dest.loop = src.loop;

        dest.outputAudioMixerGroup = mixerGroups[soundMixerGroup];
    }

    public static void ImprintTrack(PhonyTrack src, AudioSource dest)
    {
        dest.clip = src.clip;
        // Starts silent so that PlayChannel can fade in from zero; a spatialBlend of 0 makes music
        // fully 2D.
        dest.volume = 0f;
        dest.loop = src.loop;
        dest.spatialBlend = 0f;

        dest.outputAudioMixerGroup = mixerGroups[musicMixerGroup];
    }

    // Misc

    public static void ManageSound(AudioSource audioSource)
    {
        managed.Add(audioSource);
    }

    /// <summary>
    /// Matches by clip reference and returns the first track that shares the source's clip, or
    /// null.
    /// </summary>
    public static PhonyTrack TraceImprintedTrack(AudioSource target)
    {
        foreach (PhonyTrack i in music)
        {
            if (i.clip == target.clip)
            {
                return i;
            }
        }
        return null;
    }

    // Params

    public static void SetChannelFade(float time)
    {
        channelFade = time;
    }

    public static void SetMasterPitch(float pitch)
    {
        // AudioMixer.SetFloat changes only a parameter exposed on the mixer under this exact name,
        // so the mixer asset must expose it.
        mixer.SetFloat("masterPitch", pitch);
    }

    public static void SetMasterVolume(float vol)
    {
        mixer.SetFloat("masterVol", vol);
    }

    public static void SetSoundVolume(float vol)
    {
        mixer.SetFloat("sfxVol", vol);
    }

    public static void SetMusicVolume(float vol)
    {
        mixer.SetFloat("musicVol", vol);
    }

    /// <summary>
    /// Compares every pair once because j starts at i+1, so 4 sounds give 6 comparisons; throws on
    /// the first duplicate it finds.
    /// </summary>
    public void ValidateIDs()
    {
        for (int i = 0; i < sounds.Count; ++i)
        {
            for (int j = i + 1; j < sounds.Count; ++j)
            {
                if (sounds[i].id == sounds[j].id)
                {
                    throw new Exception("One or more sound IDs have collided");
                }
            }
        }

        for (int i = 0; i < music.Length; ++i)
        {
            for (int j = i + 1; j < music.Length; ++j)
            {
                if (music[i].id == music[j].id)
                {
                    throw new Exception("One or more track IDs have collided");
                }
            }
        }
    }
}
