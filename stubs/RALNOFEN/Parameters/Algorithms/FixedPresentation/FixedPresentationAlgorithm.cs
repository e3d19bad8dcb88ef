// Stand-in for the helper library: the fixed presentation algorithm.
namespace RALNOFEN.Parameters.Algorithms.FixedPresentation
{
    [PropertyChoiceTitle("Fixed Presentation", "FixedPresentation")]
    [IntFieldDisplay("MaxTrials", "Trials", 20, 1, 10000)]
    public class FixedPresentationAlgorithm : BinaryOutcomeAlgorithm
    {
        protected override void Next(bool correct)
        {
        }
    }
}
