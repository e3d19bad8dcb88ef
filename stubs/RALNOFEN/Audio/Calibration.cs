// Stand-in for the helper library: the calibration state, kept in the device settings.
using RALNOFEN.IO;

namespace RALNOFEN.Audio
{
    public static class Calibration
    {
        public static bool RecalibrationNeeded
        {
            get => SettingsFile.GetBool("RecalibrationNeeded");
            set => SettingsFile.SetBool("RecalibrationNeeded", value);
        }
    }
}
