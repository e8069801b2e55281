/*
 * Declares a settings class whose constructor and change and save handlers are empty and are
 * attached to no event.
 */
using System.Configuration;

namespace QuataVik.OldExtLogic
{
    internal sealed class Settings
    {
        public Settings()
        {
        }
        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
