using LightJson;
using UnityEngine;

namespace Study
{
    // Runs one stored battery, which reports back to the protocol when it ends.
    public class BatterySessionElement : RALNOFEN.Study.SessionElement
    {
        public string batteryName;

        public override void Deserialize(JsonObject data)
        {
            base.Deserialize(data);
            batteryName = data["batteryName"].AsString;
        }

        public override void Execute(bool resuming)
        {
            Stimuli.BatteryInfo battery = Serialization.BatterySerialization.GetBattery(batteryName);
            if (battery == null)
            {
                // An empty run completes the element, so the protocol goes on.
                Debug.LogError($"Battery not found: {batteryName}");
                battery = new Stimuli.BatteryInfo { Name = batteryName };
            }
            BatteryManager.RunBattery(battery, BatteryManager.MenuManager, true);
        }
    }
}
