// Stand-in for the helper library: the feedback tones (sine partials), synthesized as real samples.
using System;
using System.Linq;

namespace RALNOFEN.Audio
{
    public enum NoteProgression
    {
        Scale
    }

    internal static class ToneSynthesis
    {
        public const float SamplingRate = 44100f;

        private static readonly int[] majorScale = { 0, 2, 4, 5, 7, 9, 11 };

        // The note-th step of the major scale above C of the octave (octave 1 is middle C).
        public static double Frequency(int note, NoteProgression progression, int octave)
        {
            int semitones = 12 * (note / 7) + majorScale[note % 7];
            return 130.8128 * Math.Pow(2.0, octave + semitones / 12.0);
        }

        // The fundamentals together, each with partials 1..harmonics at amplitude 1/k, with 10 ms ramps.
        public static float[] Render(double[] frequencies, int harmonics, double duration)
        {
            int count = (int)(duration * SamplingRate);
            int ramp = (int)(0.01 * SamplingRate);
            double level = 0.5 / (frequencies.Length * Enumerable.Range(1, harmonics).Sum(k => 1.0 / k));
            float[] samples = new float[count];
            for (int i = 0; i < count; i++)
            {
                double t = i / (double)SamplingRate;
                double value = 0;
                foreach (double frequency in frequencies)
                {
                    for (int k = 1; k <= harmonics; k++)
                    {
                        value += Math.Sin(2 * Math.PI * k * frequency * t) / k;
                    }
                }

                double envelope = Math.Min(1.0, Math.Min(i, count - 1 - i) / (double)ramp);
                samples[i] = (float)(value * level * envelope);
            }

            return samples;
        }

        public static IBGCStream Stream(float[] samples) => new SampleStream(samples, 1, SamplingRate);
    }

    public class HarmonicComplex
    {
        public readonly IBGCStream stream;

        public HarmonicComplex(int note, NoteProgression progression, int octave, int harmonics, double duration)
        {
            stream = ToneSynthesis.Stream(ToneSynthesis.Render(
                new[] { ToneSynthesis.Frequency(note, progression, octave) }, harmonics, duration));
        }
    }

    // A consonant triad on the note when correct, a dissonant cluster when not.
    public class FeedbackChords
    {
        public readonly IBGCStream stream;

        public FeedbackChords(bool correct, int note, NoteProgression progression, int octave, int harmonics)
        {
            double root = ToneSynthesis.Frequency(note, progression, octave);
            double[] chord = correct
                ? new[] { root, ToneSynthesis.Frequency(note + 2, progression, octave), ToneSynthesis.Frequency(note + 4, progression, octave) }
                : new[] { root, root * Math.Pow(2.0, 1 / 12.0), root * Math.Pow(2.0, 6 / 12.0) };
            stream = ToneSynthesis.Stream(ToneSynthesis.Render(chord, harmonics, 0.3));
        }
    }

    public class Fanfare
    {
        public IBGCStream stream;

        public static Fanfare LevelCompleteFanfare()
        {
            int[] notes = { 0, 2, 4, 7 };
            double[] durations = { 0.12, 0.12, 0.12, 0.5 };
            float[] samples = notes
                .SelectMany((note, i) => ToneSynthesis.Render(
                    new[] { ToneSynthesis.Frequency(note, NoteProgression.Scale, 1) }, 3, durations[i]))
                .ToArray();
            return new Fanfare { stream = ToneSynthesis.Stream(samples) };
        }
    }
}
