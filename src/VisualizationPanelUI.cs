/*
 * Renders one assessment's stimuli for inspection and lists each clip's duration, channel count
 * and RMS level. ShowVisualization prepares the object returned by Clone and starts rendering a
 * two-interval set. Update polls each frame until rendering finishes, writes the result or the
 * error once, then clears stimulusRenderer so polling stops.
 */
using System;
using System.Linq;
using System.Text;
using RALNOFEN.Audio;
using RALNOFEN.Scripting;
using RALNOFEN.UI.Panels;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class VisualizationPanelUI : ModePanel
{
    [SerializeField] private MenuManager menuManager;
    [SerializeField] private Text titleText;
    [SerializeField] private Text clipsText;
    [SerializeField] private Button backButton;

    private StimulusCollectionRenderer stimulusRenderer;

    private void Awake() => backButton.onClick.AddListener(BackPressed);

    public void ShowVisualization(AssessmentInfo assessmentInfo, GlobalRuntimeContext scriptContext)
    {
        AssessmentInfo assessment = assessmentInfo.Clone();
        assessment.InitializeParameters(scriptContext);
        stimulusRenderer = assessment.StimulusCollection.ConstructSound(2);
        assessment.InitializeScripts(scriptContext);
        assessment.InitializeAssessment();

        titleText.text = "Visualization: " + assessment.Name;
        clipsText.text = "Rendering...";
        // The first interval is a non-target and the second a target.
        stimulusRenderer.BuildSet(new[] { false, true });
    }

    private void Update()
    {
        if (stimulusRenderer == null || !stimulusRenderer.AllSoundsReady)
        {
            return;
        }

        if (!string.IsNullOrEmpty(stimulusRenderer.errorReport))
        {
            clipsText.text = "Error: " + stimulusRenderer.errorReport;
        }
        else
        {
            StringBuilder builder = new StringBuilder();
            int index = 1;
            foreach (IBGCStream clip in stimulusRenderer.GetClips())
            {
                builder.AppendLine($"Clip {index++}: {clip.Duration:0.000} s, {clip.Channels} channels, {GetLevel(clip):0.0} dB RMS");
            }
            clipsText.text = index == 1 ? "No clips" : builder.ToString().TrimEnd();
        }
        // Clearing the renderer makes the report one-shot; BackPressed clears it too, so a render
        // that finishes after leaving is never displayed.
        stimulusRenderer = null;
    }

    private static double GetLevel(IBGCStream clip)
    {
        float[] samples = new float[clip.TotalSamples];
        // Reading starts after a Reset, and a second Reset afterwards leaves the stream at its
        // reset position again.
        clip.Reset();
        int read = clip.Read(samples, 0, samples.Length);
        clip.Reset();
        // Only the samples actually read are used, and Max(read, 1) avoids dividing by zero on an
        // empty clip. Example: a constant 0.5 signal gives an RMS of 0.5, about -6.0 dB; silence
        // is floored at 1e-10, which is -200 dB.
        double rms = Math.Sqrt(samples.Take(read).Sum(x => (double)x * x) / Math.Max(read, 1));
        return 20 * Math.Log10(Math.Max(rms, 1e-10));
    }

    private void BackPressed()
    {
        stimulusRenderer = null;
        menuManager.PopWindowState();
    }
}
