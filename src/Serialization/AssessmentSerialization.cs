/*
 * Static front over one GroupStore of assessments kept in the "Assessments" data folder and keyed
 * by each assessment's Name. Saves, lookups, name lists and downloads all go to that single store,
 * so they share its cached view of the folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stimuli;

namespace Serialization
{
    public static class AssessmentSerialization
    {
        private static readonly GroupStore<AssessmentInfo> store = new GroupStore<AssessmentInfo>("Assessments", x => x.Name);

        public static SaveDataResult AddSharedAssessment(AssessmentInfo assessment, bool overwrite) => store.Save(assessment, overwrite);

        public static AssessmentInfo GetAssessment(string name) => store.Get(name);

        public static bool HasAssessment(string name) => store.Stored.ContainsKey(name);

        /// <summary>
        /// ToList copies the keys, so a caller can keep the returned list while later saves change
        /// the store.
        /// </summary>
        public static IEnumerable<string> GetAssessmentNames() => store.Stored.Keys.ToList();

        public static string GetSanitizedAssessmentFilename(string name) => GroupStore<AssessmentInfo>.FileName(name);

        public static void DownloadAssessments(IEnumerable<string> sanitizedFilenames, Action onSuccess, Action<int, string> onError) =>
            store.Download(sanitizedFilenames, onSuccess, onError);

        public static void DeserializeAll() => store.DeserializeAll();
    }
}
