// Stand-in for the helper library: the simple staircase algorithm.
namespace RALNOFEN.Parameters.Algorithms.SimpleStaircase
{
    [PropertyChoiceTitle("Simple Staircase", "SimpleStaircase")]
    [IntFieldDisplay("CorrectToStepDown", "Correct Answers To Step", 2, 1, 10)]
    [IntFieldDisplay("ReversalsToEnd", "Reversals To End", 8, 1, 100)]
    [IntFieldDisplay("MaxTrials", "Maximum Trials", 100, 1, 10000)]
    public class SimpleStaircaseAlgorithm : StaircaseAlgorithm
    {
        [DisplayInputField("ReversalsToEnd")]
        public int ReversalsToEnd { get; set; }

        protected override int StepSize => 1;
        protected override int ReversalsToFinish => ReversalsToEnd;
    }
}
