/*
 * Drives the static Phony audio manager through one shared, started instance and checks its
 * sounds, channels, mixer settings and the PhonyEvent, PhonyMusicEvent and PlayOnInput components.
 * The constructor hands StartedPhony's object to the EngineTest base. It then clears every channel
 * and restores a fade of 1 and a linear tween, so each test starts from the same channel state.
 * StartedPhony builds Phony on its first call and returns the cached object after that. Tests
 * advance time with Host.Frame and Host.Run, then read results from AudioSource components, the
 * mixer and Debug.messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Phony's state is static and its Start may run once a process, so these tests share one started
/// Phony, kept through each test's reset. It starts with no sounds and a mixer with Master alone.
/// </summary>
public class PhonyTests : EngineTest
{
    /// <summary>
    /// Cached across test instances. A non-null value tells StartedPhony that the build and start
    /// have already happened.
    /// </summary>
    static GameObject phony;
    /// <summary>
    /// The mixer given to Phony before start. It is kept so tests can read its parameters and
    /// compare its groups with what sources are routed to.
    /// </summary>
    static AudioMixer mixer;
    /// <summary>
    /// Snapshot of Debug.messages taken right after the start frame. It lets the start warnings be
    /// checked from whichever test runs later.
    /// </summary>
    static List<string> startLog;

    /// <summary>
    /// Runs before every test. The timings asserted below depend on this baseline of no channels, a
    /// fade of 1 and a linear ease.
    /// </summary>
    public PhonyTests() : base(StartedPhony())
    {
        Phony.UnregisterAllChannels();
        Phony.SetChannelFade(1);
        Phony.SetTweenMode(LeanTweenType.linear);
    }

    /// <summary>
    /// Configures the static fields Phony reads at start, creates the object and runs one frame so
    /// its start runs. It adds the sounds only after that frame.
    /// </summary>
    static GameObject StartedPhony()
    {
        if (phony != null) return phony;
        // Reached only on the first call, because the guard above returns early afterwards, so
        // later tests keep the started Phony.
        Host.Reset();
        mixer = new AudioMixer();
        Phony.mixer = mixer;
        // Sound and music share the single Master group. That setup is what the
        // multiple-mixer-groups warning in the start log refers to.
        Phony.soundMixerGroup = Phony.musicMixerGroup = "Master";
        // The list stays empty through the start frame so that start logs the no-sounds warning.
        Phony.sounds = new List<Phony.PhonySound>();
        Phony.music = new[]
        {
            new Phony.PhonyTrack { id = "theme", clip = Clip("theme", 5), volume = 0.6f },
            new Phony.PhonyTrack { id = "battle", clip = Clip("battle", 5), volume = 0.9f },
        };
        phony = new GameObject("Phony", typeof(Phony));
        Host.Frame();
        startLog = new List<string>(Debug.messages);
        // Sounds are added after start so every test can play them. "hum" loops, which lets tests
        // show a sound outliving its 0.1 clip.
        Phony.sounds.Add(new Phony.PhonySound { id = "hit", clip = Clip("hit", 0.1f) });
        Phony.sounds.Add(new Phony.PhonySound { id = "hum", clip = Clip("hum", 0.1f), loop = true });
        return phony;
    }

    static AudioSource Source(GameObject sound) => sound.GetComponent<AudioSource>();

    [Fact]
    public void PlaySoundPlacesLatchesAndPlaysThenPhonyDestroysTheSilentObject()
    {
        GameObject target = new GameObject("target");
        target.transform.position = new Vector3(2, 0, 0);

        // Exercises five overloads: an id with a GameObject, an id with a Transform latched as
        // Child, a PhonySound latched as Mime, an id list at a point, and a PhonySound list at a
        // Transform.
        GameObject still = Phony.PlaySound("hit", target);
        GameObject child = Phony.PlaySound("hit", target.transform, Phony.LatchMode.Child);
        GameObject mime = Phony.PlaySound(Phony.FindSound("hit"), target, Phony.LatchMode.Mime);
        GameObject atPoint = Phony.PlaySound(new List<string> { "hit" }, new Vector3(5, 5, 0));
        GameObject fromList = Phony.PlaySound(new List<Phony.PhonySound> { Phony.FindSound("hum") }, target.transform);

        // Nothing plays until a frame passes. No volume is given for "hit", yet the source already
        // reads 0.8 and holds the clip.
        Assert.False(Source(still).isPlaying);
        Assert.Equal(0.8f, Source(still).volume);
        Assert.Same(Phony.FindSound("hit").clip, Source(still).clip);
        Host.Frame();

        foreach (GameObject s in new[] { still, child, mime, atPoint, fromList })
        {
            Assert.True(Source(s).isPlaying);
            // Every sound is playing after one frame, and none of them still carries a PhonyPlayer
            // component.
            Assert.Null(s.GetComponent<PhonyPlayer>());
        }
        Assert.Same(target.transform, child.transform.parent);
        Near(new Vector3(2, 0, 0), still.transform.position);
        Near(new Vector3(5, 5, 0), atPoint.transform.position);
        Assert.Equal("PhonySound(hit)", mime.name);
        // Moving the target after play shows that both Child and Mime follow it by the next frame.
        // Only Child is asserted to be parented to the target.
        target.transform.position = new Vector3(-3, 1, 0);
        Host.Frame();
        Near(new Vector3(-3, 1, 0), mime.transform.position);
        Near(new Vector3(-3, 1, 0), child.transform.position);

        // 0.2 outlasts the 0.1 clips, so the four one-shot objects are destroyed. The looping
        // "hum" from the list keeps playing.
        Host.Run(0.2f);
        Assert.True(still == null && child == null && mime == null && atPoint == null);
        Assert.True(fromList != null && Source(fromList).isPlaying);
        // An unknown id throws here, unlike PlayChannel, which only logs.
        Assert.Throws<Exception>(() => Phony.PlaySound("nope", target));
    }

    [Fact]
    public void PlaySoundByIdAndPlayRandomSoundPlayAtTheMainCamera()
    {
        // With no target given, both the id overload and PlayRandomSound are expected to place the
        // sound at the MainCamera object.
        GameObject cam = new GameObject("cam", typeof(Camera)) { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 1, -10);

        Phony.Instance.PlaySound("hit");
        Phony.Instance.PlayRandomSound();
        Host.Frame();

        // Sounds are found as untagged objects with an AudioSource. The camera carries its own tag
        // and is left out.
        GameObject[] played = Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), g => g.GetComponent<AudioSource>() != null);
        Assert.Equal(2, played.Length);
        foreach (GameObject g in played)
        {
            Near(new Vector3(0, 1, -10), g.transform.position);
            Assert.True(Source(g).isPlaying);
        }
    }

    [Fact]
    public void PlayChannelCrossFadesOverChannelFade()
    {
        // The first PlayChannel for a track with no channel creates one, named Channel 0 and
        // parented under Phony, and fades it in.
        Phony.PlayChannel("theme");
        Phony.Channel theme = Phony.FindChannel("theme");
        Assert.Equal("Channel 0", theme.gameObject.name);
        Assert.Same(phony.transform, theme.gameObject.transform.parent);
        Assert.True(theme.audioSource.isPlaying && theme.audioSource.loop);

        // Linear fade of 1, halfway through: half of theme's 0.6 volume, so 0.3.
        Host.Run(0.5f);
        Near(0.3f, theme.audioSource.volume, 0.02f);
        // By 1.1 in total the fade is over and the volume rests at the full 0.6.
        Host.Run(0.6f);
        Near(0.6f, theme.audioSource.volume);

        // A plain PlayChannel cross-fades. Theme fades to 0, but its source keeps playing.
        Phony.PlayChannel("battle");
        Phony.Channel battle = Phony.FindChannel("battle");
        Host.Run(1.1f);
        Near(0f, theme.audioSource.volume);
        Assert.True(theme.audioSource.isPlaying);
        Near(0.9f, battle.audioSource.volume);
        // Passing true plays without fading the others out. After the fade, theme is back at 0.6
        // and battle stays at 0.9.
        Phony.PlayChannel("theme", true);
        Host.Run(1.1f);
        Near(0.6f, theme.audioSource.volume);
        Near(0.9f, battle.audioSource.volume);

        // A missing track is logged rather than thrown.
        Phony.PlayChannel("nothing");
        Assert.True(Logged("The track couldn't be found."));

        // Channel objects are gone only after the following frame, so the check waits for
        // Host.Frame.
        Phony.UnregisterAllChannels();
        Host.Frame();
        Assert.True(theme.gameObject == null && battle.gameObject == null);
    }

    [Fact]
    public void InstantPlayAndTheStopsEndWhatTheyName()
    {
        // Registering with a track creates its channel without playing it.
        Phony.RegisterChannel(Phony.FindTrack("battle"));
        Phony.Channel battle = Phony.FindChannel("battle");

        // The instant variant sets the track's full volume at once, with no fade.
        Phony.PlayChannelInstant("battle");
        Assert.Equal(0.9f, battle.audioSource.volume);
        // A track with no channel yet gets one, as with PlayChannel.
        Phony.PlayChannelInstant("theme");
        Phony.Channel theme = Phony.FindChannel("theme");
        // Without true, an instant play stops the other channels. With true, they keep playing.
        Assert.False(battle.audioSource.isPlaying);
        Assert.True(theme.audioSource.isPlaying);
        Phony.PlayChannelInstant("battle", true);
        Assert.True(theme.audioSource.isPlaying && battle.audioSource.isPlaying);

        Phony.StopChannel("theme");
        Assert.False(theme.audioSource.isPlaying);
        Phony.PlayChannelInstant("theme", true);
        Phony.StopAllChannels();
        Assert.False(theme.audioSource.isPlaying || battle.audioSource.isPlaying);

        // StopAllAudio covers both kinds of audio. The looping hum object is destroyed and the
        // theme channel stops.
        GameObject sound = Phony.PlaySound("hum", new Vector3(1, 0, 0));
        Phony.PlayChannelInstant("theme");
        Host.Frame();
        Phony.StopAllAudio();
        Host.Frame();
        Assert.True(sound == null);
        Assert.False(theme.audioSource.isPlaying);
        Phony.UnregisterAllChannels();
    }

    [Fact]
    public void ChannelsAreRegisteredAssignedUnregisteredAndRenamed()
    {
        // Three empty channels. AssignChannel fills one given by object or by index. Given no
        // channel, it takes the next empty one, which is third here because first and second are
        // taken.
        Phony.Channel first = Phony.RegisterChannel();
        Phony.Channel second = Phony.RegisterChannel();
        Phony.Channel third = Phony.RegisterChannel();
        Phony.AssignChannel(first, Phony.FindTrack("theme"));
        Phony.AssignChannel(1, Phony.FindTrack("battle"));
        Phony.PhonyTrack extra = new Phony.PhonyTrack { id = "extra", clip = Clip("extra", 1) };
        Phony.AssignChannel(extra);

        Assert.Same(second, Phony.FindChannel("battle"));
        Assert.Same(Phony.FindTrack("battle"), Phony.TraceImprintedTrack(second.audioSource));
        Assert.Same(third, Phony.FindChannel("extra"));
        // An assigned but unplayed channel sits at volume 0 and routes to the music group, here
        // the mixer's Master.
        Assert.Equal(0f, first.audioSource.volume);
        Assert.Same(mixer.FindMatchingGroups("Master")[0], first.audioSource.outputAudioMixerGroup);
        // Assigning to a channel that already holds a track throws. Registering with a null track
        // returns null.
        Assert.Throws<Exception>(() => Phony.AssignChannel(third, Phony.FindTrack("theme")));
        Assert.Null(Phony.RegisterChannel((Phony.PhonyTrack)null));

        // Removing a channel closes the gap, so the later channels are renamed and third becomes
        // Channel 1.
        Phony.UnregisterChannel("battle");
        Assert.Null(Phony.FindChannel("battle"));
        Assert.Equal("Channel 1", third.gameObject.name);
        // With two channels left, index 5 is out of range and is logged rather than thrown.
        Phony.UnregisterChannel(5);
        Assert.True(Logged("the index is too high"));
        Phony.UnregisterChannel(1);
        Assert.Null(Phony.FindChannel("extra"));
        Phony.UnregisterChannel(first);
        Assert.Null(Phony.FindChannel("theme"));
        // Channels can be removed by id, by index or by object. A channel registered and removed
        // in one statement leaves none behind.
        Phony.UnregisterChannel(Phony.RegisterChannel());
        Host.Frame();
        Assert.True(first.gameObject == null && second.gameObject == null && third.gameObject == null);

        // Looking up a missing sound id returns null.
        Assert.Null(Phony.FindSound("nope"));
        Assert.Equal("battle", Phony.FindTrack("battle").id);
    }

    [Fact]
    public void SettingsReachTheMixerAndTheNextFade()
    {
        // Each setter writes its value unchanged into one named mixer parameter: masterVol,
        // sfxVol, musicVol and masterPitch.
        Phony.SetMasterVolume(-10);
        Phony.SetSoundVolume(-20);
        Phony.SetMusicVolume(-5);
        Phony.SetMasterPitch(1.5f);
        float value;
        Assert.True(mixer.GetFloat("masterVol", out value) && value == -10);
        Assert.True(mixer.GetFloat("sfxVol", out value) && value == -20);
        Assert.True(mixer.GetFloat("musicVol", out value) && value == -5);
        Assert.True(mixer.GetFloat("masterPitch", out value) && value == 1.5f);

        // The new fade length and ease take effect on the next PlayChannel.
        Phony.SetChannelFade(0.5f);
        Phony.SetTweenMode(LeanTweenType.easeInExpo);
        Phony.PlayChannel("theme");
        Host.Run(0.25f);
        AudioSource theme = Phony.FindChannel("theme").audioSource;
        // easeInExpo at half of the 0.5 fade covers 2^(10·(0.5−1)) = 1/32 of the way, so the
        // volume is 0.6/32 ≈ 0.019.
        Near(0.6f / 32, theme.volume, 0.005f);
        Host.Run(0.3f);
        Near(0.6f, theme.volume);
        Phony.UnregisterAllChannels();
    }

    [Fact]
    public void StartStoresTheGroupsAndWarnsAndValidateIdsThrowsOnARepeatedId()
    {
        // Relies on the log captured once in StartedPhony, when no sounds were set and only Master
        // existed.
        Assert.Contains("Warning: Phony does not have any sounds set.", startLog);
        Assert.Contains("Warning: Phony works best with multiple mixer groups.", startLog);
        GameObject sound = Phony.PlaySound("hit", Vector3.zero);
        // A sound's source routes to the group Phony stored at start, which belongs to the test
        // mixer.
        Assert.Same(mixer, Source(sound).outputAudioMixerGroup.audioMixer);
        Assert.Equal("Master", Source(sound).outputAudioMixerGroup.name);

        // Passes while ids are unique. A repeated sound id and a repeated track id each throw.
        // Both lists are put back because later tests share this state.
        Phony.Instance.ValidateIDs();
        Phony.sounds.Add(new Phony.PhonySound { id = "hit" });
        Assert.Throws<Exception>(() => Phony.Instance.ValidateIDs());
        Phony.sounds.RemoveAt(Phony.sounds.Count - 1);

        Phony.PhonyTrack[] music = Phony.music;
        Phony.music = new[] { music[0], music[1], new Phony.PhonyTrack { id = "theme" } };
        Assert.Throws<Exception>(() => Phony.Instance.ValidateIDs());
        Phony.music = music;
    }

    [Fact]
    public void PhonyEventPlaysOnEachOfItsEvents()
    {
        GameObject host = new GameObject("host");
        // Inactive while its fields are set, so OnEnable fires only after every flag is on.
        host.SetActive(false);
        PhonyEvent byId = host.AddComponent<PhonyEvent>();
        byId.referenceSound = "hit";
        byId.onEnable = byId.onDisable = byId.onVisible = byId.onInvisible = byId.onDestroyed = true;
        byId.onCollision = byId.onMouseDown = byId.onMouseUp = byId.onMouseEnter = byId.onMouseLeave = true;

        // Each of these messages is expected to play exactly one more "hit", counted by object
        // name.
        string[] messages = { "OnBecameVisible", "OnBecameInvisible", "OnMouseDown", "OnMouseUp", "OnMouseEnter", "OnMouseExit" };
        int expected = 0;
        host.SetActive(true);
        Assert.Equal(++expected, Named("hit").Length);
        foreach (string message in messages)
        {
            host.SendMessage(message);
            Assert.Equal(++expected, Named("hit").Length);
        }
        // The two collision plays are not counted separately. They are added to expected and
        // checked together with the disable below.
        host.SendMessage("OnCollisionEnter", new Collision());
        host.SendMessage("OnCollisionEnter2D", new Collision2D());
        expected += 2;
        host.SetActive(false);
        Assert.Equal(++expected, Named("hit").Length);
        // The destroy takes effect on the next frame. After it, three more plays are expected.
        host.SetActive(true);
        Object.Destroy(host);
        Host.Frame();
        // Enabled again, then disabled and destroyed.
        Assert.Equal(expected + 3, Named("hit").Length);

        GameObject other = new GameObject("other");
        PhonyEvent unique = other.AddComponent<PhonyEvent>();
        // With referenceSound empty, the component plays its own uniqueSound. Only onMouseDown is
        // set, so OnMouseUp adds nothing.
        unique.referenceSound = string.Empty;
        unique.uniqueSound = new Phony.PhonySound { id = "unique", clip = Clip("unique", 0.1f) };
        unique.onMouseDown = true;
        other.SendMessage("OnMouseDown");
        other.SendMessage("OnMouseUp");
        Assert.Single(Named("unique"));
    }

    [Fact]
    public void ATriggeredLoopingSoundStopsLoopingOnExit()
    {
        PhonyEvent trigger = new GameObject("zone").AddComponent<PhonyEvent>();
        trigger.referenceSound = "hum";
        trigger.onTrigger = true;
        trigger.latch = Phony.LatchMode.Child;

        // A null collider is enough. The trigger starts the looping hum, parented to the zone by
        // the Child latch.
        trigger.SendMessage("OnTriggerEnter2D", (Collider2D)null);
        Host.Run(0.5f);
        GameObject hum = Named("hum")[0];
        Assert.True(hum.GetComponent<AudioSource>().isPlaying);
        Assert.Same(trigger.transform, hum.transform.parent);

        // Exit clears the loop flag rather than stopping the sound, so it ends after its 0.1 clip
        // and its object is destroyed.
        trigger.SendMessage("OnTriggerExit2D", (Collider2D)null);
        Assert.False(hum.GetComponent<AudioSource>().loop);
        Host.Run(0.2f);
        Assert.True(hum == null);

        // The 3D trigger messages act the same way. Only the loop flag is checked, since that
        // sound is still playing.
        trigger.SendMessage("OnTriggerEnter", (Collider)null);
        trigger.SendMessage("OnTriggerExit", (Collider)null);
        Assert.False(Named("hum")[0].GetComponent<AudioSource>().loop);
    }

    [Fact]
    public void PhonyMusicEventPlaysItsTrackOnEachOfItsEvents()
    {
        GameObject host = new GameObject("music");
        // Inactive while its fields are set, so OnEnable plays the track only once every flag is
        // on.
        host.SetActive(false);
        PhonyMusicEvent music = host.AddComponent<PhonyMusicEvent>();
        music.referenceTrack = "theme";
        music.onEnable = music.onDisable = music.onVisible = music.onInvisible = music.onDestroyed = true;
        music.onCollisionEnter = music.onCollisionExit = music.onTriggerEnter = music.onTriggerExit = true;

        host.SetActive(true);
        AudioSource theme = Phony.FindChannel("theme").audioSource;
        Assert.True(theme.isPlaying);
        (string, object)[] events =
        {
            ("OnBecameVisible", null), ("OnBecameInvisible", null),
            ("OnCollisionEnter", new Collision()), ("OnCollisionExit", new Collision()),
            ("OnCollisionEnter2D", new Collision2D()), ("OnCollisionExit2D", new Collision2D()),
            ("OnTriggerEnter", null), ("OnTriggerExit", null), ("OnTriggerEnter2D", null), ("OnTriggerExit2D", null),
        };
        foreach (var (message, argument) in events)
        {
            // Stopping first shows that this message alone restarted theme. The message name
            // labels a failing assert.
            Phony.StopAllChannels();
            host.SendMessage(message, argument);
            Assert.True(theme.isPlaying, message);
        }
        Phony.StopAllChannels();
        // Disabling and immediate destruction each restart the stopped track too.
        host.SetActive(false);
        Assert.True(theme.isPlaying);
        Phony.StopAllChannels();
        Object.DestroyImmediate(host);
        Assert.True(theme.isPlaying);
    }

    [Fact]
    public void PlayOnInputPlaysOnItsKeyOrItsButton()
    {
        PlayOnInput onKey = new GameObject("onKey").AddComponent<PlayOnInput>();
        // With input empty, a key press plays "hit" at targetVector. With "Fire1", that button
        // plays "hum", latched as a child.
        onKey.input = string.Empty;
        onKey.sound = "hit";
        onKey.targetVector = new Vector3(0, 4, 0);
        PlayOnInput onButton = new GameObject("onButton").AddComponent<PlayOnInput>();
        onButton.input = "Fire1";
        onButton.sound = "hum";
        onButton.targetTransform = onButton.transform;
        onButton.latch = Phony.LatchMode.Child;

        Host.Frame();
        Assert.Empty(Named("hit"));
        // The sound is checked only after two frames with the key held.
        Input.SetKey(KeyCode.A, true);
        Host.Frame();
        Host.Frame();
        Assert.Single(Named("hit"));
        Near(new Vector3(0, 4, 0), Named("hit")[0].transform.position);
        Assert.Empty(Named("hum"));

        // Only the button press triggers onButton, and the Child latch parents its sound to
        // onButton.
        Input.SetButton("Fire1", true);
        Host.Frame();
        Assert.Same(onButton.transform, Named("hum")[0].transform.parent);
    }
}
