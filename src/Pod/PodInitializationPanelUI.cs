/*
 * Runs a stage that connects to the pod. Starting the stage resets the attempt count and connects
 * at once, Retry connects again, and Continue records the latest result and ends the stage whether
 * or not the pod connected.
 */
using LightJson;
using RALNOFEN.Pod;
using RALNOFEN.Scripting;
using UnityEngine;
using UnityEngine.UI;

namespace Pod
{
    public class PodInitializationPanelUI : StageEnginePanel
    {
        [SerializeField] private Text statusText;
        [SerializeField] private Button retryButton;
        [SerializeField] private Button continueButton;

        private Stimuli.Pod.PodInitializationStageInfo stage;
        /// <summary>
        /// Holds only the result of the most recent Connect call, which is what Continue reports.
        /// </summary>
        private bool connected;
        private int attempts;

        protected override void Awake()
        {
            base.Awake();
            retryButton.onClick.AddListener(Connect);
            continueButton.onClick.AddListener(ContinuePressed);
        }

        public void StartPodInitialization(Stimuli.Pod.PodInitializationStageInfo podInitializationStageInfo, GlobalRuntimeContext scriptContext)
        {
            BeginStage(podInitializationStageInfo, scriptContext);
            stage = podInitializationStageInfo;
            attempts = 0;
            Connect();
        }

        private void Connect()
        {
            // Counted before connecting, so one failure followed by one successful retry reports
            // Attempts as 2.
            attempts++;
            connected = PodDevice.Connect();
            statusText.text = connected ? "Pod connected." : $"Pod connection failed: {PodDevice.Status}";
            // Retry stays visible only while the latest attempt has failed.
            retryButton.gameObject.SetActive(!connected);
        }

        private void ContinuePressed()
        {
            SetOutput(stage.OutputVariable, connected);
            FinishStage(new JsonObject { ["Connected"] = connected, ["Attempts"] = attempts });
        }
    }
}
