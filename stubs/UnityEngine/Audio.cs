// Stand-in for the Unity engine's audio (AudioClip, AudioSource, AudioLowPassFilter) and WWW:
// no sound is played; a playing source's time advances with the frames, its spectrum comes from
// the clip's samples, and WWW decodes .ogg (NVorbis) and .mp3 (NLayer) files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream flag is ignored, so every clip here keeps all its samples in memory; in
            // Unity a streamed clip is filled on the fly by a reader callback.
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    public enum FFTWindow { Rectangular }

    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> playing = new List<AudioSource>();

        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public float time { get; set; }

        public bool isPlaying => playing.Contains(this);

        public void Play()
        {
            if (!isPlaying)
                playing.Add(this);
        }

        public void Pause() => playing.Remove(this);

        public void Stop()
        {
            Pause();
            time = 0;
        }

        /// <summary>
        /// Advances every playing source by a frame; at the clip's end a looping source goes on
        /// from its start, another stops.
        /// </summary>
        internal static void Step()
        {
            foreach (AudioSource source in playing.ToArray())
            {
                if (source == null || source.clip == null || !source.enabledState)
                {
                    playing.Remove(source);
                    continue;
                }
                source.time += Time.deltaTime;
                if (source.time < source.clip.length)
                    continue;
                if (source.loop)
                    source.time %= source.clip.length;
                else
                    source.Stop();
            }
        }

        /// <summary>
        /// The magnitudes of the spectrum of the clip's samples at the current time (channel
        /// mixed with the others), samples.Length bins over 0 .. frequency / 2.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // The window argument is ignored, so no window function is applied, and samples.Length
            // is not checked; Unity applies the chosen FFTWindow and wants a power of two from 64
            // to 8192.
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying || clip == null)
                return;
            int n = samples.Length * 2, start = (int)(time * clip.frequency);
            var re = new double[n];
            var im = new double[n];
            for (int i = 0; i < n && start + i < clip.samples; i++)
                for (int c = 0; c < clip.channels; c++)
                    re[i] += clip.data[(start + i) * clip.channels + c] / clip.channels;
            Fft(re, im);
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (float)(Math.Sqrt(re[i] * re[i] + im[i] * im[i]) / samples.Length);
        }

        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = i + k, b = a + len / 2;
                        double xr = re[b] * wr - im[b] * wi, xi = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - xr;
                        im[b] = im[a] - xi;
                        re[a] += xr;
                        im[a] += xi;
                    }
            }
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    /// <summary>
    /// Reads a local file ("file://" URL) at once; GetAudioClip decodes an .ogg file, else an .mp3 one.
    /// </summary>
    public class WWW : IDisposable
    {
        private readonly string path;

        public WWW(string url) => path = url.StartsWith("file://") ? url.Substring(7) : url;

        public AudioClip GetAudioClip()
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".ogg":
                    using (var reader = new NVorbis.VorbisReader(path))
                        return MakeClip(ReadAll(reader.ReadSamples), reader.Channels, reader.SampleRate);
                default:
                    using (var reader = new NLayer.MpegFile(path))
                        return MakeClip(ReadAll(reader.ReadSamples), reader.Channels, reader.SampleRate);
            }
        }

        private AudioClip MakeClip(float[] data, int channels, int frequency)
        {
            AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), data.Length / channels, channels, frequency, false);
            clip.SetData(data, 0);
            return clip;
        }

        private static float[] ReadAll(Func<float[], int, int, int> read)
        {
            var all = new List<float>();
            var buffer = new float[65536];
            int count;
            while ((count = read(buffer, 0, buffer.Length)) > 0)
                all.AddRange(new ArraySegment<float>(buffer, 0, count));
            return all.ToArray();
        }

        public void Dispose()
        {
        }
    }
}
