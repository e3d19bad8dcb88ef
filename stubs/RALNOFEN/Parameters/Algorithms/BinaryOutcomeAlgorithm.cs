// Stand-in for the helper library: the algorithms that drive controlled properties trial by trial.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RALNOFEN.Parameters.Algorithms
{
    public interface IAlgorithm
    {
    }

    public interface IBinaryOutcomeAlgorithm : IAlgorithm
    {
        void Initialize(double initial);
        bool IsDone();
        void SubmitTrialResult(bool correct);
    }

    // Moves every controlled property of the tree that holds the algorithm to one shared step index (positive
    // steps lead toward the convergence value); Initialize takes the starting step. MaxTrials counts when bound.
    public abstract class BinaryOutcomeAlgorithm : CommonPropertyGroup, IBinaryOutcomeAlgorithm
    {
        [DisplayInputField("MaxTrials")]
        public int MaxTrials { get; set; }

        private List<ControlledSimpleDoubleProperty> controlled = new List<ControlledSimpleDoubleProperty>();

        protected int StartStep { get; private set; }
        protected int CurrentStep { get; private set; }
        protected int Trials { get; private set; }
        protected bool Finished { get; set; }

        public void Initialize(double initial)
        {
            controlled = PropertyGroups.Walk(PropertyGroups.GetRoot(this), "").Select(x => x.group).OfType<ControlledSimpleDoubleProperty>().ToList();
            StartStep = (int)Math.Round(initial);
            Trials = 0;
            Finished = false;
            SetStep(StartStep);
            Start();
        }

        public bool IsDone() => Finished || MaxTrials > 0 && Trials >= MaxTrials;

        public void SubmitTrialResult(bool correct)
        {
            Trials++;
            Next(correct);
        }

        protected void SetStep(int step)
        {
            CurrentStep = step;
            foreach (ControlledSimpleDoubleProperty property in controlled)
            {
                property.Step = step;
            }
        }

        protected virtual void Start()
        {
        }

        protected abstract void Next(bool correct);

        // Integers separated by commas, semicolons or spaces; other entries are skipped.
        protected static List<int> ParseSteps(string text) => (text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Where(entry => int.TryParse(entry, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            .Select(entry => int.Parse(entry, CultureInfo.InvariantCulture)).ToList();
    }

    // Up after CorrectToStepDown correct answers in a row, down after each miss.
    public abstract class StaircaseAlgorithm : BinaryOutcomeAlgorithm
    {
        [DisplayInputField("CorrectToStepDown")]
        public int CorrectToStepDown { get; set; }

        protected int Reversals { get; private set; }

        private int correctRun;
        private int lastDirection;

        protected abstract int StepSize { get; }
        protected abstract int ReversalsToFinish { get; }

        protected override void Start()
        {
            Reversals = 0;
            correctRun = 0;
            lastDirection = 0;
        }

        protected override void Next(bool correct)
        {
            correctRun = correct ? correctRun + 1 : 0;
            if (correct && correctRun < CorrectToStepDown)
            {
                return;
            }

            int direction = correct ? 1 : -1;
            correctRun = 0;
            if (lastDirection != 0 && direction != lastDirection)
            {
                Reversals++;
            }
            lastDirection = direction;
            Finished = Reversals >= ReversalsToFinish;
            SetStep(CurrentStep + direction * StepSize);
        }
    }

    // Presents a sequence of steps (offsets from the starting step), one per trial.
    public abstract class SequenceAlgorithm : BinaryOutcomeAlgorithm
    {
        private List<int> sequence = new List<int>();

        protected abstract List<int> GetSequence();

        protected override void Start()
        {
            sequence = GetSequence();
            Present();
        }

        protected override void Next(bool correct) => Present();

        private void Present()
        {
            if (Trials < sequence.Count)
            {
                SetStep(StartStep + sequence[Trials]);
            }
            else
            {
                Finished = true;
            }
        }
    }
}
