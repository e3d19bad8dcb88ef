using RALNOFEN.Scripting;
using RALNOFEN.UI.Panels;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an instructions stage until Continue, or the lockdown message with nothing to continue.
/// </summary>
public class InstructionsPanelUI : ModePanel
{
    [SerializeField] private Text titleText = null;
    [SerializeField] private Text instructionsText = null;
    [SerializeField] private Button continueButton = null;

    private void Awake()
    {
        continueButton.onClick.AddListener(ContinuePressed);
    }

    public void ShowInstructions(InstructionsStageInfo instructionsStageInfo, GlobalRuntimeContext scriptContext)
    {
        titleText.text = instructionsStageInfo.Title;
        instructionsText.text = instructionsStageInfo.Instructions;
        continueButton.gameObject.SetActive(true);
    }

    public void ShowLockdown(string title, string message)
    {
        titleText.text = title;
        instructionsText.text = message;
        continueButton.gameObject.SetActive(false);
    }

    private void ContinuePressed()
    {
        // Hidden at once, so a second press cannot advance twice.
        continueButton.gameObject.SetActive(false);
        BatteryManager.AdvanceBatteryStage();
    }
}
