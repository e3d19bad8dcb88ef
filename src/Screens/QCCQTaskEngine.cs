using RALNOFEN.UI.Panels;

/// <summary>
/// Panel of the QCCQ task, which MenuManager holds but never starts.
/// </summary>
public class QCCQTaskEngine : ModePanel
{
}
