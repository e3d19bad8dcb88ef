/*
 * Checks stimulus and task configuration behaviour through the same save-and-reload path the
 * editor uses. The covered areas are swipe directions, durations, renderer timing and
 * randomization, the module and level checks, and task defaults. Most tests edit fields by title
 * through Edit, then assert on the reloaded object or on clips rendered in the background and
 * waited for with SpinUntil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RALNOFEN.Parameters;
using RALNOFEN.Parameters.Algorithms.FixedPresentation;
using RALNOFEN.Parameters.Algorithms.SimpleStaircase;
using Serialization;
using Stimuli;
using Stimuli.Custom;
using Stimuli.GapDetection;
using RALNOFEN.Audio;
using Stimuli.DigitSequence;
using Stimuli.SpatialRelease;
using Stimuli.Synthesized;
using Xunit;
using D = Stimuli.SwipeTargetDirection;

namespace App.Tests
{
    public class StimuliTests
    {
        // Sets the named fields as the editor does, then saves and reads the group back.
        private static T Edit<T>(object group, params string[] titleValues)
        {
            // titleValues alternates title and value, e.g. "Duration", "200".
            foreach (PropertyField field in PropertyGroups.GetFields((IPropertyGroup)group))
            {
                int i = Array.IndexOf(titleValues, field.Title);
                // Only a match at an even index is a title; a match at an odd index is a value and
                // is skipped.
                if (i >= 0 && i % 2 == 0)
                {
                    field.Text = titleValues[i + 1];
                }
            }
            // The edited group goes through Serialize and Deserialize, so each assertion sees the
            // reloaded copy.
            return (T)(object)PropertyGroups.Deserialize(PropertyGroups.Serialize((IPropertyGroup)group));
        }

        [Fact]
        public void J21_SwipeDirectionChoicesAndInversion()
        {
            Harness.Fresh();
            // With no edit the direction is Right; after setting "Up" it is Up.
            Assert.Equal(D.Right, Edit<ISwipeTargetDirection>(new FixedSwipeDirection()).GetTargetSwipeDirection());
            Assert.Equal(D.Up, Edit<ISwipeTargetDirection>(new FixedSwipeDirection(), "Target Direction", "Up").GetTargetSwipeDirection());
            Assert.Equal("Right=Right Left=Left Up=Up Down=Down",
                string.Join(" ", FixedSwipeDirection.TargetDirectionChoices().Select(x => (D)x.Value + "=" + x.Name)));
            // Each direction inverts to its opposite, and the out-of-range value 9 comes back as
            // Left.
            Assert.Equal(new[] { D.Left, D.Right, D.Down, D.Up, D.Left }, new[] { D.Right, D.Left, D.Up, D.Down, (D)9 }.Select(x => x.Invert()));
            // An out-of-range direction has an empty display name, which leaves the trailing
            // space.
            Assert.Equal("Up/Down Left/Right ", $"{SwipeOrientation.UpDown.ToDisplayName()} {SwipeOrientation.LeftRight.ToDisplayName()} {((D)9).ToDisplayName()}");
            // Exactly two harness errors are expected across the calls above.
            Assert.Equal(2, Harness.Errors.Count);
        }

        [Fact]
        public void RenderedClipsFollowDurationAndTarget()
        {
            StimulusCollection collection = new AssessmentInfo().StimulusCollection;
            collection.Stimuli.Add(new GapDetectionStimulus { Duration = new FixedStimulusDuration { Value = 500 } });
            StimulusCollectionRenderer renderer = collection.ConstructSound();
            renderer.BuildSet(new[] { true, false });
            SpinWait.SpinUntil(() => renderer.AllSoundsReady, 5000);
            SampleStream[] clips = renderer.GetClips().Cast<SampleStream>().ToArray();
            // A 500 ms duration gives a 0.5 s target clip, and the standard clip is expected to
            // last 1.0 s.
            Assert.Equal(new[] { 0.5, 1.0 }, clips.Select(x => ((IBGCStream)x).Duration));
            // The target clip holds a stretch of zero samples per channel within the given range,
            // while the standard clip has almost none.
            Assert.InRange(clips[0].Samples.Count(x => x == 0) / clips[0].Channels, 880, 890);
            Assert.InRange(clips[1].Samples.Count(x => x == 0), 0, 5);
        }

        [Theory]
        [InlineData(GenerationPhase.Interval, 4)]
        [InlineData(GenerationPhase.Trial, 1)]
        public void RendererStartsTrialAndIntervalPhases(GenerationPhase frequency, int lengthsInSet)
        {
            StimulusCollection collection = new AssessmentInfo().StimulusCollection;
            // RovingRadialFactor 1 lets the roved durations vary, so the count of distinct values
            // shows when a new duration is drawn.
            collection.Stimuli.Add(new WhiteNoiseStimulus { Duration = new RovingStimulusDuration { GenerationFrequency = frequency, RovingRadialFactor = 1 } });
            StimulusCollectionRenderer renderer = collection.ConstructSound();
            double[][] sets = Enumerable.Range(0, 2).Select(_ =>
            {
                renderer.BuildSet(new bool[4]);
                SpinWait.SpinUntil(() => renderer.AllSoundsReady, 5000);
                return renderer.GetClips().Select(x => x.Duration).ToArray();
            }).ToArray();
            // Interval generation gives each of the four intervals its own duration, while trial
            // generation gives all four the same one.
            Assert.Equal(lengthsInSet, sets[0].Distinct().Count());
            // Two successive sets must start with different durations.
            Assert.NotEqual(sets[0][0], sets[1][0]);
        }

        [Fact]
        public void J22_StimulusCollectionForwardsAndReports()
        {
            Harness.Fresh();
            StimulusCollection collection = new AssessmentInfo().StimulusCollection;
            WhiteNoiseStimulus noise = new WhiteNoiseStimulus { Duration = new RovingStimulusDuration() };
            collection.Stimuli.Add(noise);
            Func<double> seconds = () => noise.Duration.GetStimulusDuration(true);
            // Reseeding with the same seed must reproduce the first duration, while starting a
            // trial phase in between must draw a new one.
            collection.InitializeAllRandomizers(() => new Random(5));
            double first = seconds();
            collection.InitiatePhase(GenerationPhase.Trial);
            Assert.NotEqual(first, seconds());
            collection.InitializeAllRandomizers(() => new Random(5));
            Assert.Equal(first, seconds());

            StimulusCollectionRenderer renderer = collection.ConstructSound();
            renderer.BuildSet(new bool[5]);
            SpinWait.SpinUntil(() => renderer.AllSoundsReady, 5000);
            // Asking for five intervals produces an error report beginning "At most 4 ".
            Assert.StartsWith("At most 4 ", renderer.errorReport);

            collection.Stimuli.Add(new SpatialReleaseStimulus());
            collection.Stimuli.Add(new DigitSequenceStimulus());
            List<ModuleType> modules = new List<ModuleType>();
            collection.PopulateModuleTypes(modules);
            // The spatial release stimulus needs eight CoordinateResponse modules, listed in
            // order, followed by Digits for the digit sequence.
            Assert.Equal(Enumerable.Range(0, 8).Select(x => ModuleType.CoordinateResponse_0 + x).Append(ModuleType.Digits), modules);
            Assert.False(collection.GetHasRequiredModules());
            modules.ForEach(x => ModuleLibrary.Download(x).Wait());
            Assert.True(collection.GetHasRequiredModules());
            // Adding a custom import stimulus removes level regulation until the collection's
            // RegulateLevel transform is turned on.
            Assert.True(collection.HasLevelRegulation());
            collection.Stimuli.Add(new CustomImportStimulus());
            Assert.False(collection.HasLevelRegulation());
            collection.TransformCollection.RegulateLevel = true;
            Assert.True(collection.HasLevelRegulation());
        }

        [Theory]
        [InlineData(typeof(ControlledStimulusDuration), 0.5, 0.3)]
        [InlineData(typeof(ControlledSimpleStimulusDuration), 0.5, 0.5)]
        [InlineData(typeof(FixedStimulusDuration), 0.2, 0.3)]
        [InlineData(typeof(FixedSimpleStimulusDuration), 0.2, 0.2)]
        [InlineData(typeof(RovingStimulusDuration), 0.3, 0.3)]
        public void J23_DurationsInSeconds(Type type, double target, double standard)
        {
            // Example: FixedStimulusDuration reads "Duration" 200 ms as a 0.2 s target and
            // "Standard Duration" 300 ms as a 0.3 s standard.
            IStimulusDuration duration = Edit<IStimulusDuration>(Activator.CreateInstance(type),
                "Standard Duration", "300", "Duration", "200", "Duration Upper Bound", "300");
            Assert.Equal(target, duration.GetStimulusDuration(true), 6);
            Assert.Equal(standard, duration.GetStimulusDuration(false), 6);
        }

        [Theory]
        [InlineData(typeof(CRMGrid), TaskType.CRMGrid, typeof(SimpleStaircaseAlgorithm))]
        [InlineData(typeof(CRMPipes), TaskType.CRMPipes, typeof(SimpleStaircaseAlgorithm))]
        [InlineData(typeof(FourInterval), TaskType._4I2A, typeof(SimpleStaircaseAlgorithm))]
        [InlineData(typeof(FourIntervalChoice), TaskType._4I2C, typeof(FixedPresentationAlgorithm))]
        [InlineData(typeof(ThreeInterval), TaskType._3I2A, typeof(FixedPresentationAlgorithm))]
        public void TaskConfigurationsReportTypeAlgorithmAndSeconds(Type type, TaskType taskType, Type algorithm)
        {
            // An interstimulus interval of 100 ms is expected back as 0.1 s; the other interval
            // fields keep the values asserted below.
            ITaskConfiguration task = Edit<ITaskConfiguration>(Activator.CreateInstance(type),
                "Interstimulus Interval", "100", "Style", "Cartoon", "Interruptible", "True");
            Assert.Equal(taskType, task.GetTaskType());
            Assert.IsType(algorithm, task.GetAlgorithm());
            if (task is IIntervalTaskParameters interval)
            {
                Assert.Same(task.GetAlgorithm(), interval.GetAlgorithm());
                Assert.Equal(new[] { 0.1, 0.5, 0.25, 1.0 }, new[] { interval.InterStimulusInterval, interval.MinimumStimulusInterval,
                    interval.FeedbackDuration, interval.InterTrialInterval }.Select(x => Math.Round(x, 6)));
                // Only FourInterval reports Cartoon after the edit; the other interval tasks
                // report Sterile.
                Assert.Equal(type == typeof(FourInterval) ? IntervalStyle.Cartoon : IntervalStyle.Sterile, interval.IntervalStyle);
            }
            if (task is ICRMGridTask grid)
            {
                Assert.Same(task.GetAlgorithm(), grid.GetAlgorithm());
                // The grid task reports Interruptible and AutoAdvance as true and a 1.0 s
                // inter-trial interval.
                Assert.Equal((true, true, 1.0), (grid.Interruptible, grid.AutoAdvance, grid.InterTrialInterval));
            }
        }

        [Fact]
        public void TestingFeaturesSwitches()
        {
            ITestingFeatures features = Edit<ITestingFeatures>(new TestingFeatures(), "No Starting Transition", "True");
            // Setting "No Starting Transition" turns on GetHideIncomingTransition; parameter
            // display is expected off and feedback on.
            Assert.Equal((false, true, true), (features.GetDisplayParameters(), features.GetDisplayFeedback(), features.GetHideIncomingTransition()));
        }
    }
}
