/*
 * The root stimulus parameter group: an editable list of stimuli plus a transform collection, with
 * helpers that act on or query the whole set. Phase changes and randomizer setup are forwarded to
 * the parent, but only when that parent is an AssessmentInfo; otherwise these calls do nothing.
 * ConstructSound wraps this collection in a StimulusCollectionRenderer. The module and
 * level-regulation queries walk every entry of Stimuli, so the list must be non-null when they
 * run.
 */
using RALNOFEN.Parameters;
using Stimuli.Clicks;
using Stimuli.Custom;
using Stimuli.DichoticSentences;
using Stimuli.DigitSequence;
using Stimuli.FM;
using Stimuli.GapDetection;
using Stimuli.Glide;
using Stimuli.MultiBurst;
using Stimuli.STM;
using Stimuli.SpatialRelease;
using Stimuli.Synthesized;
using Stimuli.Transforms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stimuli
{
    [PropertyGroupTitle("Stimuli", "")]
    [PropertyChoiceTitle("Default", "")]
    public class StimulusCollection : CommonPropertyGroup
    {
        /// <summary>
        /// PopulateModuleTypes below switches on several of these types, so a new stimulus type
        /// that needs modules also needs a case there.
        /// </summary>
        [PropertyGroupList("Stimuli", true)]
        [AppendAddition(
            typeof(STMStimulus),
            typeof(ChiSTMStimulus),
            typeof(MultiBurstStim),
            typeof(FrequencyModulationStimulus),
            typeof(SingleClickStimulus),
            typeof(SequentialClicksStimulus),
            typeof(GlideStimulus), 
            typeof(SpatialReleaseStimulus),
            typeof(SpatialReleasePipesStimulus),
            typeof(CRMSentenceStimulus),
            typeof(CRMBabble),
            typeof(DichoticSentencesStimulus),
            typeof(DigitSequenceStimulus),
            typeof(GapDetectionStimulus),
            typeof(WaveformCompositionStimulus),
            typeof(NyquestPackedTonesStimulus),
            typeof(WhiteNoiseStimulus),
            typeof(PulsedPuretoneStimulus),
            typeof(CustomImportStimulus)
            )]
        public List<StimulusBase> Stimuli { get; set; }

        [OverrideDefaultOrdering(100)]
        [AppendSelection(typeof(TransformCollection))]
        public TransformCollection TransformCollection { get; set; }

        /// <summary>
        /// Stimuli are not called directly here; whether the phase reaches them depends on
        /// AssessmentInfo.InitiatePhase.
        /// </summary>
        public void InitiatePhase(GenerationPhase phase)
        {
            if (GetParent() is AssessmentInfo assessmentInfo)
            {
                assessmentInfo.InitiatePhase(phase);
            }
        }

        /// <summary>
        /// The randomizerGetter factory is passed on unchanged, and nothing happens when the parent
        /// is not an AssessmentInfo.
        /// </summary>
        public void InitializeAllRandomizers(Func<System.Random> randomizerGetter)
        {
            if (GetParent() is AssessmentInfo assessmentInfo)
            {
                assessmentInfo.InitializeRandomizers(randomizerGetter);
            }
        }

        /// <summary>
        /// Same as calling ConstructSound(4).
        /// </summary>
        public StimulusCollectionRenderer ConstructSound()
        {
            return new StimulusCollectionRenderer(this, 4);
        }

        public StimulusCollectionRenderer ConstructSound(int maxCount)
        {
            return new StimulusCollectionRenderer(this, maxCount);
        }

        /// <summary>
        /// True only if every stimulus reports its modules present. An empty list gives true,
        /// because Enumerable.All is true for an empty sequence.
        /// </summary>
        public virtual bool GetHasRequiredModules()
        {
            return Stimuli.All(x => x.GetHasRequiredModules());
        }

        /// <summary>
        /// Adds entries without clearing the collection first. If two CRM-type stimuli are present,
        /// their modules are added twice: a List keeps the duplicates, while a HashSet keeps one of
        /// each. Stimuli not matched by a case add nothing.
        /// </summary>
        public void PopulateModuleTypes(ICollection<ModuleType> moduleCollection)
        {
            foreach (var stimulus in Stimuli)
            {
                switch (stimulus)
                {
                    // These four spatial-release and CRM types share one requirement, the eight
                    // modules CoordinateResponse_0 through CoordinateResponse_7.
                    case SpatialReleaseStimulus _:
                    case SpatialReleasePipesStimulus _:
                    case CRMSentenceStimulus _:
                    case CRMBabble _:
                        moduleCollection.Add(ModuleType.CoordinateResponse_0);
                        moduleCollection.Add(ModuleType.CoordinateResponse_1);
                        moduleCollection.Add(ModuleType.CoordinateResponse_2);
                        moduleCollection.Add(ModuleType.CoordinateResponse_3);
                        moduleCollection.Add(ModuleType.CoordinateResponse_4);
                        moduleCollection.Add(ModuleType.CoordinateResponse_5);
                        moduleCollection.Add(ModuleType.CoordinateResponse_6);
                        moduleCollection.Add(ModuleType.CoordinateResponse_7);
                        break;
                    case DichoticSentencesStimulus _:
                        moduleCollection.Add(ModuleType.DichoticSentences);
                        break;
                    case DigitSequenceStimulus _:
                        moduleCollection.Add(ModuleType.Digits);
                        break;
                }
            }
        }

        /// <summary>
        /// The transforms are checked first; if they regulate level the result is true without
        /// checking the stimuli. Otherwise every stimulus must regulate level, and an empty list
        /// also yields true.
        /// </summary>
        public bool HasLevelRegulation()
        {
            if (TransformCollection.HasLevelRegulation()) return true;
            return Stimuli.All(x => x.HasLevelRegulation());
        }
    }
}
