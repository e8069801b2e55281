/*
 * Sets up an HttpClient with a fixed set of default headers and an optional auth token, and makes
 * random Base64 challenge keys that are logged before being returned. The two static methods share
 * no state, and SetDefaultHeaders changes and returns the client it is given.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace LandeRix.HelperClasses
{
    public class DeviceOauthHelper
    {
        public static HttpClient SetDefaultHeaders(HttpClient httpClient, string token = "")
        {
            // Clearing first drops headers from any earlier call, including an old X-Auth-Token,
            // before the fixed set is added again.
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("Fenlanor/2224 CFNetwork/1335.0.3 Darwin/21.6.0");
            httpClient.DefaultRequestHeaders.Add("Connection", "keep-alive");
            httpClient.DefaultRequestHeaders.Add("Connection", "keep-alive");
            httpClient.DefaultRequestHeaders.Add("Accept", "*/*");
            httpClient.DefaultRequestHeaders.Add("Accept-Language", "en-US,en;q=0.9");
            httpClient.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate");
            // Only a non-empty token adds the auth header, so the default empty string leaves it
            // out.
            if(token != "")
            {
                httpClient.DefaultRequestHeaders.Add("X-Auth-Token", token);
            }
            return httpClient;
        }

        public static string GenerateChallengeKey(bool proDevice = false)
        {
            int amountOfBytes = 4;
            if (proDevice)
            {
                amountOfBytes = 32;
            }
            byte[] buffer = new byte[amountOfBytes];
            RandomNumberGenerator.Fill(buffer);
            // Four bytes encode to 8 Base64 characters including padding, and 32 bytes encode to
            // 44.
            string challengeKey = Convert.ToBase64String(buffer);
            // Each key is logged under this method's name before it is returned.
            DB.DBFunctions.AddInitializationLogEntry("GenerateChallengeKey", challengeKey);
            return challengeKey;
        }
    }
}
