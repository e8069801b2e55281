using System.Text.Json.Serialization;
using ZenbeTra.Web.DTO;

namespace ZenbeTra.Web
{
    /// <summary>The error the account server gives: a message and a trace id.</summary>
    public class ApiError
    {
        [JsonPropertyName("message")] public string Message { get; set; }
        [JsonPropertyName("track")] public string Track { get; set; }
    }

    /// <summary>What every call gives back: the HTTP status and, when it failed, the error.</summary>
    public interface IApiResponse
    {
        int StatusCode { get; set; }
        ApiError Error { get; set; }
        bool IsError { get; }
    }

    public class ApiResponse : IApiResponse
    {
        [JsonIgnore] public int StatusCode { get; set; }
        [JsonIgnore] public ApiError Error { get; set; }
        [JsonIgnore] public bool IsError => StatusCode is < 200 or >= 300;
    }
}

namespace ZenbeTra.Web.DTO
{
    /// <summary>A channel of a device on the account server.</summary>
    public class ChannelInfoDto
    {
        [JsonPropertyName("index")] public int Index { get; set; }
        [JsonPropertyName("name")] public string Name { get; set; }
    }

    /// <summary>A device on the account server; Id is the server's (the local CloudId).</summary>
    public class DeviceInfoDto
    {
        [JsonPropertyName("id")] public int? Id { get; set; }
        [JsonPropertyName("serialNumber")] public string SerialNumber { get; set; }
        [JsonPropertyName("name")] public string Name { get; set; }
        [JsonPropertyName("type")] public string Type { get; set; }
        [JsonPropertyName("model")] public string Model { get; set; }
        [JsonPropertyName("address")] public string Address { get; set; }
        [JsonPropertyName("alternativeAddress")] public string AlternativeAddress { get; set; }
        [JsonPropertyName("domainAddress")] public string DomainAddress { get; set; }
        [JsonPropertyName("useAddress")] public bool UseAddress { get; set; }
        [JsonPropertyName("useAlternativeAddress")] public bool UseAlternativeAddress { get; set; }
        [JsonPropertyName("useDomainAddress")] public bool UseDomainAddress { get; set; }
        [JsonPropertyName("useCloudConnection")] public bool UseCloudConnection { get; set; }
        [JsonPropertyName("servicePort")] public ushort ServicePort { get; set; }
        [JsonPropertyName("httpPort")] public ushort HttpPort { get; set; }
        [JsonPropertyName("username")] public string UserName { get; set; }
        [JsonPropertyName("password")] public string Password { get; set; }
        [JsonPropertyName("channels")] public List<ChannelInfoDto> Channels { get; set; } = new();
    }

    /// <summary>One tile of a bookmark (favourite view).</summary>
    public class BookmarkItemDto
    {
        [JsonPropertyName("gridIndex")] public int GridIndex { get; set; }
        [JsonPropertyName("serialNumber")] public string SerialNumber { get; set; }
        [JsonPropertyName("channelIndex")] public int ChannelIndex { get; set; }
        [JsonPropertyName("streamType")] public int StreamType { get; set; }
    }

    /// <summary>A favourite view on the account server; Id is the server's (the local ClouldId).</summary>
    public class BookmarkDto
    {
        [JsonPropertyName("id")] public int? Id { get; set; }
        [JsonPropertyName("name")] public string Name { get; set; }
        [JsonPropertyName("layout")] public int Layout { get; set; }
        [JsonPropertyName("items")] public List<BookmarkItemDto> Items { get; set; } = new();
    }
}

namespace ZenbeTra.Web.Requests
{
    public class DeviceAddRequest : List<DeviceInfoDto> { }

    public class DeviceUpdateRequest : List<DeviceInfoDto> { }

    public class DeviceDeleteRequest
    {
        [JsonPropertyName("videoDeviceIds")] public List<int> VideoDeviceIds { get; set; } = new();
    }

    public class BookmarkAddRequest : List<BookmarkDto> { }

    public class BookmarkUpdateRequest : List<BookmarkDto> { }

    public class BookmarkDeleteRequest
    {
        [JsonPropertyName("bookmarkIds")] public List<int> BookmarkIds { get; set; } = new();
    }

    public class RefreshLoginRequest
    {
        [JsonPropertyName("refreshToken")] public string RefreshToken { get; set; }
    }
}

namespace ZenbeTra.Web.Responses
{
    /// <summary>A list answer (the items added or updated, in the order sent).</summary>
    public class ListResponse<T> : List<T>, IApiResponse
    {
        public int StatusCode { get; set; }
        public ApiError Error { get; set; }
        public bool IsError => StatusCode is < 200 or >= 300;
    }

    /// <summary>A page of items; Next is the next page, null on the last.</summary>
    public class PagedResponse<T> : ApiResponse
    {
        [JsonPropertyName("results")] public List<T> Results { get; set; } = new();
        [JsonPropertyName("next")] public int? Next { get; set; }
    }

    public class LoginResponse : ApiResponse
    {
        [JsonIgnore] public bool Success => !IsError;
        [JsonPropertyName("accessToken")] public string AccessToken { get; set; }
        [JsonPropertyName("sessionToken")] public string SessionToken { get; set; }
        [JsonPropertyName("refreshToken")] public string RefreshToken { get; set; }
    }
}
