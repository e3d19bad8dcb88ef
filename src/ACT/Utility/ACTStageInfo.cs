/*
 * Base for ACT stage settings. The display title is read from the concrete type's
 * PropertyChoiceTitle attribute, two empty hooks may be overridden to use the script context, and
 * Serialize turns the property groups into JSON.
 */
using System.Reflection;
using LightJson;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;
using Stimuli;

namespace ACT.Utility
{
    public abstract class ACTStageInfo : BatteryStageInfo
    {
        public override string DisplayText => GetType().GetCustomAttribute<PropertyChoiceTitleAttribute>().Title;

        public virtual void InitializeParameters(GlobalRuntimeContext scriptContext)
        {
        }

        public virtual void PopulateScriptContextOutputs(GlobalRuntimeContext scriptContext)
        {
        }

        public JsonObject Serialize() => PropertyGroups.Serialize(this);
    }
}
