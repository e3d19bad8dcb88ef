/*
 * Edits an assessment's settings in a menu window, either for a shared assessment or for the one
 * held by a local assessment stage. Load keeps the assessment, whether it is local, and a
 * PropertyFieldRows built over it. Save applies the rows and, for a shared assessment only, stores
 * it through AssessmentSerialization before leaving the window.
 */
using RALNOFEN.UI.Dialogs;
using RALNOFEN.UI.Panels;
using Serialization;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class AssessmentSettingsUI : ModePanel
{
    [SerializeField] private MenuManager menuManager;
    [SerializeField] private Text titleText;
    [SerializeField] private GameObject fieldList;
    [SerializeField] private Button saveButton;
    [SerializeField] private Button cancelButton;

    private AssessmentInfo assessment;
    private bool local;
    private PropertyFieldRows rows;

    private void Awake()
    {
        saveButton.onClick.AddListener(SavePressed);
        // Cancel leaves the window without calling Apply on the rows.
        cancelButton.onClick.AddListener(menuManager.PopWindowState);
    }

    public void LoadAssessmentInfo(AssessmentInfo assessmentInfo) => Load(assessmentInfo, false, "Shared Assessment");

    public void LoadLocalAssessmentInfo(LocalAssessmentStageInfo localAssessmentStageInfo)
    {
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
            // Only a new save or an overwrite counts as success. Any other result shows the dialog
            // and keeps this window open, although the rows were already applied to the
            // assessment.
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
