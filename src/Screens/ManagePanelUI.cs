using System.Linq;
using RALNOFEN.UI.Panels;
using Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the stored batteries; each opens in the battery editor, as does a new empty one.
/// </summary>
public class ManagePanelUI : ModePanel
{
    [SerializeField] private MenuManager menuManager = null;
    [SerializeField] private GameObject batteryList = null;
    [SerializeField] private Button newBatteryButton = null;
    [SerializeField] private Button backButton = null;

    private void Awake()
    {
        newBatteryButton.onClick.AddListener(() => menuManager.PushBatteryToEditor(""));
        backButton.onClick.AddListener(menuManager.PopWindowState);
    }

    public override void FocusAcquired()
    {
        PropertyFieldRows.ClearChildren(batteryList.transform);
        foreach (string batteryName in BatterySerialization.GetBatteryNames().OrderBy(x => x))
        {
            Button button = Scene.SceneBuilder.CreateButton(batteryName, batteryList.transform);
            button.onClick.AddListener(() => menuManager.PushBatteryToEditor(batteryName));
        }
    }
}
