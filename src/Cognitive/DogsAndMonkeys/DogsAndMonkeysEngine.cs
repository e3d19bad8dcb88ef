/*
 * Runs a tap or no-tap test. A shuffled mix of dog and monkey trials is shown one at a time, and
 * the player should tap for a dog and hold back for a monkey. Update alternates between a blank
 * gap of InterTrialInterval seconds and a stimulus shown for the response window. A tap ends the
 * round early, and a timeout ends it as no tap. The score counts correct rounds and is set as the
 * output when all trials are done.
 */
using System.Collections.Generic;
using System.Linq;
using LightJson;
using RALNOFEN.Scripting;
using RALNOFEN.Utility;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

namespace Cognitive.DogsAndMonkeys
{
    public class DogsAndMonkeysEngine : StageEnginePanel
    {
        private const float InterTrialInterval = 0.5f;

        [SerializeField] private Text instructionsText;
        [SerializeField] private Text stimulusText;
        [SerializeField] private Button tapButton;

        private DogsAndMonkeysStageInfo stage;
        private List<bool> monkeyRounds;
        private int round;
        private bool showing;
        private float nextTime;
        private double shownTime;
        private int score;
        private JsonArray responses;

        protected override void Awake()
        {
            base.Awake();
            tapButton.onClick.AddListener(() => EndRound(true));
        }

        public void PrepareAssessment(DogsAndMonkeysStageInfo dogsAndMonkeysStageInfo, GlobalRuntimeContext scriptContext)
        {
            BeginStage(dogsAndMonkeysStageInfo, scriptContext);
            stage = dogsAndMonkeysStageInfo;
            // Capped at the trial count. Example: 12 trials with 5 monkeys gives 5 true and 7
            // false entries before shuffling.
            int monkeys = System.Math.Min(stage.MonkeyTrials, stage.Trials);
            monkeyRounds = Enumerable.Range(0, stage.Trials).Select(x => x < monkeys).OrderBy(x => random.Next()).ToList();
            round = -1;
            showing = false;
            // The first stimulus appears after one blank gap.
            nextTime = Time.time + InterTrialInterval;
            score = 0;
            responses = new JsonArray();

            instructionsText.text = "Tap when you see a dog. Do not tap when you see a monkey.";
            stimulusText.text = "";
        }

        private void Update()
        {
            if (!Running || Time.time < nextTime)
            {
                return;
            }

            // Time running out while a stimulus is shown counts as no tap.
            if (showing)
            {
                EndRound(false);
            }
            else
            {
                NextRound();
            }
        }

        private void NextRound()
        {
            round++;
            if (round >= monkeyRounds.Count)
            {
                SetOutput(stage.OutputVariable, score);
                FinishStage(new JsonObject { ["Score"] = score, ["Responses"] = responses });
                return;
            }

            showing = true;
            stimulusText.text = monkeyRounds[round] ? "Monkey" : "Dog";
            shownTime = Epoch.Time;
            nextTime = Time.time + (float)stage.ResponseWindow;
        }

        private void EndRound(bool tapped)
        {
            // Ignores taps during the blank gap, and a second tap in the same round, since showing
            // is then false.
            if (!Running || !showing)
            {
                return;
            }

            // Correct when a tap meets a dog or when no tap meets a monkey.
            bool correct = tapped != monkeyRounds[round];
            if (correct)
            {
                score++;
            }

            // Response time is null for rounds without a tap.
            responses.Add(new JsonObject
            {
                ["Round"] = round + 1,
                ["Stimulus"] = stimulusText.text,
                ["Tapped"] = tapped,
                ["ResponseTime"] = tapped ? Epoch.Time - shownTime : JsonValue.Null,
                ["Correct"] = correct
            });

            showing = false;
            stimulusText.text = "";
            nextTime = Time.time + InterTrialInterval;
        }
    }
}
