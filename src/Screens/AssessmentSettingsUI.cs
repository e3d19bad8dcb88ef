using RALNOFEN.UI.Dialogs;
using RALNOFEN.UI.Panels;
using Serialization;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The assessment editor: a field per bound value. Save stores a shared assessment under its
/// name, or writes a local one into its stage, and goes back.
/// </summary>
public class AssessmentSettingsUI : ModePanel
{
    [SerializeField] private MenuManager menuManager = null;
    [SerializeField] private Text titleText = null;
    [SerializeField] private GameObject fieldList = null;
    [SerializeField] private Button saveButton = null;
    [SerializeField] private Button cancelButton = null;

    private AssessmentInfo assessment = null;
    private bool local = false;
    private PropertyFieldRows rows = null;

    private void Awake()
    {
        saveButton.onClick.AddListener(SavePressed);
        cancelButton.onClick.AddListener(menuManager.PopWindowState);
    }

    public void LoadAssessmentInfo(AssessmentInfo assessmentInfo)
    {
        Load(assessmentInfo, false, "Shared Assessment");
    }

    public void LoadLocalAssessmentInfo(LocalAssessmentStageInfo localAssessmentStageInfo)
    {
        // The rows edit the stage's own assessment, so Save writes straight into the stage.
        Load(localAssessmentStageInfo.AssessmentInfo, true, "Local Assessment");
    }

    private void Load(AssessmentInfo assessmentInfo, bool local, string title)
    {
        assessment = assessmentInfo;
        this.local = local;
        titleText.text = title;
        rows = new PropertyFieldRows(fieldList.transform, assessment);
    }

    private void SavePressed()
    {
        rows.Apply();
        if (!local)
        {
            SaveDataResult result = AssessmentSerialization.AddSharedAssessment(assessment, true);
            if (result != SaveDataResult.SavedNew && result != SaveDataResult.Overwritten)
            {
                ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Save Failed",
                    $"Unable to save the assessment \"{assessment.Name}\". Result: {result}.");
                return;
            }
        }
        menuManager.PopWindowState();
    }
}
