using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RALNOFEN.Parameters;

namespace Stimuli
{
    /// <summary>
    /// Synthesis shared by the stimuli: mono buffers at SamplingRate, levels in dB where a full-scale
    /// RMS of 1.0 is FullScaleDb.
    /// </summary>
    public static class Synth
    {
        public const int SamplingRate = 44100;
        public const double FullScaleDb = 100.0;

        public static int Samples(double seconds)
        {
            return Math.Max(0, (int)Math.Round(seconds * SamplingRate));
        }

        /// <summary>
        /// RMS amplitude of a level, e.g. 80 dB gives 0.1.
        /// </summary>
        public static double Amplitude(double level)
        {
            return Math.Pow(10.0, (level - FullScaleDb) / 20.0);
        }

        /// <summary>
        /// A unit-amplitude tone whose frequency (Hz) may change with time (s).
        /// </summary>
        public static float[] Tone(Func<double, double> frequency, double seconds)
        {
            float[] samples = new float[Samples(seconds)];
            double phase = 0.0;
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (float)Math.Sin(phase);
                phase += 2.0 * Math.PI * frequency((double)i / SamplingRate) / SamplingRate;
            }
            return samples;
        }

        /// <summary>
        /// Unit-amplitude sum of equal sines.
        /// </summary>
        public static float[] Sines(IEnumerable<double> frequencies, double seconds)
        {
            float[] samples = new float[Samples(seconds)];
            foreach (double frequency in frequencies)
            {
                double step = 2.0 * Math.PI * frequency / SamplingRate;
                for (int i = 0; i < samples.Length; i++)
                {
                    samples[i] += (float)Math.Sin(step * i);
                }
            }
            return samples;
        }

        public static float[] Noise(Random random, double seconds)
        {
            float[] samples = new float[Samples(seconds)];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (float)(2.0 * random.NextDouble() - 1.0);
            }
            return samples;
        }

        /// <summary>
        /// Scales the samples in place so that their RMS matches the level; silence stays silent.
        /// </summary>
        public static float[] Scale(float[] samples, double level)
        {
            double sum = 0.0;
            foreach (float sample in samples)
            {
                sum += sample * sample;
            }
            if (sum > 0.0)
            {
                float gain = (float)(Amplitude(level) / Math.Sqrt(sum / samples.Length));
                for (int i = 0; i < samples.Length; i++)
                {
                    samples[i] *= gain;
                }
            }
            return samples;
        }

        /// <summary>
        /// Raised-cosine onset and offset ramps of 5 ms, in place.
        /// </summary>
        public static float[] Ramp(float[] samples)
        {
            int length = Math.Min(Samples(0.005), samples.Length / 2);
            for (int i = 0; i < length; i++)
            {
                float gain = (float)(0.5 - 0.5 * Math.Cos(Math.PI * i / length));
                samples[i] *= gain;
                samples[samples.Length - 1 - i] *= gain;
            }
            return samples;
        }

        /// <summary>
        /// Level-scaled, ramped sound.
        /// </summary>
        public static float[] Shape(float[] samples, double level)
        {
            return Ramp(Scale(samples, level));
        }

        /// <summary>
        /// The items one after another with a silent gap between each two.
        /// </summary>
        public static float[] Train(int count, double gapSeconds, Func<int, float[]> item)
        {
            List<float> samples = new List<float>();
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    samples.AddRange(new float[Samples(gapSeconds)]);
                }
                samples.AddRange(item(i));
            }
            return samples.ToArray();
        }

        /// <summary>
        /// Sum of sounds as (samples, channels): mono ones go to every channel of the result, which
        /// has the most channels of them and the length of the longest.
        /// </summary>
        public static float[] Mix(IList<(float[] Samples, int Channels)> sounds, out int channels)
        {
            channels = sounds.Max(x => x.Channels);
            float[] mix = new float[sounds.Max(x => x.Samples.Length / x.Channels) * channels];
            foreach ((float[] samples, int soundChannels) in sounds)
            {
                for (int i = 0; i < samples.Length; i++)
                {
                    if (soundChannels == channels)
                    {
                        mix[i] += samples[i];
                        continue;
                    }
                    for (int c = 0; c < channels; c++)
                    {
                        mix[i / soundChannels * channels + c] += samples[i];
                    }
                }
            }
            return mix;
        }

        /// <summary>
        /// Interleaves two mono sounds as left and right; the shorter one is padded with silence.
        /// </summary>
        public static float[] Stereo(float[] left, float[] right)
        {
            float[] samples = new float[2 * Math.Max(left.Length, right.Length)];
            for (int i = 0; i < left.Length; i++)
            {
                samples[2 * i] = left[i];
            }
            for (int i = 0; i < right.Length; i++)
            {
                samples[2 * i + 1] = right[i];
            }
            return samples;
        }

        public static List<ValueNamePair> EnumChoices(Type enumType)
        {
            List<ValueNamePair> choices = new List<ValueNamePair>();
            foreach (object value in Enum.GetValues(enumType))
            {
                choices.Add(new ValueNamePair((int)value, value.ToString()));
            }
            return choices;
        }

        #region WAV

        /// <summary>
        /// Reads 8/16-bit PCM or 32-bit float WAV, resampled to SamplingRate.
        /// </summary>
        public static float[] ReadWav(string path, out int channels)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.ReadBytes(12);
                int format = 1, rate = SamplingRate, bits = 16;
                channels = 1;
                while (true)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        format = reader.ReadInt16();
                        channels = reader.ReadInt16();
                        rate = reader.ReadInt32();
                        reader.ReadBytes(6);
                        bits = reader.ReadInt16();
                        reader.ReadBytes(size - 16);
                    }
                    else if (id == "data")
                    {
                        float[] samples = new float[size / (bits / 8)];
                        for (int i = 0; i < samples.Length; i++)
                        {
                            samples[i] = format == 3 ? reader.ReadSingle() :
                                bits == 16 ? reader.ReadInt16() / 32768f : (reader.ReadByte() - 128) / 128f;
                        }
                        return Resample(samples, channels, rate);
                    }
                    else
                    {
                        reader.ReadBytes(size + (size & 1));
                    }
                }
            }
        }

        /// <summary>
        /// Linear interpolation from the given rate to SamplingRate.
        /// </summary>
        private static float[] Resample(float[] samples, int channels, int rate)
        {
            if (rate == SamplingRate)
            {
                return samples;
            }
            int frames = samples.Length / channels;
            float[] result = new float[(int)((long)frames * SamplingRate / rate) * channels];
            for (int frame = 0; frame < result.Length / channels; frame++)
            {
                double position = (double)frame * rate / SamplingRate;
                int first = (int)position;
                int second = Math.Min(first + 1, frames - 1);
                float fraction = (float)(position - first);
                for (int c = 0; c < channels; c++)
                {
                    result[frame * channels + c] = samples[first * channels + c] * (1f - fraction) +
                        samples[second * channels + c] * fraction;
                }
            }
            return result;
        }

        #endregion WAV
    }
}
