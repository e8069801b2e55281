/*
 * Fetches an LED device's movie configuration over HTTP and returns it as a LedMovieConfig, or
 * null after a non-success status. Wired Pro devices are read at "gestalt", and only the sync
 * fields are filled from its "group" object. Other devices are read at "led/movie/config", and the
 * whole body is deserialized. Responses go to the initialization log and failures to the error
 * log.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using LandeRix.DB;
using LandeRix.Models;
using Newtonsoft.Json.Linq;

namespace LandeRix.HelperClasses;

public class MovieHelper
{
    /// <summary>
    /// Target for the "group" object of the gestalt response; properties absent from the JSON keep
    /// their defaults, so Size and Offset stay 0.
    /// </summary>
    public class Group
    {
        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; } = 0;

        [JsonProperty("uid")]
        public string Uid { get; set; }
        
        [JsonProperty("offset")]
        public int Offset { get; set; } = 0;
    };

    
    public static async Task<LedMovieConfig> GetLedMovieConfig(string url, FenlanorString singleStringInfo)
    {
        if (singleStringInfo.IsWiredPro)
        {
            // Pro devices: Derive config from gestalt (no /led/movie/config endpoint)
            LedMovieConfig config = new();
            
            Uri requestUri = new Uri(url + "gestalt", UriKind.Absolute);
            var result = await singleStringInfo.httpClient.GetAsync(requestUri);
            
            if (result.IsSuccessStatusCode)
            {
                var response = await result.Content.ReadAsStringAsync();
                JToken jsonResponse = JObject.Parse(response);
                jsonResponse = jsonResponse.SelectToken("group");
                Group jsonDataParsed = new Group();
                JsonConvert.PopulateObject(jsonResponse.ToString(), jsonDataParsed);
                
                DBFunctions.AddInitializationLogEntry("GetLedMovieConfig => GetGestalt (url: " + url + ")", response.ToString());
                
                if (jsonDataParsed != null)
                {
                    config.Sync.Mode = jsonDataParsed.Mode;
                    
                    // Uid goes to SlaveID for "slave" and to MasterID for "master"; any other mode
                    // sets only Sync.Mode and leaves both IDs as created.
                    if (jsonDataParsed.Mode == "slave")
                    {
                        config.Sync.SlaveID = jsonDataParsed.Uid;
                    }
                    else if (jsonDataParsed.Mode == "master")
                    {
                        config.Sync.MasterID = jsonDataParsed.Uid;
                    }
                }
                
                return config;
            }
            else
            {
                ErrorLog.AddErrorLogEntry("GetLedMovieConfig (Pro)", "Failed to get gestalt for " + (singleStringInfo.Gestalt?.DeviceName ?? url) + ". Status: " + result.StatusCode);
            }
        }
        else
        {
            // Other devices: Get config from /led/movie/config endpoint
            Uri requestUri = new Uri(url + "led/movie/config", UriKind.Absolute);
            var result = await singleStringInfo.httpClient.GetAsync(requestUri);
            
            {
                var response = await result.Content.ReadAsStringAsync();
                
                // Unlike the Pro branch, the body is logged before the status is checked, so error
                // responses are recorded too.
                DBFunctions.AddInitializationLogEntry("GetLedMovieConfig (url: " + url + ")", response.ToString());

                if (result.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<LedMovieConfig>(response);
                }
                else
                {
                    ErrorLog.AddErrorLogEntry("GetLedMovieConfig", "Failed to get config for " + (singleStringInfo.Gestalt?.DeviceName ?? url) + ". Status: " + result.StatusCode);
                }
            }
        }
        
        // Reached after either branch logs a non-success status, so callers must handle null.
        return null;
    }
}
