/*
 * Declares a battery stage with one setting, the name of the variable to fill, which is
 * PodConnected unless changed.
 */
using RALNOFEN.Parameters;

namespace Stimuli.Pod
{
    // Whether the pod answered goes to OutputVariable
    [PropertyChoiceTitle("Pod Initialization", "PodInitialization")]
    [StringFieldDisplay("OutputVariable", "Output Variable", "PodConnected")]
    public class PodInitializationStageInfo : BatteryStageInfo
    {
        [DisplayInputField("OutputVariable")]
        public string OutputVariable { get; set; }
    }
}
