/*
 * Edits a battery, which is an ordered list of stages, each shown as a clickable button in a
 * scroll area. batteryStageInfoList holds the stage order and selectedStageInfo holds the single
 * current selection; after each change UpdateSelection enables or disables the stage buttons and
 * fills or clears the info panel. New stages are created in the add-stage panel and come back
 * through SubmitNewBatteryStage. Saving tries an unforced save first; if a battery with that name
 * already exists, the battery is kept in tempBatteryInfo until the user confirms the overwrite.
 * Before editing or visualizing an assessment in another window, the selection is stashed, and
 * FocusAcquired restores it on return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALNOFEN.Parameters;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.UI.Panels;
using Stimuli;
using Serialization;

public class BatteryCustomizationUI : ModePanel
{
    #region Fields

    [Header("Engine References")]
    [SerializeField]
    private MenuManager menuManager;
    [SerializeField]
    private InfoPanelControl infoPanelControl;
    [SerializeField]
    private AddBatteryStagePanelControl addSpecialPanelControl;

    [Header("Battery Fields and Panels")]
    [SerializeField]
    private InputField batteryNameInputField;
    [SerializeField]
    private InputField batteryDescriptionInputField;

    [Header("Battery Stage Fields and Panels")]
    [SerializeField]
    private GameObject batteryStageScrollArea;

    [Header("Battery Stage Button")]
    [SerializeField]
    private Button moveUpButton;
    [SerializeField]
    private Button removeButton;
    [SerializeField]
    private Button moveDownButton;

    [SerializeField]
    private Button addSpecialButton;
    [SerializeField]
    private Button testStageButton;
    [SerializeField]
    private Button editStageButton;
    [SerializeField]
    private Button visualizeStageButton;

    [Header("Customize Battery Buttons")]
    [SerializeField]
    private Button saveButton;
    [SerializeField]
    private Button runButton;
    [SerializeField]
    private Button cancelButton;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject taskTextButton;

    /// <summary>
    /// The stage order of the battery. Index i matches sibling index i of the stage buttons in the
    /// scroll area, and MoveSelectedStage and UpdateSelection rely on this.
    /// </summary>
    private readonly List<BatteryStageUIInfo> batteryStageInfoList = new List<BatteryStageUIInfo>();
    /// <summary>
    /// The one highlighted stage, or null when none is selected. Every path that changes it ends in
    /// UpdateSelection, so the buttons stay in step with it.
    /// </summary>
    private BatteryStageUIInfo selectedStageInfo;
    /// <summary>
    /// Set just before this panel hands control to an assessment editor or visualizer.
    /// FocusAcquired reads it once and then clears it.
    /// </summary>
    private BatteryStageUIInfo stashedSelectedStageInfo;

    /// <summary>
    /// Points at GetCurrentStages right before the add-stage panel opens, so code outside this
    /// class can enumerate the current stages.
    /// </summary>
    public static Func<IEnumerable<BatteryStageInfo>> GetCurrentStageList;

    /// <summary>
    /// Holds the battery that is waiting for overwrite confirmation between SaveBattery and
    /// OverwriteQueryListener; RunBattery also overwrites it with the battery it runs.
    /// </summary>
    private BatteryInfo tempBatteryInfo;
    #endregion

    #region Unity Methods

    /// <summary>
    /// The move buttons share one method and differ only in the direction flag.
    /// </summary>
    private void Awake()
    {
        saveButton.onClick.AddListener(SaveBattery);

        runButton.onClick.AddListener(RunBattery);
        cancelButton.onClick.AddListener(CancelButtonClicked);

        testStageButton.onClick.AddListener(TestButtonClicked);
        editStageButton.onClick.AddListener(EditButtonClicked);
        visualizeStageButton.onClick.AddListener(VisualizeButtonClicked);

        removeButton.onClick.AddListener(RemoveSelectedAssessment);
        addSpecialButton.onClick.AddListener(AddBatteryStage);
        moveUpButton.onClick.AddListener(() => { MoveSelectedStage(true); });
        moveDownButton.onClick.AddListener(() => { MoveSelectedStage(false); });
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Clears any highlight, then restores the stashed stage only if it is still in the list.
    /// RefreshStageInfo runs whenever a stash existed, to update the stage's displayed name and the
    /// info panel; if the stage is gone, it just clears the panel.
    /// </summary>
    public override void FocusAcquired()
    {
        DeselectCurrent();

        selectedStageInfo = null;
        if (stashedSelectedStageInfo != null)
        {
            if (batteryStageInfoList.Contains(stashedSelectedStageInfo))
            {
                selectedStageInfo = stashedSelectedStageInfo;
                selectedStageInfo.SetButtonState(true);
            }
            stashedSelectedStageInfo = null;
            RefreshStageInfo();
        }

        UpdateSelection();
    }

    public override void FocusLost()
    {
    }

    /// <summary>
    /// Toggles the selection. With A selected, pressing A leaves nothing selected, and pressing B
    /// selects B. A null argument only clears the selection and returns without calling
    /// UpdateSelection.
    /// </summary>
    public void BatteryButtonPressed(BatteryStageUIInfo newSelectedStage)
    {
        if (newSelectedStage == null)
        {
            Debug.LogWarning("Likely unintentional use of null argument for BatteryButtonPressed");

            if (selectedStageInfo != null)
            {
                selectedStageInfo.SetButtonState(false);
                selectedStageInfo = null;
            }
            return;
        }

        // Select One
        if (selectedStageInfo == null)
        {
            selectedStageInfo = newSelectedStage;
            selectedStageInfo.SetButtonState(true);
        }

        // Deselect One and maybe Select New
        else
        {
            selectedStageInfo.SetButtonState(false);

            // Deselect
            if (selectedStageInfo == newSelectedStage)
            {
                selectedStageInfo = null;
            }

            // New Stage
            else
            {
                selectedStageInfo = newSelectedStage;
                selectedStageInfo.SetButtonState(true);
            }
        }
        UpdateSelection();
    }

    public void FillBatteryStages(List<BatteryStageInfo> newBatteryStageInfoList)
    {
        // Clear Current
        foreach (BatteryStageUIInfo info in batteryStageInfoList.ToArray())
        {
            RemoveBatteryStage(info);
        }

        // Add New
        if (newBatteryStageInfoList != null)
        {
            foreach (BatteryStageInfo info in newBatteryStageInfoList)
            {
                AddUIInfo(new BatteryStageUIInfo(info));
            }
        }

        // Adjust Sibling Indicies
        for (int i = 0; i < batteryStageInfoList.Count; i++)
        {
            batteryStageInfoList[i].SetButtonPosition(i);
        }
    }

    /// <summary>
    /// Appends the stage to the end of the list and adds its button, unselected, to the scroll
    /// area.
    /// </summary>
    public void AddUIInfo(BatteryStageUIInfo newUIInfo)
    {
        batteryStageInfoList.Add(newUIInfo);
        newUIInfo.AddToUI(batteryStageScrollArea, this, taskTextButton);
    }

    /// <summary>
    /// Like the display part of UpdateSelection, but it also re-reads the selected stage's name; it
    /// leaves button interactability unchanged.
    /// </summary>
    public void RefreshStageInfo()
    {
        if (selectedStageInfo != null)
        {
            selectedStageInfo.SetProperScrollPosition();
            selectedStageInfo.RefreshName();
            infoPanelControl.ShowBatteryStage(selectedStageInfo.StageInfo);
        }
        else
        {
            infoPanelControl.ClearPanel();
        }
    }

    /// <summary>
    /// Converts request-type stages into concrete stages; any other stage type is added as given.
    /// It returns false, and adds nothing, only when a new shared assessment fails to save. On
    /// success the stage is appended at the end and selected.
    /// </summary>
    public bool SubmitNewBatteryStage(BatteryStageInfo newStageInfo)
    {
        switch (newStageInfo)
        {
            // Clones
            case CloneBatteryStageInfo cloneStageInfo:
                newStageInfo = cloneStageInfo.GetBatteryStageInfo();
                break;

            // Shared Battery Assessments
            case AddSharedAssessmentStageInfo sharedAssessmentSubmit:
                // A local stage is built from the assessment's Clone(). A shared stage refers to
                // the assessment by name only.
                if (sharedAssessmentSubmit.CopyAsLocal)
                {
                    newStageInfo = new LocalAssessmentStageInfo(sharedAssessmentSubmit.GetAssessment().Clone());
                }
                else
                {
                    newStageInfo = new SharedAssessmentStageInfo(sharedAssessmentSubmit.AssessmentName);
                }
                break;

            // New Assessments
            case NewAssessmentStageInfo newAssessmentInfo:
                AssessmentInfo newAssessment = new AssessmentInfo()
                {
                    Name = newAssessmentInfo.AssessmentName
                };
                // The group is built before the local/shared split; the local stage holds
                // newAssessment and the shared branch saves it.
                newAssessment.BuildPartialPropertyGroup();

                if (newAssessmentInfo.AddAsLocal)
                {
                    newStageInfo = new LocalAssessmentStageInfo(newAssessment);
                }
                else
                {
                    // The save is not forced, so an existing shared assessment with this name,
                    // locked or not, cancels the whole submission and shows a message.
                    SaveDataResult result = AssessmentSerialization.AddSharedAssessment(newAssessment, false);
                    switch (result)
                    {
                        case SaveDataResult.SavedNew:
                            newStageInfo = new SharedAssessmentStageInfo(newAssessmentInfo.AssessmentName);
                            break;

                        case SaveDataResult.OverwriteLocked:
                            ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay,
                                "Assessment Creation Failed",
                                "Standard Shared Assessment already exists with name " + newAssessmentInfo.AssessmentName + ".", null);
                            return false;

                        case SaveDataResult.OverwriteQuery:
                            ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay,
                                "Assessment Creation Failed",
                                "Shared assessment already exists with name " + newAssessmentInfo.AssessmentName + ".", null);
                            return false;

                        default:
                            ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay,
                                "Assessment Creation Failed",
                                "Unable to save with name " + newAssessmentInfo.AssessmentName + ".  Result: " + result + ".", null);
                            Debug.LogError("Unable to save with name " + newAssessmentInfo.AssessmentName + ".  Result: " + result);
                            return false;
                    }
                }
                break;
        }

        // Finish UI Work
        BatteryStageUIInfo uiInfo = new BatteryStageUIInfo(newStageInfo);
        AddUIInfo(uiInfo);
        ExternalHighlightStage(uiInfo);
        return true;
    }
    #endregion

    #region "Private" Methods

    /// <summary>
    /// Clears the selection first if it points at this stage, so selectedStageInfo never refers to
    /// a destroyed button.
    /// </summary>
    private void RemoveBatteryStage(BatteryStageUIInfo info)
    {
        if (!batteryStageInfoList.Contains(info))
        {
            Debug.LogError("Tried to remove assessment that wasn't present: " + info.StageInfo.DisplayText);
            return;
        }

        // Check Dependencies
        if (info == selectedStageInfo)
        {
            selectedStageInfo = null;
            UpdateSelection();
        }

        info.DestroyButton();
        batteryStageInfoList.Remove(info);
    }

    /// <summary>
    /// Select is lazy, so each enumeration shows the list as it is at that moment, not as it was
    /// when the delegate was handed out.
    /// </summary>
    private IEnumerable<BatteryStageInfo> GetCurrentStages()
    {
        return batteryStageInfoList.Select(x => x.StageInfo);
    }

    private void AddBatteryStage()
    {
        GetCurrentStageList = GetCurrentStages;
        addSpecialPanelControl.OpenAddSpecialPanel();
    }

    /// <summary>
    /// Does nothing when no stage is selected. After a removal, no neighbouring stage gets
    /// selected.
    /// </summary>
    public void RemoveSelectedAssessment()
    {
        if (selectedStageInfo != null)
        {
            selectedStageInfo.DestroyButton();
            batteryStageInfoList.Remove(selectedStageInfo);
            selectedStageInfo = null;
            UpdateSelection();
        }
    }

    /// <summary>
    /// Swaps the selected stage with its neighbour in both the button order and the list. For
    /// example, with [A,B,C] and B moving up: index 1, adjIndex 0, B's button goes to sibling 0,
    /// and the list becomes [B,A,C]. The edge check stops A moving up and C moving down.
    /// </summary>
    private void MoveSelectedStage(bool up)
    {
        if (selectedStageInfo == null) return;
        int index = batteryStageInfoList.IndexOf(selectedStageInfo);
        if (index == (up ? 0 : batteryStageInfoList.Count - 1))	// at top/bottom 
            return;
        int adjIndex = index + (up ? -1 : 1);
        selectedStageInfo.AdjustButtonPosition(up ? -1 : 1);

        // Modify List (first set used as temporary var)
        batteryStageInfoList[index] = batteryStageInfoList[adjIndex];
        batteryStageInfoList[adjIndex] = selectedStageInfo;
        Canvas.ForceUpdateCanvases(); // hooray for LayoutGroups not doing well with reordering
        UpdateSelection();
    }

    /// <summary>
    /// A blank name becomes "tempTest" so the battery can run without being saved. The description
    /// is passed through untrimmed.
    /// </summary>
    public void RunBattery()
    {
        string name = batteryNameInputField.text.Trim();
        if (name == "")
        {
            name = "tempTest";
        }
        tempBatteryInfo = new BatteryInfo(name, batteryDescriptionInputField.text, batteryStageInfoList.Select(x => x.StageInfo));
        BatteryManager.RunBattery(tempBatteryInfo, menuManager);
    }

    /// <summary>
    /// Move-button example with 3 stages: if index 2 is selected, up is enabled and down is
    /// disabled; with a single stage, both are disabled. Test and visualize depend on the stage's
    /// own flags and fall back to false when nothing is selected.
    /// </summary>
    public void UpdateSelection()
    {
        bool selectedNonNull = (selectedStageInfo != null);

        // Root Stage Button State
        removeButton.interactable = selectedNonNull;

        int index = selectedNonNull ? batteryStageInfoList.IndexOf(selectedStageInfo) : -1;
        moveUpButton.interactable = (selectedNonNull && index != 0);
        moveDownButton.interactable = (selectedNonNull && index != batteryStageInfoList.Count - 1);

        if (selectedStageInfo != null)
        {
            selectedStageInfo.SetProperScrollPosition();
            infoPanelControl.ShowBatteryStage(selectedStageInfo.StageInfo);
        }
        else
        {
            infoPanelControl.ClearPanel();
        }

        testStageButton.interactable = (selectedStageInfo?.StageInfo?.IsTestable ?? false);
        visualizeStageButton.interactable = (selectedStageInfo?.StageInfo?.IsVisualizable ?? false);
        editStageButton.interactable = selectedNonNull;
    }

    /// <summary>
    /// Calls UpdateSelection only when something was selected; otherwise it changes nothing.
    /// </summary>
    public void DeselectCurrent()
    {
        if (selectedStageInfo != null)
        {
            selectedStageInfo.SetButtonState(false);
            selectedStageInfo = null;
            UpdateSelection();
        }
    }

    /// <summary>
    /// Selects a given stage without toggling it off. BatteryButtonPressed is skipped when the
    /// stage is already selected, because pressing a selected stage deselects it.
    /// </summary>
    public void ExternalHighlightStage(BatteryStageUIInfo info)
    {
        if (info == null)
        {
            DeselectCurrent();
            return;
        }

        if (batteryStageInfoList.Contains(info))
        {
            // Updates the layout so that newly added buttons have their positions before
            // SetProperScrollPosition reads them.
            Canvas.ForceUpdateCanvases();
            if (selectedStageInfo != info)
            {
                BatteryButtonPressed(info); //selects
            }
        }
        else
        {
            Debug.LogError(string.Format("Tried to highlight non-existing BatteryStageUIInfo: {0}", info));
            DeselectCurrent();
        }
    }

    /// <summary>
    /// Loads the named battery's stages, name and description. A null or empty name, or a name for
    /// which GetBattery returns null, clears all three instead.
    /// </summary>
    public void FillSelectedBattery(string batteryName)
    {
        // Check null/whitespace
        if (!(string.IsNullOrEmpty(batteryName)))
        {
            BatteryInfo batteryInfo;
            if ((batteryInfo = BatterySerialization.GetBattery(batteryName)) != null)
            {
                FillBatteryStages(batteryInfo.GetStagesListDeepClone());
                batteryNameInputField.text = batteryInfo.Name;
                batteryDescriptionInputField.text = batteryInfo.Description;
                return;
            }
        }

        // Fallback
        FillBatteryStages(null);
        batteryNameInputField.text = "";
        batteryDescriptionInputField.text = "";
    }

    /// <summary>
    /// Rejects a name that is empty or only whitespace and puts focus back on the name field.
    /// OverwriteLocked and OverwriteQuery both store the battery and ask for confirmation; the
    /// answer is handled in OverwriteQueryListener.
    /// </summary>
    private void SaveBattery()
    {
        if (string.IsNullOrWhiteSpace(batteryNameInputField.text))
        {
            ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay, "Invalid Name",
                "You must enter a name for the battery before you can save it.",
                _ =>
                {
                    batteryNameInputField.ActivateInputField();
                    batteryNameInputField.Select();
                });
            return;
        }

        // Serialize Battery
        BatteryInfo batteryInfo = SerializeCurrentBattery();

        // Save
        SaveDataResult result = BatterySerialization.AddBattery(batteryInfo, false);
        switch (result)
        {
            case SaveDataResult.SavedNew:
                ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay, "Battery Saved", "Your battery has been successfully saved.");
                break;

            case SaveDataResult.Overwritten:
                ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay, "Battery Saved", "Your battery has been successfully overwritten.");
                break;

            case SaveDataResult.OverwriteLocked:
                // Standard battery, user must know
                tempBatteryInfo = batteryInfo;
                ModalDialog.ShowCustomSimpleModal("Overwrite Standard Battery?",
                    $"Are you sure you want to overwrite the Standard Battery named \"{batteryNameInputField.text.Trim()}\"? This may change the behavior of some of the downloaded standard batteries.",
                    "Overwrite", "Cancel", null, OverwriteQueryListener);
                break;

            case SaveDataResult.OverwriteQuery:
                // Custom battery, check user wants to overwrite
                tempBatteryInfo = batteryInfo;
                ModalDialog.ShowCustomSimpleModal("Overwrite Battery?",
                    $"Are you sure you want to overwrite the Battery named \"{batteryNameInputField.text.Trim()}\"?",
                    "Overwrite", "Cancel", null, OverwriteQueryListener);
                break;

            default:
                Debug.LogError($"Unexpected SaveDataResult: {result}");
                break;
        }
    }

    /// <summary>
    /// On confirm, the save is retried with the force flag, the result is shown, and the stored
    /// battery is released. On cancel, the stored battery stays until the next save or run replaces
    /// it.
    /// </summary>
    private void OverwriteQueryListener(ModalDialog.Response response)
    {
        switch (response)
        {
            case ModalDialog.Response.PrimaryButton:
                // Overwrite, forcing the overwrite of a standard battery
                ShowOverwriteAttemptResult(BatterySerialization.AddBattery(tempBatteryInfo, true));
                break;

            case ModalDialog.Response.SecondaryButton:
                // Go back to the Save Name field
                batteryNameInputField.ActivateInputField();
                batteryNameInputField.Select();
                // Selects the whole name so the user can type a replacement at once.
                batteryNameInputField.selectionAnchorPosition = 0;
                batteryNameInputField.selectionFocusPosition = batteryNameInputField.text.Length;
                return;

            default:
                Debug.LogError($"Unrecognized Response: {response}");
                return;
        }
        tempBatteryInfo = null;
    }

    /// <summary>
    /// Reports the result of the forced save. OverwriteLocked here means even the forced save
    /// refused the name.
    /// </summary>
    private void ShowOverwriteAttemptResult(SaveDataResult saveResult)
    {
        switch (saveResult)
        {
            case SaveDataResult.SavedNew:
                ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay, "Battery Saved", "Your battery has been successfully saved.");
                break;

            case SaveDataResult.Overwritten:
                ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay, "Battery Saved", "Your battery has been successfully overwritten.");
                break;

            case SaveDataResult.OverwriteLocked:
                ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay, "Invalid Name", $"You cannot overwrite the battery named \"{batteryNameInputField.text.Trim()}\" because it is a Standard Battery.");
                break;

            case SaveDataResult.None:
                // Do nothing, user cancelled
                break;

            default:
                Debug.LogError($"Unrecognized SaveDataResult: {saveResult}");
                break;
        }
    }

    /// <summary>
    /// Trims the name and description. SaveBattery and CancelButtonClicked's unsaved-changes check
    /// both build the battery the same way.
    /// </summary>
    private BatteryInfo SerializeCurrentBattery()
    {
        return new BatteryInfo(batteryNameInputField.text.Trim(),
            batteryDescriptionInputField.text.Trim(), batteryStageInfoList.Select(x => x.StageInfo));
    }

    #endregion

    #region Event Callbacks

    /// <summary>
    /// Assumes a selection exists. The button can only be clicked when UpdateSelection found the
    /// selected stage testable.
    /// </summary>
    private void TestButtonClicked()
    {
        BatteryManager.RunTestBatteryStage(selectedStageInfo.StageInfo, menuManager);
    }

    /// <summary>
    /// Stages with the standard editor are edited in the add-stage panel. Assessments open in a
    /// separate editor window, so the selection is stashed first. A shared assessment that can't be
    /// loaded opens as a new, empty assessment under the same name.
    /// </summary>
    private void EditButtonClicked()
    {
        if (selectedStageInfo.StageInfo.UsesStandardEditor)
        {
            addSpecialPanelControl.LoadBatteryStageUIInfo(selectedStageInfo);
        }
        else if (selectedStageInfo.StageInfo is LocalAssessmentStageInfo localAssessment)
        {
            stashedSelectedStageInfo = selectedStageInfo;
            menuManager.PushLocalAssessmentToEditor(localAssessment);
        }
        else if (selectedStageInfo.StageInfo is SharedAssessmentStageInfo sharedAssessment)
        {
            stashedSelectedStageInfo = selectedStageInfo;
            if (sharedAssessment.GetAssessment() == null)
            {
                menuManager.PushSharedAssessmentToEditor(new AssessmentInfo { Name = sharedAssessment.AssessmentName });
            }
            else
            {
                menuManager.PushSharedAssessmentToEditor(sharedAssessment.GetAssessment());
            }
        }
        else
        {
            Debug.LogError($"Unexpected BatteryStageType: {selectedStageInfo.StageInfo}");
        }
    }

    /// <summary>
    /// The selection is stashed only when control actually leaves for the visualizer. A missing
    /// shared assessment only shows a message.
    /// </summary>
    private void VisualizeButtonClicked()
    {
        switch (selectedStageInfo.StageInfo)
        {
            case LocalAssessmentStageInfo localAssessment:
                stashedSelectedStageInfo = selectedStageInfo;
                BatteryManager.VisualizeAssessment(localAssessment.AssessmentInfo, menuManager);
                break;

            case SharedAssessmentStageInfo sharedAssessment:
                if (sharedAssessment.GetAssessment() == null)
                {
                    ModalDialog.ShowSimpleModal(ModalDialog.Mode.Okay, "Assessment Missing",
                        "This shared assessment cannot be found.");
                }
                else
                {
                    stashedSelectedStageInfo = selectedStageInfo;
                    BatteryManager.VisualizeAssessment(sharedAssessment.GetAssessment(), menuManager);
                }
                break;

            default:
                {
                    Debug.LogError($"Unexpected BatteryStageType: {selectedStageInfo.StageInfo}");
                    break;
                }
        }
    }

    /// <summary>
    /// Choosing Yes saves but stays in this panel, so the save dialogs can show. Choosing No leaves
    /// without saving. Any other response throws.
    /// </summary>
    private void CancelButtonClicked()
    {
        // Check for saving
        if (BatterySerialization.HasUnsavedChanges(SerializeCurrentBattery()))
        {
            // Has changes, check for save
            ModalDialog.ShowSimpleModal(ModalDialog.Mode.YesNo, "Unsaved Changes",
                "This battery appears to have unsaved changes.  Would you like to save before leaving the editor?",
                response =>
                {
                    switch (response)
                    {
                        case ModalDialog.Response.PrimaryButton:
                            SaveBattery();
                            break;
                        case ModalDialog.Response.SecondaryButton:
                            menuManager.PopWindowState();
                            break;
                        default:
                            throw new ArgumentException($"Unexpected response: {response}");
                    }
                });
        }
        else
        {
            // No changes, leave
            menuManager.PopWindowState();
        }
    }

    #endregion
}
