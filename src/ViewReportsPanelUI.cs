/*
 * Lists every file under the app's Logs folder, searching subfolders too. The list is shown as
 * sorted paths relative to that folder and is rebuilt each time the panel gains focus.
 */
using System.IO;
using System.Linq;
using RALNOFEN.UI.Panels;
using UnityEngine;
using UnityEngine.UI;

public class ViewReportsPanelUI : ModePanel
{
    [SerializeField] private MenuManager menuManager;
    [SerializeField] private Text reportsText;
    [SerializeField] private Button backButton;

    private void Awake() => backButton.onClick.AddListener(menuManager.PopWindowState);

    public override void FocusAcquired()
    {
        string logs = Path.Combine(Application.persistentDataPath, "Logs");
        // A missing Logs folder counts as empty and shows "No reports".
        string[] files = Directory.Exists(logs) ? Directory.GetFiles(logs, "*", SearchOption.AllDirectories) : new string[0];
        reportsText.text = files.Length == 0 ? "No reports" :
            string.Join("\n", files.Select(x => Path.GetRelativePath(logs, x)).OrderBy(x => x));
    }
}
