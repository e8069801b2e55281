using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandeRix.DB;
using LandeRix.HelperClasses;
using static LandeRix.Enums;

namespace LandeRix.Models;

/// <summary>
/// What a device answers on gestalt; Group is the same object MovieHelper reads for sync.
/// </summary>
public class Gestalt
{
    [JsonProperty("device_name")] public string DeviceName { get; set; }
    [JsonProperty("mac")] public string MacAddress { get; set; }
    [JsonProperty("uuid")] public string Uuid { get; set; }
    [JsonProperty("product_code")] public string ProductCode { get; set; }
    [JsonProperty("number_of_led")] public int NumberOfLed { get; set; }
    [JsonProperty("led_profile")] public string LedProfile { get; set; }
    [JsonProperty("group")] public MovieHelper.Group Group { get; set; }
}

/// <summary>
/// One LED string (controller) on the network, reached over its HTTP API at http://IPAddress/v1/
/// with the token of its login.
/// </summary>
public class FenlanorString
{
    public string IPAddress { get; set; }
    public Gestalt Gestalt { get; set; }
    public string LastMode { get; set; }
    public DeviceOAuth DeviceOAuth { get; set; }
    public HttpClient httpClient { get; set; } = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All }) { Timeout = TimeSpan.FromSeconds(10) };

    /// <summary>Wired pro controllers take the longer challenge and have no movie config endpoint.</summary>
    public bool IsWiredPro => Gestalt?.ProductCode?.StartsWith("PRO", StringComparison.OrdinalIgnoreCase) == true;

    public string Url => $"http://{IPAddress}/v1/";

    /// <summary>
    /// Reads the gestalt, logs in with a fresh challenge and verifies the answer; null keeps the
    /// address this string already has.
    /// </summary>
    public async Task<bool> Login(string ip)
    {
        if (!string.IsNullOrEmpty(ip)) IPAddress = ip;
        if (string.IsNullOrEmpty(IPAddress)) return false;
        try
        {
            DeviceOauthHelper.SetDefaultHeaders(httpClient);
            string gestalt = await httpClient.GetStringAsync(Url + "gestalt");
            DBFunctions.AddInitializationLogEntry("Login => GetGestalt (ip: " + IPAddress + ")", gestalt);
            Gestalt = JsonConvert.DeserializeObject<Gestalt>(gestalt);

            string challenge = DeviceOauthHelper.GenerateChallengeKey(IsWiredPro);
            var reply = await httpClient.PostAsync(Url + "login", JsonBody(new { challenge }));
            var oauth = JsonConvert.DeserializeObject<DeviceOAuth>(await reply.Content.ReadAsStringAsync());
            if (!reply.IsSuccessStatusCode || oauth?.Token == null || oauth.Response_code != 1000)
            {
                LastMode = StringMode.InvalidToken;
                ErrorLog.AddErrorLogEntry("Login", "Login refused by " + IPAddress + ". Status: " + reply.StatusCode);
                return false;
            }
            oauth.ExpirationTimeUTC = DateTime.UtcNow.AddSeconds(oauth.TokenExpirationLength);
            oauth.IPAddress = IPAddress;
            DeviceOauthHelper.SetDefaultHeaders(httpClient, oauth.Token);

            var verify = await httpClient.PostAsync(Url + "verify", JsonBody(new Dictionary<string, string> { ["challenge-response"] = oauth.ChallengeResponse }));
            oauth.result = JsonConvert.DeserializeObject<Result>(await verify.Content.ReadAsStringAsync());
            if (!verify.IsSuccessStatusCode || oauth.result?.code != 1000)
            {
                LastMode = StringMode.InvalidToken;
                ErrorLog.AddErrorLogEntry("Login", "Verify refused by " + IPAddress + ". Status: " + verify.StatusCode);
                return false;
            }
            DeviceOAuth = oauth;
            LastMode = (string)(await Call(HttpMethod.Get, "led/mode"))?["mode"];
            return LastMode != null;
        }
        catch (Exception ex)
        {
            ErrorLog.AddErrorLogEntry("Login", IPAddress + ": " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// One authenticated call; null when the device refuses it or can't be reached, and a refused
    /// token marks the string "Invalid Token" so the next login round renews it.
    /// </summary>
    public async Task<JObject> Call(HttpMethod method, string path, HttpContent content = null)
    {
        HttpResponseMessage reply;
        try
        {
            reply = await httpClient.SendAsync(new HttpRequestMessage(method, Url + path) { Content = content });
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            ErrorLog.AddErrorLogEntry(method + " " + path, IPAddress + ": " + ex.Message);
            return null;
        }
        if (reply.StatusCode == HttpStatusCode.Unauthorized) LastMode = StringMode.InvalidToken;
        if (!reply.IsSuccessStatusCode)
        {
            ErrorLog.AddErrorLogEntry(method + " " + path, IPAddress + " answered " + reply.StatusCode);
            return null;
        }
        return JObject.Parse(await reply.Content.ReadAsStringAsync());
    }

    public static StringContent JsonBody(object body) => new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
}
