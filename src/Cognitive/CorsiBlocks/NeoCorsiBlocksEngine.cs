/*
 * Runs a Corsi block span test. Random sequences of distinct blocks light up one at a time, then
 * the player taps them back in order. Update plays the sequence on a timer. BlockPressed collects
 * taps and, once the tap count matches, scores the trial, raising the span on success or counting
 * a failure. The stage ends when the span passes the limit or the failure limit is reached, and it
 * reports the best span.
 */
using System.Collections.Generic;
using System.Linq;
using LightJson;
using RALNOFEN.Scripting;
using RALNOFEN.Utility;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

namespace Cognitive.CorsiBlocks
{
    public class NeoCorsiBlocksEngine : StageEnginePanel
    {
        [SerializeField] private Text statusText;
        [SerializeField] private Button[] blockButtons;

        private static readonly Color litColor = new Color(1f, 0.9f, 0.2f);

        private CorsiBlocksStageInfo stage;
        /// <summary>
        /// The length now being tried; bestSpan is the longest sequence repeated correctly, or 0 if
        /// none was.
        /// </summary>
        private int span;
        private int bestSpan;
        /// <summary>
        /// Consecutive failures, since a correct answer resets it to zero.
        /// </summary>
        private int failures;
        private List<int> sequence = new List<int>();
        private readonly List<int> pressed = new List<int>();
        /// <summary>
        /// Stays at -1 until Update lights the first block.
        /// </summary>
        private int shownIndex;
        private bool showing;
        private float nextTime;
        private double responseStartTime;
        private JsonArray sequences;

        protected override void Awake()
        {
            base.Awake();
            ListenAll(blockButtons, BlockPressed);
        }

        public void PrepareAssessment(CorsiBlocksStageInfo corsiBlocksStageInfo, GlobalRuntimeContext scriptContext)
        {
            BeginStage(corsiBlocksStageInfo, scriptContext);
            stage = corsiBlocksStageInfo;
            span = stage.StartSpan;
            bestSpan = 0;
            failures = 0;
            sequences = new JsonArray();
            SetBlocks(false);
            NextSequence();
        }

        private void NextSequence()
        {
            // The cap is the smaller of MaxSpan and the button count, since a sequence never
            // repeats a block. Example: MaxSpan 9 with 8 buttons ends the stage after span 8
            // succeeds.
            if (span > System.Math.Min(stage.MaxSpan, blockButtons.Length) || failures >= stage.FailuresToStop)
            {
                SetOutput(stage.OutputVariable, bestSpan);
                FinishStage(new JsonObject { ["Span"] = bestSpan, ["Sequences"] = sequences });
                return;
            }

            // Shuffles the block indices and keeps the first span of them, so no block appears
            // twice.
            sequence = Enumerable.Range(0, blockButtons.Length).OrderBy(x => random.Next()).Take(span).ToList();
            pressed.Clear();
            shownIndex = -1;
            showing = true;
            // The first block lights one BlockTime after this; every caller greys all blocks
            // first.
            nextTime = Time.time + (float)stage.BlockTime;
            statusText.text = "Watch the blocks light up.";
        }

        private void Update()
        {
            if (!Running || !showing || Time.time < nextTime)
            {
                return;
            }

            // Each step first greys all blocks, so the lit block goes dark before the next one
            // lights. The last block stays lit for one BlockTime before taps are allowed.
            SetBlocks(false);
            shownIndex++;
            if (shownIndex < sequence.Count)
            {
                blockButtons[sequence[shownIndex]].GetComponent<Image>().color = litColor;
                // Added to the planned time, not the current time, so frame delays do not stretch
                // the sequence.
                nextTime += (float)stage.BlockTime;
                return;
            }

            showing = false;
            SetBlocks(true);
            statusText.text = "Tap the blocks in the same order.";
            responseStartTime = Epoch.Time;
        }

        private void BlockPressed(int block)
        {
            // Taps during playback, or after the sequence is full, are ignored.
            if (!Running || showing || pressed.Count >= sequence.Count)
            {
                return;
            }

            pressed.Add(block);
            if (pressed.Count < sequence.Count)
            {
                return;
            }

            // Correct only when every tap matches in order. For example, sequence 3 1 4 with taps
            // 3 4 1 is wrong.
            bool correct = pressed.SequenceEqual(sequence);
            // Blocks are logged 1-based, so indices 0 and 2 appear as 1 and 3.
            sequences.Add(new JsonObject
            {
                ["Span"] = span,
                ["Sequence"] = string.Join(" ", sequence.Select(x => x + 1)),
                ["Pressed"] = string.Join(" ", pressed.Select(x => x + 1)),
                ["Correct"] = correct,
                ["ResponseTime"] = Epoch.Time - responseStartTime
            });

            if (correct)
            {
                bestSpan = span;
                span++;
                failures = 0;
            }
            else
            {
                failures++;
            }

            SetBlocks(false);
            NextSequence();
        }

        private void SetBlocks(bool interactable)
        {
            foreach (Button block in blockButtons)
            {
                block.GetComponent<Image>().color = Color.gray;
                block.interactable = interactable;
            }
        }
    }
}
