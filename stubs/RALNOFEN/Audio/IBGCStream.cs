// Stand-in for the helper library: audio streams of float samples.
using System;

namespace RALNOFEN.Audio
{
    public interface IBGCStream
    {
        int Channels { get; }

        // Samples of all channels together.
        int TotalSamples { get; }

        int ChannelSamples { get; }

        float SamplingRate { get; }

        // Seconds.
        double Duration => ChannelSamples / (double)SamplingRate;

        int Read(float[] data, int offset, int count);

        void Reset();
    }

    // Interleaved samples held in memory.
    public class SampleStream : IBGCStream
    {
        private int position;

        public float[] Samples { get; }

        public int Channels { get; }

        public float SamplingRate { get; }

        public int TotalSamples => Samples.Length;

        public int ChannelSamples => Samples.Length / Channels;

        public SampleStream(float[] interleavedSamples, int channels, float samplingRate = 44100f)
        {
            Samples = interleavedSamples;
            Channels = channels;
            SamplingRate = samplingRate;
        }

        public int Read(float[] data, int offset, int count)
        {
            int copied = Math.Min(count, Samples.Length - position);
            Array.Copy(Samples, position, data, offset, copied);
            position += copied;
            return copied;
        }

        public void Reset() => position = 0;
    }
}
