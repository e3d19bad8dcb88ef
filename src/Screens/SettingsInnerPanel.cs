using RALNOFEN.UI.Panels;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start panel: leads to the batteries, the users and the reports.
/// </summary>
public class SettingsInnerPanel : ModePanel
{
    [SerializeField] private MenuManager menuManager = null;
    [SerializeField] private Button batteriesButton = null;
    [SerializeField] private Button usersButton = null;
    [SerializeField] private Button reportsButton = null;

    private void Awake()
    {
        batteriesButton.onClick.AddListener(() => menuManager.PushWindowState(MenuManager.WindowState.Manage));
        usersButton.onClick.AddListener(() => menuManager.PushWindowState(MenuManager.WindowState.Title));
        reportsButton.onClick.AddListener(() => menuManager.PushWindowState(MenuManager.WindowState.ViewReports));
    }
}
