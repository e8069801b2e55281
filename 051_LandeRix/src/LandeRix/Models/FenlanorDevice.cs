using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LandeRix.DB;
using LandeRix.HelperClasses;

namespace LandeRix.Models;

public class FenlanorDevice
{
    /// <summary>
    /// Shared by every caller for the life of the process and keyed in practice by Gestalt MAC
    /// address; entries are added but never removed here.
    /// </summary>
    private static List<FenlanorString> _foundSavedDevices = new List<FenlanorString>();
    public static List<FenlanorString> GetFoundSavedDevices(){
        return _foundSavedDevices;
    }
    public static async Task<bool> ProgramLaunchLoginSavedDevices()
    {
            // check if there are any saved devices, if so try to login to them
            var savedStrings = DBFunctions.SavedStringInfos;
            var settings = AppSettings.GetAppSettings();
            HashSet<string>? allowedMacs = null;
            // The MAC filter applies only when bypass is on, a filter is set and the API session
            // is logged in; otherwise every saved string is tried.
            if (settings.BypassLoginOnFilteredDevices && settings.InstallationsFilter.Length > 0 && LandeRixApi.GetLoggedInStatus())
            {
                allowedMacs = FenlanorObject.GetAllowedMacAddresses(settings.InstallationsFilter);
            }

            foreach (var savedString in savedStrings)
            {
                // A saved string with no MAC is matched as an empty string, so it is skipped
                // whenever a filter is active.
                if (allowedMacs != null && !allowedMacs.Contains(savedString.MacAddress ?? ""))
                    continue;

                // find out if we already have a found savedDevice with a matching mac
                FenlanorString existing = _foundSavedDevices?.FirstOrDefault(x => x.Gestalt?.MacAddress == savedString.MacAddress);
                // we have it already saved in _foundSavedDevices list....
                if (existing != null)
                {
                    // A cached device logs in again only when its last mode was "Invalid Token" or
                    // its OAuth expiry has passed; a null expiry compares false and skips the
                    // login.
                    if (existing.LastMode == "Invalid Token" || existing.DeviceOAuth?.ExpirationTimeUTC < System.DateTime.UtcNow)
                    {
                        // Passing null rather than an IP means the device reuses what it already
                        // holds.
                        await existing.Login(null);
                    }

                    continue; // Go on to next saved strings        
                }
                else
                {                    
                    // Check this stored IP against DHCPLease table 
                    string ip = HelperClasses.GestaltHelper.GetIPByMacAddress(savedString.MacAddress) ?? savedString.IPAddress;
                    // With no leased IP and no stored IP there is nothing to contact, so the
                    // string is skipped.
                    if (!string.IsNullOrEmpty(ip))
                    {
                        var newDevice = new FenlanorString();
                        bool foundAndLoggedIn = await newDevice.Login(ip);
                        if(foundAndLoggedIn)
                        {
                            // Need to save this in list
                            // Have to add it to the _foundSavedDevices list in this case. 
                            if(_foundSavedDevices==null){
                                _foundSavedDevices = new List<FenlanorString>();
                            }
                            // The MAC check uses the address the device reported after login,
                            // which guards against two saved strings resolving to the same device.
                            if (!_foundSavedDevices.Any(x => x.Gestalt?.MacAddress == newDevice.Gestalt?.MacAddress))
                            {
                                _foundSavedDevices.Add(newDevice);
                            }                        
                        }
                        continue;
                    }
                    continue;                                     
                }
            }
            // Rebuilt after the loop so the broadcast frame covers every device added or re-logged
            // above.
            HelperClasses.ArtNetHelper.FenlanorBroadcastFrame.InitializeUniverseBytes();
            return true;           
    }
    public static async Task<bool> LoginFoundSavedDevices()
        {
            var savedStrings = DBFunctions.SavedStringInfos;
            // Never read below, so the scan results do not change which strings are tried.
            var detectedDevicesThatMatter = FenlanorDetector.GetDetected().Where(x => x.DetectedInLastScan()).ToList();

           

            var settings = AppSettings.GetAppSettings();
            HashSet<string>? allowedMacs = null;
            if (settings.BypassLoginOnFilteredDevices && settings.InstallationsFilter.Length > 0 && LandeRixApi.GetLoggedInStatus())
            {
                allowedMacs = FenlanorObject.GetAllowedMacAddresses(settings.InstallationsFilter);
            }

            foreach (var savedString in savedStrings)
            {
                if (allowedMacs != null && !allowedMacs.Contains(savedString.MacAddress ?? ""))
                    continue;

                // find out if we already have a found savedDevice with a matching mac
                FenlanorString foundSavedDevice = _foundSavedDevices?.Where(
                        x => (x.Gestalt?.MacAddress ?? "") == savedString.MacAddress)
                    .FirstOrDefault();
                // we have it already saved in _foundSavedDevices list....
                if (foundSavedDevice != null && _foundSavedDevices != null)
                {
                    var expTimeUTC = foundSavedDevice.DeviceOAuth?.ExpirationTimeUTC;
                    if ((expTimeUTC != null && expTimeUTC < System.DateTime.UtcNow) || foundSavedDevice.LastMode == "Invalid Token")
                    {
                        await foundSavedDevice.Login(null);
                    }
                    // move on to the next savedString information now
                }
                else
                {
                    // Didn't find it in _foundSavedDevices... could be that the IP address of it was changed

                    FenlanorString newDevice = new FenlanorString();
                    // As at startup, a MAC missing from the lease table falls back to the stored IP.
                    bool foundAndLoggedIn = await newDevice.Login(HelperClasses.GestaltHelper.GetIPByMacAddress(savedString.MacAddress) ?? savedString.IPAddress);
                    if (foundAndLoggedIn)
                    {
                        // Need to save this in list
                        // Have to add it to the _foundSavedDevices list in this case. 
                        if(_foundSavedDevices==null){
                            _foundSavedDevices = new List<FenlanorString>();
                        }
                        if (!_foundSavedDevices.Any(x => x.Gestalt?.MacAddress == newDevice.Gestalt?.MacAddress))
                        {

                            _foundSavedDevices.Add(newDevice);
                        }
                    }
                }
            }

            // Refresh the universe bytes to reflect loaded devices
            HelperClasses.ArtNetHelper.FenlanorBroadcastFrame.InitializeUniverseBytes();
            return true;
        }

        public static FenlanorString GetMatchingDeviceByMacAddress(string macAddress){
            // Returns null when no device matches; a null entry in the list is skipped rather than
            // throwing.
            return _foundSavedDevices.Where(x => x?.Gestalt?.MacAddress == macAddress)?.FirstOrDefault();
        }
}
