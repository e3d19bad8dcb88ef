// Stand-in for the helper library: the adaptive scan algorithm.
namespace RALNOFEN.Parameters.Algorithms.AdaptiveScan
{
    // Coarse steps up until the first miss, then back to one step above the last correct level and single
    // steps up until the next miss.
    [PropertyChoiceTitle("Adaptive Scan", "AdaptiveScan")]
    [IntFieldDisplay("CoarseStepSize", "Coarse Step Size", 4, 1, 100)]
    [IntFieldDisplay("MaxTrials", "Maximum Trials", 100, 1, 10000)]
    public class AdaptiveScanAlgorithm : BinaryOutcomeAlgorithm
    {
        [DisplayInputField("CoarseStepSize")]
        public int CoarseStepSize { get; set; }

        private bool fine;

        protected override void Start()
        {
            fine = false;
        }

        protected override void Next(bool correct)
        {
            if (correct)
            {
                SetStep(CurrentStep + (fine ? 1 : CoarseStepSize));
            }
            else if (!fine)
            {
                fine = true;
                SetStep(CurrentStep - CoarseStepSize + 1);
            }
            else
            {
                Finished = true;
            }
        }
    }
}
