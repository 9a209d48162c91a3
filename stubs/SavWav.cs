// Replacement for the SavWav helper: writes an AudioClip's samples as a 16-bit PCM WAV file.
using System.IO;
using System.Text;
using UnityEngine;

public static class SavWav
{
    public static string savePath = Application.persistentDataPath;

    public static bool Save(string filename, AudioClip clip)
    {
        if (!filename.ToLower().EndsWith(".wav")) filename += ".wav";
        string path = Path.Combine(savePath, filename);
        Directory.CreateDirectory(savePath);

        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        int dataBytes = samples.Length * 2;

        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + dataBytes);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)clip.channels);
            w.Write(clip.frequency);
            w.Write(clip.frequency * clip.channels * 2);
            w.Write((short)(clip.channels * 2));
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(dataBytes);
            foreach (float s in samples) w.Write((short)(Mathf.Clamp(s, -1, 1) * short.MaxValue));
        }
        return true;
    }
}
