/*
 * Shows an instructions stage with a Continue button that advances the battery, or a lockdown
 * message with no button, so the panel offers no way forward.
 */
using RALNOFEN.Scripting;
using RALNOFEN.UI.Panels;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class InstructionsPanelUI : ModePanel
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text instructionsText;
    [SerializeField] private Button continueButton;

    private void Awake() => continueButton.onClick.AddListener(ContinuePressed);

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
        // Hiding the button first means a second click cannot advance the battery twice.
        continueButton.gameObject.SetActive(false);
        BatteryManager.AdvanceBatteryStage();
    }
}
