// Stand-in for the helper library: the staged staircase algorithm.
using System;
using System.Collections.Generic;

namespace RALNOFEN.Parameters.Algorithms.StagedStaircase
{
    // The step size of stage n is the n-th of StepSizes; a stage lasts ReversalsPerStage reversals.
    [PropertyChoiceTitle("Staged Staircase", "StagedStaircase")]
    [StringFieldDisplay("StepSizes", "Step Sizes Per Stage", "4,2,1")]
    [IntFieldDisplay("ReversalsPerStage", "Reversals Per Stage", 2, 1, 100)]
    [IntFieldDisplay("CorrectToStepDown", "Correct Answers To Step", 2, 1, 10)]
    [IntFieldDisplay("MaxTrials", "Maximum Trials", 100, 1, 10000)]
    public class StagedStaircaseAlgorithm : StaircaseAlgorithm
    {
        [DisplayInputField("StepSizes")]
        public string StepSizes { get; set; }

        [DisplayInputField("ReversalsPerStage")]
        public int ReversalsPerStage { get; set; }

        private List<int> stages = new List<int>();

        protected override int StepSize => stages[Math.Min(Reversals / ReversalsPerStage, stages.Count - 1)];
        protected override int ReversalsToFinish => ReversalsPerStage * stages.Count;

        protected override void Start()
        {
            stages = ParseSteps(StepSizes);
            if (stages.Count == 0)
            {
                stages.Add(1);
            }
            base.Start();
        }
    }
}
