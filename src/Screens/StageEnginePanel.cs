using System;
using System.Collections.Generic;
using LightJson;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.UI.Panels;
using RALNOFEN.Users;
using RALNOFEN.Utility;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the stage panels share: the stage and script context they run with, the confirmed quit,
/// and the end of a stage, which is logged, saved and followed by the next stage on the next frame.
/// </summary>
public abstract class StageEnginePanel : ModePanel
{
    [SerializeField] private Button quitButton = null;

    private BatteryStageInfo stageInfo;
    private GlobalRuntimeContext scriptContext;
    private double taskStartTime;
    private JsonObject result;

    /// <summary>
    /// True from the stage's start until it ends or is quit.
    /// </summary>
    protected bool Running { get; private set; }

    protected virtual void Awake()
    {
        quitButton.onClick.AddListener(QuitPressed);
    }

    protected void BeginStage(BatteryStageInfo stageInfo, GlobalRuntimeContext scriptContext)
    {
        this.stageInfo = stageInfo;
        this.scriptContext = scriptContext;
        taskStartTime = Epoch.Time;
        result = null;
        Running = true;
    }

    protected void SetOutput(string name, object value)
    {
        if (scriptContext != null && !string.IsNullOrEmpty(name))
        {
            scriptContext.SetValue(name, value);
        }
    }

    /// <summary>
    /// Ends the stage with the data to log. The log and the next stage wait for LateUpdate, so a
    /// button handler never runs on into the next stage.
    /// </summary>
    protected void FinishStage(JsonObject data)
    {
        if (Running)
        {
            Running = false;
            result = data;
        }
    }

    private void LateUpdate()
    {
        if (result == null)
        {
            return;
        }

        JsonObject data = result;
        result = null;
        data["StageInfo"] = PropertyGroups.Serialize(stageInfo);
        LogManager.LogStage(stageInfo.GetType().Name.Replace("StageInfo", ""), taskStartTime, data);
        PlayerData.Save();
        BatteryManager.AdvanceBatteryStage();
    }

    private void QuitPressed()
    {
        ModalDialog.ShowSimpleModal(ModalDialog.Mode.YesNo, "Confirm Quit",
            "Are you sure you want to quit the current battery?",
            response =>
            {
                if (response == ModalDialog.Response.Yes && Running)
                {
                    Running = false;
                    PlayerData.Save();
                    BatteryManager.AbortBattery();
                }
            });
    }

    protected static void ListenAll(Button[] buttons, Action<int> clicked)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            int index = i;
            buttons[i].onClick.AddListener(() => clicked(index));
        }
    }

    /// <summary>
    /// Shows the first buttons with the labels, hides the rest.
    /// </summary>
    protected static void ShowButtons(Button[] buttons, IList<string> labels)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(i < labels.Count);
            if (i < labels.Count)
            {
                SetLabel(buttons[i], labels[i]);
            }
        }
    }

    protected static void SetLabel(Button button, string label)
    {
        button.GetComponentInChildren<Text>(true).text = label;
    }
}
