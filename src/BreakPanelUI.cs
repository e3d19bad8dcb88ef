/*
 * Runs a timed break stage. Begin sets the text, the end time and the skip button, and Update
 * refreshes the countdown every frame while the break runs. When time is up, the break either ends
 * by itself or offers a Continue button. Ending always goes through EndBreak, which advances the
 * battery once.
 */
using System;
using RALNOFEN.Scripting;
using RALNOFEN.UI.Panels;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class BreakPanelUI : ModePanel
{
    [SerializeField] private Text breakText;
    [SerializeField] private Text timerText;
    [SerializeField] private Button continueButton;

    private float endTime;
    private bool automaticallyEnd;
    private bool running;

    private void Awake() => continueButton.onClick.AddListener(EndBreak);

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
        // Time.time is in seconds, so endTime is an absolute game time that the countdown compares
        // against.
        endTime = Time.time + (float)durationSeconds;
        this.automaticallyEnd = automaticallyEnd;
        running = true;

        continueButton.gameObject.SetActive(allowSkip);
        continueButton.GetComponentInChildren<Text>().text = "Skip";
        // Runs the check at once: with a zero duration the break ends, or shows Continue, before
        // the first frame.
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
        // Rounded up, so 4.2 seconds left shows "5 s", and the countdown leaves the loop only once
        // the time is fully spent.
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
            // The button appears here even when skipping was not allowed.
            continueButton.gameObject.SetActive(true);
            continueButton.GetComponentInChildren<Text>().text = "Continue";
        }
    }

    private void EndBreak()
    {
        if (!running)
        {
            // Keeps the button and the automatic end from both advancing the battery.
            return;
        }
        running = false;
        continueButton.gameObject.SetActive(false);
        BatteryManager.AdvanceBatteryStage();
    }
}
