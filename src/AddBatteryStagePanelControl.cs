/*
 * Offers the ways to add a stage to the battery being customized, and also serves as the editor
 * for an existing stage's settings. In add mode the option list gets one button per choice, and
 * each button holds a factory that builds its BatteryStageInfo only when clicked. The two
 * name-field buttons build a NewAssessmentStageInfo instead. Every request goes through Submit to
 * batteryCustomizationUI, which accepts or refuses it. Edit mode reuses the same list for
 * PropertyFieldRows, and Apply writes the rows back before the customization UI is told to
 * refresh.
 */
using System;
using System.Linq;
using Serialization;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class AddBatteryStagePanelControl : MonoBehaviour
{
    [SerializeField] private BatteryCustomizationUI batteryCustomizationUI;
    [SerializeField] private Text titleText;
    [SerializeField] private InputField assessmentNameInputField;
    [SerializeField] private Button newLocalAssessmentButton;
    [SerializeField] private Button newSharedAssessmentButton;
    [SerializeField] private GameObject optionList;
    [SerializeField] private Button applyButton;
    [SerializeField] private Button closeButton;

    private PropertyFieldRows editorRows;

    /// <summary>
    /// Found once by reflection: every concrete BatteryStageInfo subclass in its assembly with a
    /// public parameterless constructor, except the local and shared assessment stages. They are
    /// sorted by type name so the "New" buttons keep a stable order.
    /// </summary>
    private static readonly Type[] stageKinds = typeof(BatteryStageInfo).Assembly.GetTypes()
        .Where(x => !x.IsAbstract && typeof(BatteryStageInfo).IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null)
        .Where(x => x != typeof(LocalAssessmentStageInfo) && x != typeof(SharedAssessmentStageInfo))
        .OrderBy(x => x.Name)
        .ToArray();

    private void Awake()
    {
        // The local button passes true and the shared button false, each with the trimmed name, so
        // "  Hearing " is submitted as "Hearing".
        newLocalAssessmentButton.onClick.AddListener(() => Submit(new NewAssessmentStageInfo(assessmentNameInputField.text.Trim(), true)));
        newSharedAssessmentButton.onClick.AddListener(() => Submit(new NewAssessmentStageInfo(assessmentNameInputField.text.Trim(), false)));
        applyButton.onClick.AddListener(ApplyEdit);
        closeButton.onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void OpenAddSpecialPanel()
    {
        Open("Add Stage", false);
        assessmentNameInputField.text = "";

        int index = 1;
        // ToList takes a snapshot, so the loop does not enumerate the live stage list. Clone
        // labels count from 1, so the third stage becomes "Clone 3: " followed by its text.
        foreach (BatteryStageInfo stage in BatteryCustomizationUI.GetCurrentStageList().ToList())
        {
            AddOption($"Clone {index++}: {stage.DisplayText}", () => new CloneBatteryStageInfo(stage));
        }
        foreach (string name in AssessmentSerialization.GetAssessmentNames().OrderBy(x => x))
        {
            AddOption("Shared: " + name, () => new AddSharedAssessmentStageInfo(name, false));
            AddOption("Copy as Local: " + name, () => new AddSharedAssessmentStageInfo(name, true));
        }
        foreach (Type kind in stageKinds)
        {
            // The label drops "StageInfo" from the type name, so BreakStageInfo appears as "New
            // Break". CreateInstance relies on the parameterless constructor that the stageKinds
            // filter required.
            AddOption("New " + kind.Name.Replace("StageInfo", ""), () => (BatteryStageInfo)Activator.CreateInstance(kind));
        }
    }

    public void LoadBatteryStageUIInfo(BatteryStageUIInfo uiInfo)
    {
        Open("Edit " + uiInfo.StageInfo.DisplayText, true);
        editorRows = new PropertyFieldRows(optionList.transform, uiInfo.StageInfo);
    }

    /// <summary>
    /// Shows the name field and new-assessment buttons only when adding, and Apply only when
    /// editing. It always empties the option list first, so add and edit content never mix.
    /// </summary>
    private void Open(string title, bool editing)
    {
        gameObject.SetActive(true);
        titleText.text = title;
        assessmentNameInputField.gameObject.SetActive(!editing);
        newLocalAssessmentButton.gameObject.SetActive(!editing);
        newSharedAssessmentButton.gameObject.SetActive(!editing);
        applyButton.gameObject.SetActive(editing);
        PropertyFieldRows.ClearChildren(optionList.transform);
    }

    private void AddOption(string label, Func<BatteryStageInfo> request)
    {
        Button button = Scene.SceneBuilder.CreateButton(label, optionList.transform);
        // The factory runs on every click, so each click submits a newly built request.
        button.onClick.AddListener(() => Submit(request()));
    }

    private void Submit(BatteryStageInfo request)
    {
        // A refused request (e.g. a shared assessment name already taken) leaves the panel open
        // behind the dialog.
        if (batteryCustomizationUI.SubmitNewBatteryStage(request))
        {
            gameObject.SetActive(false);
        }
    }

    private void ApplyEdit()
    {
        // The close button hides the panel without this call, so only Apply writes the edited rows
        // back.
        editorRows.Apply();
        gameObject.SetActive(false);
        batteryCustomizationUI.RefreshStageInfo();
    }
}
