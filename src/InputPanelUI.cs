/*
 * Runs an input stage that asks for up to one typed value per input field, each with its own
 * label. Continue stores every value in the script context under its variable name, then finishes
 * the stage with the typed texts logged under "Values".
 */
using System.Globalization;
using LightJson;
using RALNOFEN.Scripting;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class InputPanelUI : StageEnginePanel
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text[] labelTexts;
    [SerializeField] private InputField[] inputFields;
    [SerializeField] private Button continueButton;

    private InputStageInfo input;

    protected override void Awake()
    {
        base.Awake();
        continueButton.onClick.AddListener(ContinuePressed);
    }

    public void StartInput(InputStageInfo inputStageInfo, GlobalRuntimeContext scriptContext)
    {
        BeginStage(inputStageInfo, scriptContext);
        input = inputStageInfo;
        titleText.text = input.Title;

        for (int i = 0; i < inputFields.Length; i++)
        {
            // Values beyond the number of fields get no row. labelTexts must be at least as long
            // as inputFields, since both are indexed by the same i.
            bool shown = i < input.Values.Count;
            labelTexts[i].gameObject.SetActive(shown);
            inputFields[i].gameObject.SetActive(shown);
            inputFields[i].text = "";
            if (shown)
            {
                labelTexts[i].text = input.Values[i].Label;
            }
        }
    }

    private void ContinuePressed()
    {
        if (!Running)
        {
            return;
        }

        JsonObject values = new JsonObject();
        for (int i = 0; i < input.Values.Count && i < inputFields.Length; i++)
        {
            string text = inputFields[i].text.Trim();
            // Invariant parsing makes "3.5" the number 3.5 in any locale, while "3,5" or "abc"
            // stays text. The log always keeps the typed text.
            bool isNumber = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
            SetOutput(input.Values[i].VariableName, isNumber ? (object)number : text);
            // A value with no variable name is logged under the empty key and is not stored by
            // SetOutput.
            values[input.Values[i].VariableName ?? ""] = text;
        }

        FinishStage(new JsonObject { ["Values"] = values });
    }
}
