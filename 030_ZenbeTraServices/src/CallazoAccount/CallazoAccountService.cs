using System.Net.Http.Headers;
using System.Net.Http.Json;
using ZenbeTra.Web;
using ZenbeTra.Web.DTO;
using ZenbeTra.Web.Extensions;
using ZenbeTra.Web.Requests;
using ZenbeTra.Web.Responses;

namespace ZenbeTra.Services.CallazoAccount;

/// <summary>
/// The cloud account server: the account's devices and favourite views (bookmarks), and the
/// renewal of its tokens.
/// </summary>
public interface ICallazoAccountService
{
    Task<PagedResponse<DeviceInfoDto>> GetDevices(int pageSize, int page);

    Task<ListResponse<DeviceInfoDto>> AddDevices(DeviceAddRequest request);

    Task<ListResponse<DeviceInfoDto>> UpdateDevices(DeviceUpdateRequest request);

    Task<ApiResponse> DeleteDevices(DeviceDeleteRequest request);

    Task<PagedResponse<BookmarkDto>> GetBookmarks(int pageSize, int page);

    Task<ListResponse<BookmarkDto>> AddBookmarks(BookmarkAddRequest request);

    Task<ListResponse<BookmarkDto>> UpdateBookmarks(BookmarkUpdateRequest request);

    Task<ApiResponse> DeleteBookmarks(BookmarkDeleteRequest request);

    /// <summary>New tokens for the refresh token; later calls use the new access token.</summary>
    Task<LoginResponse> RefreshLogin(string refreshToken);

    Task<ApiResponse> Logout();
}

/// <summary>
/// JSON over HTTP to the account server at the client's BaseAddress (a setting of the host).
/// </summary>
public class CallazoAccountService : ICallazoAccountService
{
    private readonly HttpClient _client;

    public CallazoAccountService(HttpClient client, string accessToken = null)
    {
        _client = client;
        SetToken(accessToken);
    }

    public async Task<PagedResponse<DeviceInfoDto>> GetDevices(int pageSize, int page)
        => await (await _client.GetAsync($"devices?pageSize={pageSize}&page={page}")).ReadApiResponse<PagedResponse<DeviceInfoDto>>();

    public async Task<ListResponse<DeviceInfoDto>> AddDevices(DeviceAddRequest request)
        => await (await _client.PostAsJsonAsync("devices", request)).ReadApiResponse<ListResponse<DeviceInfoDto>>();

    public async Task<ListResponse<DeviceInfoDto>> UpdateDevices(DeviceUpdateRequest request)
        => await (await _client.PutAsJsonAsync("devices", request)).ReadApiResponse<ListResponse<DeviceInfoDto>>();

    public async Task<ApiResponse> DeleteDevices(DeviceDeleteRequest request)
        => await (await _client.PostAsJsonAsync("devices/delete", request)).ReadApiResponse<ApiResponse>();

    public async Task<PagedResponse<BookmarkDto>> GetBookmarks(int pageSize, int page)
        => await (await _client.GetAsync($"bookmarks?pageSize={pageSize}&page={page}")).ReadApiResponse<PagedResponse<BookmarkDto>>();

    public async Task<ListResponse<BookmarkDto>> AddBookmarks(BookmarkAddRequest request)
        => await (await _client.PostAsJsonAsync("bookmarks", request)).ReadApiResponse<ListResponse<BookmarkDto>>();

    public async Task<ListResponse<BookmarkDto>> UpdateBookmarks(BookmarkUpdateRequest request)
        => await (await _client.PutAsJsonAsync("bookmarks", request)).ReadApiResponse<ListResponse<BookmarkDto>>();

    public async Task<ApiResponse> DeleteBookmarks(BookmarkDeleteRequest request)
        => await (await _client.PostAsJsonAsync("bookmarks/delete", request)).ReadApiResponse<ApiResponse>();

    public async Task<LoginResponse> RefreshLogin(string refreshToken)
    {
        var response = await (await _client.PostAsJsonAsync("auth/refresh", new RefreshLoginRequest { RefreshToken = refreshToken })).ReadApiResponse<LoginResponse>();
        if (response.Success)
            SetToken(response.AccessToken);
        return response;
    }

    public async Task<ApiResponse> Logout()
    {
        var response = await (await _client.PostAsync("auth/logout", null)).ReadApiResponse<ApiResponse>();
        SetToken(null);
        return response;
    }

    private void SetToken(string accessToken)
        => _client.DefaultRequestHeaders.Authorization = accessToken is null ? null : new AuthenticationHeaderValue("Bearer", accessToken);
}
