using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RALNOFEN.Audio;
using RALNOFEN.Parameters;

namespace Stimuli
{
    // Renders one clip per interval, the collection's stimuli mixed and then transformed, on the
    // frame after BuildSet, off the caller's stack. Each set starts a Trial phase, each clip an Interval phase.
    public class StimulusCollectionRenderer
    {
        private readonly StimulusCollection collection;
        private readonly int maxCount;

        // Why the last set could not be rendered; null when it could.
        public string errorReport = null;
        public List<Exception> cachedExceptions = new List<Exception>();

        private readonly Random random = new Random();
        private List<IBGCStream> clips = new List<IBGCStream>();
        private bool allSoundsReady = true;

        public bool AllSoundsReady => allSoundsReady;

        public StimulusCollectionRenderer(StimulusCollection collection, int maxCount)
        {
            this.collection = collection;
            this.maxCount = maxCount;
        }

        // One clip per entry (true for a target interval), speaking the item if given; AllSoundsReady
        // turns true when clips or error are ready.
        public async void BuildSet(bool[] targets, string item = null)
        {
            allSoundsReady = false;
            errorReport = null;
            cachedExceptions.Clear();
            await Task.Yield();
            try
            {
                collection.InitiatePhase(GenerationPhase.Trial);
                clips = targets.Select((target, index) => Render(target, index, item)).ToList();
            }
            catch (Exception ex)
            {
                clips = new List<IBGCStream>();
                cachedExceptions.Add(ex);
                errorReport = ex.Message;
            }
            allSoundsReady = true;
        }

        public IEnumerable<IBGCStream> GetClips() => clips;

        private IBGCStream Render(bool target, int index, string item)
        {
            if (index >= maxCount)
            {
                throw new InvalidOperationException($"At most {maxCount} intervals can be rendered.");
            }
            if (collection.Stimuli.Count == 0)
            {
                throw new InvalidOperationException("The assessment has no stimuli.");
            }
            if (!collection.GetHasRequiredModules())
            {
                throw new InvalidOperationException("The stimuli need files that have not been downloaded.");
            }
            collection.InitiatePhase(GenerationPhase.Interval);

            List<(float[], int)> sounds = new List<(float[], int)>();
            foreach (StimulusBase stimulus in collection.Stimuli)
            {
                sounds.Add((stimulus.Render(target, item, random, out int stimulusChannels), stimulusChannels));
            }
            float[] mix = Synth.Mix(sounds, out int channels);
            mix = collection.TransformCollection.Apply(mix, ref channels);
            return new RenderedClip(mix, channels, collection.Stimuli.Any(x => x.SpeaksItem) ? item : null);
        }
    }

    // A rendered clip and the item that its stimuli speak (null when none does).
    public class RenderedClip : SampleStream
    {
        public string Item { get; }

        public RenderedClip(float[] samples, int channels, string item) : base(samples, channels, Synth.SamplingRate)
        {
            Item = item;
        }
    }
}
