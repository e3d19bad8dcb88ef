/*
 * Provides the signal building blocks the stimuli share: tone, sine and noise generators, level
 * scaling with ramps, trains, multichannel mixing and WAV reading. Buffers are float arrays of
 * interleaved frames at one fixed rate. The generators return unit-amplitude signals, and callers
 * then bring them to a level through Scale or Shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RALNOFEN.Parameters;

namespace Stimuli
{
    // Synthesis shared by the stimuli: mono buffers at SamplingRate; a full-scale RMS of 1.0 is 100 dB.
    public static class Synth
    {
        public const int SamplingRate = 44100;

        /// <summary>
        /// Math.Round rounds halves to even, so Samples(0.005) is 220 rather than 221; negative
        /// durations give 0.
        /// </summary>
        public static int Samples(double seconds) => Math.Max(0, (int)Math.Round(seconds * SamplingRate));

        /// <summary>
        /// 100 dB maps to 1.0 and every 20 dB below that divides by ten, so 65 dB is about 0.0178.
        /// </summary>
        public static double Amplitude(double level) => Math.Pow(10.0, (level - 100.0) / 20.0);

        // A unit-amplitude tone whose frequency (Hz) may change with time (s).
        public static float[] Tone(Func<double, double> frequency, double seconds)
        {
            float[] samples = new float[Samples(seconds)];
            double phase = 0.0;
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = (float)Math.Sin(phase);
                // Accumulating the phase, instead of computing sin(2πft), keeps the waveform
                // continuous as the frequency changes.
                phase += 2.0 * Math.PI * frequency((double)i / SamplingRate) / SamplingRate;
            }
            return samples;
        }

        /// <summary>
        /// Each frequency adds a zero-phase unit sine, so the peaks grow with the count until Scale
        /// or Shape normalises them.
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

        /// <summary>
        /// Uniform white noise in [−1, 1).
        /// </summary>
        public static float[] Noise(Random random, double seconds) =>
            Enumerable.Range(0, Samples(seconds)).Select(i => (float)(2.0 * random.NextDouble() - 1.0)).ToArray();

        // Scales the samples in place so that their RMS matches the level; silence stays silent.
        public static float[] Scale(float[] samples, double level)
        {
            // The squares are summed in double; an empty or all-zero buffer has a sum of 0 and is
            // returned untouched.
            double sum = samples.Sum(x => (double)(x * x));
            if (sum > 0.0)
            {
                // The gain is the target amplitude over the current RMS: a unit sine has an RMS of
                // 0.707, so at 100 dB the gain is about 1.414.
                float gain = (float)(Amplitude(level) / Math.Sqrt(sum / samples.Length));
                for (int i = 0; i < samples.Length; i++)
                {
                    samples[i] *= gain;
                }
            }
            return samples;
        }

        // Scaled to the level, with raised-cosine onset and offset ramps of 5 ms, in place.
        public static float[] Shape(float[] samples, double level)
        {
            Scale(samples, level);
            // Ramps are capped at half the buffer so the onset and offset never overlap; buffers
            // of fewer than 2 samples get no ramp.
            int length = Math.Min(Samples(0.005), samples.Length / 2);
            for (int i = 0; i < length; i++)
            {
                // The gain is 0 at the first and last sample and rises toward 1 at the inner end
                // of each ramp.
                float gain = (float)(0.5 - 0.5 * Math.Cos(Math.PI * i / length));
                samples[i] *= gain;
                samples[samples.Length - 1 - i] *= gain;
            }
            return samples;
        }

        /// <summary>
        /// Gaps go only between items, so count items get count − 1 gaps, and a count of 0 yields
        /// an empty buffer.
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

        // Mono sounds go to every channel of the result, which has the most channels and the longest length.
        public static float[] Mix(IList<(float[] Samples, int Channels)> sounds, out int channels)
        {
            // Max throws on an empty list, so at least one sound is required.
            channels = sounds.Max(x => x.Channels);
            // The length is that of the longest sound in frames, times the output channel count.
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
                        // i / soundChannels is the sound's frame, so a mono sample at index 3
                        // mixed into stereo adds to mix[6] and mix[7].
                        mix[i / soundChannels * channels + c] += samples[i];
                    }
                }
            }
            return mix;
        }

        public static float[] Stereo(float[] left, float[] right)
        {
            // The shorter side is padded with zeros.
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

        /// <summary>
        /// The (int) cast unboxes the value, which works only for enums whose underlying type is
        /// int.
        /// </summary>
        public static List<ValueNamePair> EnumChoices(Type enumType) =>
            Enum.GetValues(enumType).Cast<object>().Select(x => new ValueNamePair((int)x, x.ToString())).ToList();

        #region WAV

        // Reads 8/16-bit PCM or 32-bit float WAV, resampled to SamplingRate.
        public static float[] ReadWav(string path, out int channels)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                // Skips the RIFF header: its tag, its size and the WAVE form type.
                reader.ReadBytes(12);
                // These defaults stand until a fmt chunk is read.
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
                        // Skips the byte-rate and block-align fields.
                        reader.ReadBytes(6);
                        bits = reader.ReadInt16();
                        // Skips any extension bytes beyond the 16-byte basic format.
                        reader.ReadBytes(size - 16);
                    }
                    else if (id == "data")
                    {
                        // size counts bytes over all channels, so this gives the interleaved
                        // sample count.
                        float[] samples = new float[size / (bits / 8)];
                        for (int i = 0; i < samples.Length; i++)
                        {
                            // Format 3 is IEEE float; 8-bit PCM is unsigned and centred on 128,
                            // while 16-bit PCM is signed.
                            samples[i] = format == 3 ? reader.ReadSingle() :
                                bits == 16 ? reader.ReadInt16() / 32768f : (reader.ReadByte() - 128) / 128f;
                        }
                        return Resample(samples, channels, rate);
                    }
                    else
                    {
                        // RIFF chunks are padded to an even size, so an odd-sized chunk skips one
                        // extra byte.
                        reader.ReadBytes(size + (size & 1));
                    }
                }
            }
        }

        // Linear interpolation from the given rate to SamplingRate.
        private static float[] Resample(float[] samples, int channels, int rate)
        {
            if (rate == SamplingRate)
            {
                return samples;
            }
            int frames = samples.Length / channels;
            // The long product keeps frames × 44100 from overflowing; 1000 frames at 22050 Hz
            // become 2000.
            float[] result = new float[(int)((long)frames * SamplingRate / rate) * channels];
            for (int frame = 0; frame < result.Length / channels; frame++)
            {
                double position = (double)frame * rate / SamplingRate;
                int first = (int)position;
                // The last frame is clamped so the interpolation never reads past the end of the
                // input.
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
