/*
 * The settings menu. Each of its three buttons pushes a window state onto the menu manager:
 * batteries pushes Manage, users pushes Title and reports pushes ViewReports.
 */
using RALNOFEN.UI.Panels;
using UnityEngine;
using UnityEngine.UI;

public class SettingsInnerPanel : ModePanel
{
    [SerializeField] private MenuManager menuManager;
    [SerializeField] private Button batteriesButton;
    [SerializeField] private Button usersButton;
    [SerializeField] private Button reportsButton;

    private void Awake()
    {
        batteriesButton.onClick.AddListener(() => menuManager.PushWindowState(MenuManager.WindowState.Manage));
        usersButton.onClick.AddListener(() => menuManager.PushWindowState(MenuManager.WindowState.Title));
        reportsButton.onClick.AddListener(() => menuManager.PushWindowState(MenuManager.WindowState.ViewReports));
    }
}
