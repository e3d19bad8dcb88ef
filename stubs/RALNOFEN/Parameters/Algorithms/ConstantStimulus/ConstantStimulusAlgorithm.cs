// Stand-in for the helper library: the method of constant stimuli.
using System;
using System.Collections.Generic;

namespace RALNOFEN.Parameters.Algorithms.ConstantStimulus
{
    // Each of the steps 0 .. Levels - 1 is presented Repetitions times, in shuffled order.
    [PropertyChoiceTitle("Constant Stimulus", "ConstantStimulus")]
    [IntFieldDisplay("Levels", "Levels", 5, 1, 100)]
    [IntFieldDisplay("Repetitions", "Repetitions Per Level", 10, 1, 1000)]
    public class ConstantStimulusAlgorithm : SequenceAlgorithm
    {
        [DisplayInputField("Levels")]
        public int Levels { get; set; }

        [DisplayInputField("Repetitions")]
        public int Repetitions { get; set; }

        private Random randomizer;

        public override void InitializeRandomizers(Func<Random> randomizerGetter)
        {
            randomizer = randomizerGetter();
            base.InitializeRandomizers(randomizerGetter);
        }

        protected override List<int> GetSequence()
        {
            randomizer ??= new Random();
            List<int> order = new List<int>();
            for (int level = 0; level < Levels; level++)
            {
                for (int repetition = 0; repetition < Repetitions; repetition++)
                {
                    order.Add(level);
                }
            }

            for (int i = order.Count - 1; i > 0; i--)
            {
                int j = randomizer.Next(i + 1);
                (order[i], order[j]) = (order[j], order[i]);
            }
            return order;
        }
    }
}
