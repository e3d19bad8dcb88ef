using System;
using RALNOFEN.Scripting;
using RALNOFEN.UI.Panels;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A timed pause between stages. The countdown runs on Time.time; when it ends the break either
/// ends by itself or offers Continue. With allowSkip, the same button offers Skip from the start.
/// </summary>
public class BreakPanelUI : ModePanel
{
    [SerializeField] private Text breakText = null;
    [SerializeField] private Text timerText = null;
    [SerializeField] private Button continueButton = null;

    private float endTime = 0f;
    private bool automaticallyEnd = false;
    private bool running = false;

    private void Awake()
    {
        continueButton.onClick.AddListener(EndBreak);
    }

    public void StartBreak(BreakStageInfo breakStageInfo, GlobalRuntimeContext scriptContext)
    {
        Begin(breakStageInfo.BreakText, breakStageInfo.Duration, breakStageInfo.AutomaticallyEnd, breakStageInfo.AllowSkip);
    }

    public void StartBreak(string text, int durationSeconds, bool automaticallyEnd, bool allowSkip, GlobalRuntimeContext scriptContext)
    {
        Begin(text, durationSeconds, automaticallyEnd, allowSkip);
    }

    private void Begin(string text, double durationSeconds, bool automaticallyEnd, bool allowSkip)
    {
        breakText.text = text;
        endTime = Time.time + (float)durationSeconds;
        this.automaticallyEnd = automaticallyEnd;
        running = true;

        continueButton.gameObject.SetActive(allowSkip);
        continueButton.GetComponentInChildren<Text>().text = "Skip";
        UpdateTimer();
    }

    private void Update()
    {
        if (running)
        {
            UpdateTimer();
        }
    }

    private void UpdateTimer()
    {
        double remaining = Math.Ceiling(endTime - Time.time);
        if (remaining > 0)
        {
            timerText.text = $"{remaining} s";
            return;
        }

        timerText.text = "";
        if (automaticallyEnd)
        {
            EndBreak();
        }
        else
        {
            continueButton.gameObject.SetActive(true);
            continueButton.GetComponentInChildren<Text>().text = "Continue";
        }
    }

    private void EndBreak()
    {
        // The flag keeps a second press or a late frame from advancing twice.
        if (!running)
        {
            return;
        }
        running = false;
        continueButton.gameObject.SetActive(false);
        BatteryManager.AdvanceBatteryStage();
    }
}
