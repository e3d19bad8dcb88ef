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

    /// <summary>
    /// Moves every controlled property of the tree that holds the algorithm to one shared step index
    /// (positive steps lead toward the convergence value, i.e. harder). The initial value of
    /// Initialize is the starting step. MaxTrials ends the run when a subclass binds it.
    /// </summary>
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
            controlled = PropertyGroups.Walk(PropertyGroups.GetRoot(this), "")
                .Select(x => x.Value)
                .OfType<ControlledSimpleDoubleProperty>()
                .ToList();
            StartStep = (int)Math.Round(initial);
            Trials = 0;
            Finished = false;
            SetStep(StartStep);
            Start();
        }

        public bool IsDone()
        {
            return Finished || (MaxTrials > 0 && Trials >= MaxTrials);
        }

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

        /// <summary>
        /// Integers separated by commas, semicolons or spaces; other entries are skipped.
        /// </summary>
        protected static List<int> ParseSteps(string text)
        {
            List<int> steps = new List<int>();
            foreach (string entry in (text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(entry, NumberStyles.Integer, CultureInfo.InvariantCulture, out int step))
                {
                    steps.Add(step);
                }
            }
            return steps;
        }
    }

    /// <summary>
    /// Up after CorrectToStepDown correct answers in a row, down after each miss; a change of
    /// direction counts as a reversal.
    /// </summary>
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
            int direction = 0;
            if (!correct)
            {
                direction = -1;
                correctRun = 0;
            }
            else if (++correctRun >= CorrectToStepDown)
            {
                direction = 1;
                correctRun = 0;
            }

            if (direction == 0)
            {
                return;
            }

            if (lastDirection != 0 && direction != lastDirection)
            {
                Reversals++;
            }
            lastDirection = direction;
            Finished = Reversals >= ReversalsToFinish;
            SetStep(CurrentStep + direction * StepSize);
        }
    }

    /// <summary>
    /// Presents the steps of a fixed sequence (offsets from the starting step), one per trial, and
    /// ends after the last.
    /// </summary>
    public abstract class SequenceAlgorithm : BinaryOutcomeAlgorithm
    {
        private List<int> sequence = new List<int>();

        protected abstract List<int> GetSequence();

        protected override void Start()
        {
            sequence = GetSequence();
            Present();
        }

        protected override void Next(bool correct)
        {
            Present();
        }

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
