/*
 * Runs a report stage that lists script variables with their values, one "name: value" line each,
 * and finishes with that text logged under "Report".
 */
using System;
using System.Globalization;
using System.Linq;
using LightJson;
using RALNOFEN.Scripting;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class ReportPanelUI : StageEnginePanel
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text reportText;
    [SerializeField] private Button continueButton;

    protected override void Awake()
    {
        base.Awake();
        continueButton.onClick.AddListener(ContinuePressed);
    }

    public void ShowReport(ReportStageInfo reportStageInfo, GlobalRuntimeContext scriptContext)
    {
        BeginStage(reportStageInfo, scriptContext);
        titleText.text = reportStageInfo.Title;

        string[] names = SurveyQuestion.SplitList(reportStageInfo.Variables);
        // When Variables names nothing, every name in the script context is shown.
        if (names.Length == 0)
        {
            names = scriptContext.Names.ToArray();
        }

        reportText.text = string.Join("\n",
            names.Select(x => $"{x}: {Convert.ToString(scriptContext.GetValue(x), CultureInfo.InvariantCulture)}"));
    }

    private void ContinuePressed()
    {
        // Repeat presses do nothing more, since FinishStage only takes the first call of a running
        // stage.
        FinishStage(new JsonObject { ["Report"] = reportText.text });
    }
}
