// Stand-in for the helper library: the scripted algorithm.
using System.Collections.Generic;

namespace RALNOFEN.Parameters.Algorithms.Scripted
{
    [PropertyChoiceTitle("Scripted", "Scripted")]
    [StringFieldDisplay("Steps", "Steps", "0,1,2,3,4")]
    public class ScriptedAlgorithm : SequenceAlgorithm
    {
        [DisplayInputField("Steps")]
        public string Steps { get; set; }

        protected override List<int> GetSequence()
        {
            return ParseSteps(Steps);
        }
    }
}
