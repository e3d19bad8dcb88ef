using RALNOFEN.Parameters;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the battery editor's selected stage: its label and every value it holds.
/// </summary>
public class InfoPanelControl : MonoBehaviour
{
    [SerializeField] private Text titleText = null;
    [SerializeField] private Text detailsText = null;

    public void ShowBatteryStage(BatteryStageInfo stage)
    {
        titleText.text = stage.DisplayText;
        detailsText.text = PropertyGroups.Describe(stage).TrimEnd();
    }

    public void ClearPanel()
    {
        titleText.text = "";
        detailsText.text = "";
    }
}
