/*
 * Holds no state: the constructor and both handlers, for setting-changing and settings-saving
 * events, have empty bodies, so wiring them up changes nothing.
 */
using System.ComponentModel;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace QuataVik.Legacy
{
    internal sealed class Settings
    {
        public Settings()
        {
        }
        
        private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e)
        {
        }
        
        private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
        {
        }
    }
}
