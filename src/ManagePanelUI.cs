/*
 * Lists saved batteries by name, rebuilt in sorted order each time the panel gains focus. It opens
 * the chosen battery in the battery editor, or a new one with an empty name.
 */
using System.Linq;
using RALNOFEN.UI.Panels;
using Serialization;
using UnityEngine;
using UnityEngine.UI;

public class ManagePanelUI : ModePanel
{
    [SerializeField] private MenuManager menuManager;
    [SerializeField] private GameObject batteryList;
    [SerializeField] private Button newBatteryButton;
    [SerializeField] private Button backButton;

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
            // Each foreach iteration has its own batteryName, so every button opens its own
            // battery.
            button.onClick.AddListener(() => menuManager.PushBatteryToEditor(batteryName));
        }
    }
}
