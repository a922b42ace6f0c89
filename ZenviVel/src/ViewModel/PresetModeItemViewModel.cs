/*
 * Holds a preset-mode target, empty by default, plus a plain selection flag.
 */
using ZenviVel.CalibrationTarget;
using ZenviVel.Models;

namespace ZenviVel.ViewModel
{
    public class PresetModeItemViewModel
    {
        public PresetModeTarget ViewModel { get; set; } = new PresetModeTarget();
        public bool IsSelected { get; set; }
    }
}
