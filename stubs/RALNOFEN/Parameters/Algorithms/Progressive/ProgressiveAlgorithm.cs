// Stand-in for the helper library: the progressive algorithm.
namespace RALNOFEN.Parameters.Algorithms.Progressive
{
    [PropertyChoiceTitle("Progressive", "Progressive")]
    [IntFieldDisplay("MissesToEnd", "Misses To End", 3, 1, 100)]
    [IntFieldDisplay("MaxTrials", "Maximum Trials", 50, 1, 10000)]
    public class ProgressiveAlgorithm : BinaryOutcomeAlgorithm
    {
        [DisplayInputField("MissesToEnd")]
        public int MissesToEnd { get; set; }

        private int misses;

        protected override void Start()
        {
            misses = 0;
        }

        protected override void Next(bool correct)
        {
            if (!correct)
            {
                misses++;
            }
            Finished = misses >= MissesToEnd;
            SetStep(CurrentStep + 1);
        }
    }
}
