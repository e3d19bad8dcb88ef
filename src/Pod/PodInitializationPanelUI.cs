using LightJson;
using RALNOFEN.Pod;
using RALNOFEN.Scripting;
using UnityEngine;
using UnityEngine.UI;

namespace Pod
{
    /// <summary>
    /// Connects to the pod and says whether it answered; Retry tries again after a failure and
    /// Continue goes on either way, with the outcome stored in the stage's variable.
    /// </summary>
    public class PodInitializationPanelUI : StageEnginePanel
    {
        [SerializeField] private Text statusText = null;
        [SerializeField] private Button retryButton = null;
        [SerializeField] private Button continueButton = null;

        private Stimuli.Pod.PodInitializationStageInfo stage;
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
            attempts++;
            connected = PodDevice.Connect();
            statusText.text = connected ? "Pod connected." : $"Pod connection failed: {PodDevice.Status}";
            retryButton.gameObject.SetActive(!connected);
        }

        private void ContinuePressed()
        {
            SetOutput(stage.OutputVariable, connected);
            FinishStage(new JsonObject { ["Connected"] = connected, ["Attempts"] = attempts });
        }
    }
}
