/*
 * Runs the audio and video components through the host's simulated time and checks when they play,
 * what they write and which events they raise. Each test builds its objects in code, advances time
 * with Host.Frame or Host.Run, and asserts on AudioSource state, listener counts or bytes on disk.
 * Clicks are fed by adding a label to GUI.pressed before the frame that should see it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;

public class AudioTests : EngineTest
{
    [Fact]
    public void PlayFromListPlaysRandomClipsAfterRandomDelays()
    {
        GameObject go = new GameObject("jukebox");
        PlayFromList list = go.AddComponent<PlayFromList>();
        AudioClip a = Clip("a", 0.3f), b = Clip("b", 0.3f);
        list.audioList.Add(a);
        list.audioList.Add(b);
        list.loopDelayMin = 0.2f;
        list.loopDelayMax = 0.4f;
        AudioSource src = go.GetComponent<AudioSource>();

        // Delays run 0.2 to 0.4 s, so nothing may play at 0.15 s; by 0.45 s the delay has passed,
        // and a 0.3 s clip begun as early as 0.2 s still runs until 0.5 s.
        Host.Run(0.15f);
        Assert.False(src.isPlaying);
        Host.Run(0.3f);
        Assert.True(src.isPlaying);
        Assert.Contains(src.clip, list.audioList);

        int plays = 0;
        // wasPlaying starts true so that the clip already playing is not counted; only a change
        // from silent to playing counts as a new play.
        bool wasPlaying = true;
        for (int i = 0; i < 300; i++)
        {
            Host.Frame();
            if (src.isPlaying && !wasPlaying) plays++;
            wasPlaying = src.isPlaying;
        }
        Assert.InRange(plays, 6, 10);
    }

    [Fact]
    public void PlayOnEventPlaysOnItsEventAndTheServitorOutlivesIt()
    {
        AudioSource Make(string name, PlayOnEvent.EventMode mode)
        {
            GameObject go = new GameObject(name, typeof(AudioSource));
            go.GetComponent<AudioSource>().clip = Clip(name, 0.2f);
            // The object is inactive while the component is added and its mode set, so mode is in
            // place before OnEnable runs on reactivation.
            go.SetActive(false);
            Inspect(go.AddComponent<PlayOnEvent>(), "mode", mode);
            go.SetActive(true);
            return go.GetComponent<AudioSource>();
        }

        AudioSource onStart = Make("start", PlayOnEvent.EventMode.Start);
        AudioSource onEnable = Make("enable", PlayOnEvent.EventMode.OnEnable);
        AudioSource onDisable = Make("disable", PlayOnEvent.EventMode.OnDisable);
        AudioSource onDestroy = Make("destroy", PlayOnEvent.EventMode.OnDestroy);
        Assert.True(onEnable.isPlaying);
        Assert.False(onStart.isPlaying);
        Host.Frame();
        Assert.True(onStart.isPlaying);
        Assert.False(onDisable.isPlaying || onDestroy.isPlaying);

        onDisable.gameObject.SetActive(false);
        Object.Destroy(onDestroy.gameObject);
        Host.Frame();
        // The test expects each source that went away to leave an object named after it plus "
        // [servitor]" that goes on playing the same clip.
        GameObject[] servitors = { Named("disable [servitor]")[0], Named("destroy [servitor]")[0] };
        foreach (GameObject s in servitors)
            Assert.True(s.GetComponent<AudioSource>().isPlaying);
        Assert.Same(onDisable.clip, servitors[0].GetComponent<AudioSource>().clip);

        // The clips last 0.2 s, so by 0.3 s both servitors should be destroyed, and destroyed
        // objects compare equal to null.
        Host.Run(0.3f);
        Assert.True(servitors[0] == null && servitors[1] == null);
    }

    [Fact]
    public void PlayOnHitEventsPlayOnlyOnTheChosenContact()
    {
        GameObject go2d = new GameObject("hit2d", typeof(AudioSource));
        go2d.GetComponent<AudioSource>().clip = Clip("thud", 1);
        Inspect(go2d.AddComponent<PlayOnHit2DEvent>(), "mode", PlayOnHit2DEvent.Hit2DEventMode.OnTriggerExit);
        GameObject go3d = new GameObject("hit3d", typeof(AudioSource));
        go3d.GetComponent<AudioSource>().clip = Clip("clank", 1);
        Inspect(go3d.AddComponent<PlayOnHit3DEvent>(), "mode", PlayOnHit3DEvent.Hit3DEventMode.OnCollisionEnter);

        // Every message but the chosen one is sent first and must leave both sources silent; only
        // then are OnTriggerExit2D and OnCollisionEnter sent.
        go2d.SendMessage("OnCollisionEnter2D", new Collision2D());
        go2d.SendMessage("OnCollisionExit2D", new Collision2D());
        go2d.SendMessage("OnTriggerEnter2D", (Collider2D)null);
        go3d.SendMessage("OnCollisionExit", new Collision());
        go3d.SendMessage("OnTriggerEnter", (Collider)null);
        go3d.SendMessage("OnTriggerExit", (Collider)null);
        Assert.False(go2d.GetComponent<AudioSource>().isPlaying || go3d.GetComponent<AudioSource>().isPlaying);

        go2d.SendMessage("OnTriggerExit2D", (Collider2D)null);
        go3d.SendMessage("OnCollisionEnter", new Collision());
        Assert.True(go2d.GetComponent<AudioSource>().isPlaying && go3d.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void DestroyWhenSilentDestroysItsObjectOnceTheSourceStops()
    {
        GameObject go = new GameObject("voice", typeof(AudioSource), typeof(DestroyWhenSilent));
        go.GetComponent<AudioSource>().clip = Clip("voice", 0.3f);
        go.GetComponent<AudioSource>().Play();

        // The clip lasts 0.3 s, so the object must remain at 0.2 s and be gone at 0.4 s.
        Host.Run(0.2f);
        Assert.True(go != null);
        Host.Run(0.2f);
        Assert.True(go == null);
    }

    [Fact]
    public void RecordAudioRecordsSavesAWavAndPlaysItBack()
    {
        Microphone.devices = new[] { "Mic" };
        // A constant 0.25 signal makes every recorded sample predictable.
        Microphone.signal = t => 0.25f;
        SavWav.savePath = Path.Combine(Path.GetTempPath(), "record-test-" + Guid.NewGuid());
        GameObject go = new GameObject("recorder", typeof(AudioSource), typeof(RC_RecordAudio));
        AudioSource audio = go.GetComponent<AudioSource>();
        Host.Frame();

        GUI.pressed.Add("Record");
        Host.Frame();
        Assert.True(Microphone.IsRecording("Mic"));
        Host.Run(0.5f);
        GUI.pressed.Add("Stop Record");
        Host.Frame();
        Assert.False(Microphone.IsRecording("Mic"));

        GUI.pressed.Add("Save Recording");
        Host.Frame();
        byte[] wav = File.ReadAllBytes(Path.Combine(SavWav.savePath, "myfile.wav"));
        // The header gives mono at offset 22, 44100 Hz at 24 and 16 bits at 34, and at 40 a data
        // size of 60 × 44100 × 2 = 5292000 bytes, so the saved clip is 60 s long though only 0.5 s
        // was recorded.
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
        Assert.Equal(1, BitConverter.ToInt16(wav, 22));
        Assert.Equal(44100, BitConverter.ToInt32(wav, 24));
        Assert.Equal(16, BitConverter.ToInt16(wav, 34));
        Assert.Equal(60 * 44100 * 2, BitConverter.ToInt32(wav, 40));
        Assert.Equal(44 + 60 * 44100 * 2, wav.Length);
        // Sample 1000, about 0.023 s in, holds 0.25 × 32767 = 8191.75, cast to 8191; sample 88200,
        // at 2 s, lies after the recording stopped and is 0.
        Assert.Equal((short)(0.25f * short.MaxValue), BitConverter.ToInt16(wav, 44 + 2 * 1000));
        Assert.Equal(0, BitConverter.ToInt16(wav, 44 + 2 * 44100 * 2));
        Directory.Delete(SavWav.savePath, true);

        GUI.pressed.Add("Play");
        Host.Frame();
        Assert.True(audio.isPlaying);
        Assert.Equal(60f, audio.clip.length);
        GUI.pressed.Add("Stop");
        Host.Frame();
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void VideoMaterialPlaysPausesStopsAndCompletesOnTheAudioClock()
    {
        GameObject screen = new GameObject("screen", typeof(MeshRenderer));
        // The movie and its soundtrack both last 1 s; the screen is built without an AudioSource,
        // so the test expects RC_VideoMaterial to add the one read at the end.
        MovieTexture movie = new MovieTexture(320, 240, 1, Clip("soundtrack", 1));
        screen.GetComponent<Renderer>().sharedMaterial.mainTexture = movie;
        RC_VideoMaterial video = screen.AddComponent<RC_VideoMaterial>();
        video.loop = false;
        int played = 0, stopped = 0, completed = 0;
        video.onVideoPlay = new UnityEvent();
        video.onVideoStop = new UnityEvent();
        video.onVideoComplete = new UnityEvent();
        video.onVideoPlay.AddListener(() => played++);
        video.onVideoStop.AddListener(() => stopped++);
        video.onVideoComplete.AddListener(() => completed++);
        Assert.Equal(0, video.CurrentTime());

        Host.Frame();
        Assert.True(video.IsPlaying() && movie.isPlaying);
        Assert.Equal(1, played);
        Assert.Equal(1.8f, screen.GetComponent<Renderer>().material.GetFloat("_Gamma"));
        Assert.Equal(1f, video.Duration());
        Assert.Equal(320f, video.Width());
        Assert.Equal(240f, video.Height());
        Assert.True(video.HasAudioClip());
        Assert.Same(movie.audioClip, video.AudioClip());

        Host.Run(0.5f);
        Near(0.5f, video.CurrentTime(), 0.03f);
        video.Play();
        // Play while already playing must not raise onVideoPlay again.
        Assert.Equal(1, played);
        video.Pause();
        // While paused, the time must hold at 0.5 s, because it follows the audio clock.
        Host.Run(0.2f);
        Assert.False(video.IsPlaying());
        Near(0.5f, video.CurrentTime(), 0.03f);

        video.Play();
        Assert.Equal(2, played);
        // With loop off, 3.5 s covers the remaining 0.5 s and more, yet onVideoComplete must fire
        // only once and the audio must stop.
        Host.Run(3.5f);
        Assert.Equal(1, completed);
        Assert.False(screen.GetComponent<AudioSource>().isPlaying);

        video.Stop();
        Assert.Equal(1, stopped);
        Assert.False(video.IsPlaying());
    }
}
