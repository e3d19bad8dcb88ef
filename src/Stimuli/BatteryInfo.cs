/*
 * A stored battery: a name, a description and an ordered list of stages that the editor shows as a
 * list. Stages are copied with PropertyGroups.Clone both when the battery is built from given
 * stages and when they are handed out, so edits on either side stay separate.
 */
using System.Collections.Generic;
using System.Linq;
using RALNOFEN.Parameters;

namespace Stimuli
{
    [PropertyChoiceTitle("Battery", "")]
    [StringFieldDisplay("Name", "Name", "")]
    [MultiLineStringFieldDisplay("Description", "Description", "")]
    public class BatteryInfo : CommonPropertyGroup
    {
        [DisplayInputField("Name")]
        public string Name { get; set; }

        [DisplayInputField("Description")]
        public string Description { get; set; }

        [PropertyGroupList("Stages", true)]
        public List<BatteryStageInfo> Stages { get; set; }

        public BatteryInfo()
        {
        }

        // Keeps copies, so later edits of the given stages do not change this battery.
        public BatteryInfo(string name, string description, IEnumerable<BatteryStageInfo> stages)
        {
            Name = name;
            Description = description;
            foreach (BatteryStageInfo stage in stages)
            {
                BatteryStageInfo copy = PropertyGroups.Clone(stage);
                // Each copy is pointed at this battery as its parent before it joins Stages.
                copy.SetParent(this);
                Stages.Add(copy);
            }
        }

        /// <summary>
        /// These clones get no SetParent call, unlike the ones the constructor makes.
        /// </summary>
        public List<BatteryStageInfo> GetStagesListDeepClone() => Stages.Select(x => PropertyGroups.Clone(x)).ToList();
    }
}
