/*
 * Static front over a GroupStore of batteries in the "Batteries" data folder, keyed by Name, plus
 * queries over one stored battery's stages. Each stage query loads the battery by name again, and
 * an unknown name yields no stages, so the lists come back empty and GetBatteryDependencies adds
 * nothing. Shared assessment stages resolve through AssessmentSerialization, so the modules found
 * depend on that store's contents too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stimuli;

namespace Serialization
{
    public static class BatterySerialization
    {
        private static readonly GroupStore<BatteryInfo> store = new GroupStore<BatteryInfo>("Batteries", x => x.Name);

        public static SaveDataResult AddBattery(BatteryInfo battery, bool force) => store.Save(battery, force);

        public static BatteryInfo GetBattery(string batteryName) => store.Get(batteryName);

        public static bool HasBattery(string batteryName) => store.Stored.ContainsKey(batteryName);

        public static IEnumerable<string> GetBatteryNames() => store.Stored.Keys.ToList();

        public static bool HasUnsavedChanges(BatteryInfo current) => store.HasUnsavedChanges(current);

        public static string GetSanitizedBatteryFilename(string batteryName) => GroupStore<BatteryInfo>.FileName(batteryName);

        public static void DownloadBatteries(IEnumerable<string> sanitizedFilenames, Action onSuccess, Action<int, string> onError) =>
            store.Download(sanitizedFilenames, onSuccess, onError);

        public static void DeserializeAll() => store.DeserializeAll();

        /// <summary>
        /// GetBattery gives null for a null or unknown name; the null-conditional and fallback turn
        /// that, or a battery with null Stages, into an empty list.
        /// </summary>
        private static IEnumerable<BatteryStageInfo> GetStages(string batteryName) =>
            GetBattery(batteryName)?.Stages ?? new List<BatteryStageInfo>();

        public static IEnumerable<string> GetSubBatteries(string batteryName) =>
            GetStages(batteryName).OfType<SubBatteryStageInfo>().Select(x => x.BatteryName).ToList();

        public static IEnumerable<string> GetSharedAssessments(string batteryName) =>
            GetStages(batteryName).OfType<SharedAssessmentStageInfo>().Select(x => x.AssessmentName).ToList();

        // Adds the modules the battery's own stages need (not its sub-batteries') to the collection.
        public static void GetBatteryDependencies(string batteryName, ICollection<ModuleType> modules)
        {
            foreach (BatteryStageInfo stage in GetStages(batteryName))
            {
                // A local stage carries its assessment, while a shared stage looks it up by name;
                // when the shared name isn't stored, assessment is null and the stage falls
                // through to the namespace test.
                AssessmentInfo assessment = (stage as LocalAssessmentStageInfo)?.AssessmentInfo ?? (stage as SharedAssessmentStageInfo)?.GetAssessment();
                if (assessment != null)
                {
                    assessment.StimulusCollection.PopulateModuleTypes(modules);
                }
                else if (stage.GetType().Namespace.StartsWith("ACT"))
                {
                    // This adds ACT once per stage without an assessment whose type's namespace
                    // starts with "ACT"; a HashSet passed in keeps one entry, a List keeps each.
                    modules.Add(ModuleType.ACT);
                }
            }
        }
    }
}
