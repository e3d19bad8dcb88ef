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

        /// <summary>
        /// Keeps copies of the stages, so later edits of the given ones do not change this battery.
        /// </summary>
        public BatteryInfo(string name, string description, IEnumerable<BatteryStageInfo> stages)
        {
            Name = name;
            Description = description;
            foreach (BatteryStageInfo stage in stages)
            {
                BatteryStageInfo copy = PropertyGroups.Clone(stage);
                ((IPropertyGroup)copy).SetParent(this);
                Stages.Add(copy);
            }
        }

        public List<BatteryStageInfo> GetStagesListDeepClone() => Stages.Select(x => PropertyGroups.Clone(x)).ToList();
    }
}
