/*
 * Shows the selected battery stage's display text as a title, with its property description below
 * it and trailing whitespace trimmed; ClearPanel blanks both.
 */
using RALNOFEN.Parameters;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelControl : MonoBehaviour
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text detailsText;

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
