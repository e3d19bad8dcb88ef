/*
 * Declares a panel with no behaviour of its own beyond ModePanel.
 */
using RALNOFEN.UI.Panels;

public class QCCQTaskEngine : ModePanel
{
}
