using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace NorraLia.Service
{
    /// <summary>Asks the web service for the newest version of the program and where to get it.</summary>
    public static class VersionService
    {
        public class CurrentVersion
        {
            public string version;
            public string url;
        }

        public static async Task<ServiceResult<CurrentVersion>> FindCurrentVersion()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, ServiceConfig.BaseUrl + "/api/version")
                    {
                        Headers =
                        {
                            { "X-App-Guid", ServiceConfig.Guid },
                            { "X-App-Version", ServiceConfig.Version },
                        }
                    };
                    var result = await client.SendAsync(request);
                    if (result.StatusCode != HttpStatusCode.OK)
                        return ServiceResult<CurrentVersion>.Failure("Error: " + result.StatusCode);
                    return ServiceResult<CurrentVersion>.Create(JsonConvert.DeserializeObject<CurrentVersion>(await result.Content.ReadAsStringAsync()));
                }
            }
            catch (Exception e)
            {
                return ServiceResult<CurrentVersion>.Failure("Unexpected Error: " + e.Message);
            }
        }
    }
}
