/*
 * Holds the alert settings saved inside MyData. Wd.Start reads EnableAlert and SelectedSound from
 * Core.Setting.Options into Alert.
 */
using DorvaTra.Audible;

namespace DorvaTra
{
    /// <summary>
    /// The audible alert's options, saved inside MyData.
    /// </summary>
    public class Options
    {
        public Options()
        {
        }

        public Options(bool checkedEnableAlertCheckBox, bool enableAlert, Sound selectedSound)
        {
            CheckedEnableAlertCheckBox = checkedEnableAlertCheckBox;
            EnableAlert = enableAlert;
            SelectedSound = selectedSound;
        }

        public bool CheckedEnableAlertCheckBox { get; set; }
        public bool EnableAlert { get; set; }
        /// <summary>
        /// May be null; Wd.Start then keeps Alert's current sound.
        /// </summary>
        public Sound SelectedSound { get; set; }
    }
}
