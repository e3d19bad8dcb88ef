using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RALNOFEN.Audio;

namespace Stimuli
{
    /// <summary>
    /// Renders the sound of a StimulusCollection in the background: one clip per interval of a set,
    /// the collection's stimuli mixed and then transformed.
    /// </summary>
    public class StimulusCollectionRenderer
    {
        /// <summary>
        /// Why the last set could not be rendered; null when it could.
        /// </summary>
        public string errorReport = null;
        public List<Exception> cachedExceptions = new List<Exception>();

        private readonly StimulusCollection collection;
        private readonly int maxCount;
        private readonly Random random = new Random();
        private List<IBGCStream> clips = new List<IBGCStream>();
        private volatile bool allSoundsReady = true;

        public StimulusCollectionRenderer(StimulusCollection collection, int maxCount)
        {
            this.collection = collection;
            this.maxCount = maxCount;
        }

        public bool AllSoundsReady => allSoundsReady;

        /// <summary>
        /// Starts rendering one clip per entry (true for a target interval); AllSoundsReady turns
        /// true when the clips or the error are ready. The error fields describe the last set.
        /// </summary>
        public void BuildSet(bool[] targets)
        {
            allSoundsReady = false;
            errorReport = null;
            cachedExceptions.Clear();
            Task.Run(() =>
            {
                try
                {
                    clips = targets.Select(Render).ToList();
                }
                catch (Exception ex)
                {
                    clips = new List<IBGCStream>();
                    cachedExceptions.Add(ex);
                    errorReport = ex.Message;
                }
                allSoundsReady = true;
            });
        }

        public IEnumerable<IBGCStream> GetClips()
        {
            return clips;
        }

        private IBGCStream Render(bool target, int index)
        {
            if (index >= maxCount)
            {
                throw new InvalidOperationException($"At most {maxCount} intervals can be rendered.");
            }
            if (collection.Stimuli.Count == 0)
            {
                throw new InvalidOperationException("The assessment has no stimuli.");
            }
            StimulusBase missing = collection.Stimuli.FirstOrDefault(x => !x.GetHasRequiredModules());
            if (missing != null)
            {
                throw new InvalidOperationException($"{missing.ItemTitle} needs files that have not been downloaded.");
            }

            List<(float[], int)> sounds = new List<(float[], int)>();
            foreach (StimulusBase stimulus in collection.Stimuli)
            {
                float[] samples = stimulus.Render(target, random, out int stimulusChannels);
                sounds.Add((samples, stimulusChannels));
            }
            float[] mix = Synth.Mix(sounds, out int channels);
            mix = collection.TransformCollection.Apply(mix, ref channels);
            return new SampleStream(mix, channels, Synth.SamplingRate);
        }
    }
}
