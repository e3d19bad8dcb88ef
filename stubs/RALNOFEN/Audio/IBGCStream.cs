// Stand-in for the helper library: audio streams of float samples.
namespace RALNOFEN.Audio
{
    public interface IBGCStream
    {
        int Channels { get; }

        /// <summary>Samples of all channels together.</summary>
        int TotalSamples { get; }

        /// <summary>Samples of one channel.</summary>
        int ChannelSamples { get; }

        float SamplingRate { get; }

        /// <summary>Length in seconds.</summary>
        double Duration => ChannelSamples / (double)SamplingRate;

        /// <returns>the count of samples copied into data</returns>
        int Read(float[] data, int offset, int count);

        void Reset();
    }

    /// <summary>A stream over interleaved samples held in memory.</summary>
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
            int copied = System.Math.Min(count, Samples.Length - position);
            System.Array.Copy(Samples, position, data, offset, copied);
            position += copied;
            return copied;
        }

        public void Reset()
        {
            position = 0;
        }
    }
}
