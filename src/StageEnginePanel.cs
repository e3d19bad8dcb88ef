/*
 * Base for stage panels that collect answers. BeginStage starts a stage, SetOutput writes script
 * variables, and FinishStage hands over the stage's result. The next LateUpdate logs that result,
 * saves the player data and advances the battery, once per stage. The quit button, after
 * confirmation, saves and aborts the battery instead.
 */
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

public abstract class StageEnginePanel : ModePanel
{
    [SerializeField] private Button quitButton;

    /// <summary>
    /// One generator shared by every panel of every derived type.
    /// </summary>
    protected static readonly System.Random random = new System.Random();

    private BatteryStageInfo stageInfo;
    private GlobalRuntimeContext scriptContext;
    private double taskStartTime;
    private JsonObject result;

    protected bool Running { get; private set; }

    protected virtual void Awake() => quitButton.onClick.AddListener(QuitPressed);

    protected void BeginStage(BatteryStageInfo stageInfo, GlobalRuntimeContext scriptContext)
    {
        this.stageInfo = stageInfo;
        this.scriptContext = scriptContext;
        taskStartTime = Epoch.Time;
        // Drops any result left unprocessed from a previous stage.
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

    protected void FinishStage(JsonObject data)
    {
        // Only the first call of a running stage counts; later calls are ignored.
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
        // Cleared before advancing, so the stage is logged and advanced only once even if a new
        // stage begins during AdvanceBatteryStage.
        result = null;
        data["StageInfo"] = PropertyGroups.Serialize(stageInfo);
        // The log kind is the type name without "StageInfo", so SurveyStageInfo is logged as
        // Survey.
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
                // A stage that finished while the dialog was open is not aborted.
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
            // Copied so that each listener reports its own button's index instead of the loop's
            // final value.
            int index = i;
            buttons[i].onClick.AddListener(() => clicked(index));
        }
    }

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

    /// <summary>
    /// Passing true includes inactive children, so the label is found even while its text object is
    /// inactive.
    /// </summary>
    protected static void SetLabel(Button button, string label) => button.GetComponentInChildren<Text>(true).text = label;
}
