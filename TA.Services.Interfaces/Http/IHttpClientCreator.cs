using System.Net.Http;
using Microsoft.AspNetCore.Http;
using TA.Services.Interfaces.Http.Enums;

namespace TA.Services.Interfaces.Http
{
    /// <summary>
    /// Makes HTTP clients that go through the agent's proxy settings.
    /// </summary>
    public interface IHttpClientCreator
    {
        HttpClient Create(HttpClientType httpClientType = HttpClientType.Base);
    }

    public interface IClientSessionCheckService
    {
        bool CheckClientSession(ConnectionInfo connection);
    }
}

namespace TA.Services.Interfaces.Http.Enums
{
    /// <summary>
    /// The kinds without their own setup (DefaultState, File, Statistics) get the base client.
    /// </summary>
    public enum HttpClientType
    {
        Base,
        DefaultState,
        ForApi,
        ForApiWithCustomTimeout,
        InsecureConnection,
        File,
        Statistics
    }
}
