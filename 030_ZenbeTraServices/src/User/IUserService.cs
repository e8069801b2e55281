using System.Collections.ObjectModel;
using ZenbeTra.Models;

namespace ZenbeTra.Services.User;
using Device = ZenbeTra.Models.Device;
using User = ZenbeTra.Models.User;

/// <summary>
/// The signed-in user (local or cloud account) with its devices, favourite views, settings and
/// tokens, kept in storage and, for a cloud account, on the account server.
/// </summary>
public interface IUserService
{
    Task<ObservableCollection<FavoriteView>> GetFavoriteViews();

    Task<bool> AddFavoriteView(FavoriteView favoriteView);

    Task<bool> RemoveFavoriteView(FavoriteView favoriteView);

    Task<bool> UpdateFavoriteView(FavoriteView favoriteView);

    Task<bool> UpdateFavoriteView(IList<FavoriteView> favoriteViews);

    Task<ObservableCollection<Device>> GetDevices(string search);

    Task<ObservableCollection<Device>> GetDevices();

    Task<Device> GetDevice(string serial);

    bool HasDevice(Device device);

    Task<bool> UpdateDevices(List<Device> device);

    Task<bool> AddDevices(List<Device> devices);

    Task<bool> AddDevice(Device device);

    Task<bool> RemoveDevice(Device device);

    Task<bool> RemoveDevices(List<Device> devices);

    Task<bool> RemoveDevicesFromLocalUser(List<Device> devices);

    Task<bool> UpdateDevice(Device device);

    Task<bool> UpdateSettings(UserSettings settings);

    Task<UserSettings> GetSettings();

    UserSettings GetDefaultSettings();

    Task<bool> UpdateCredentials(UserCredentials credentials);

    Task<UserCredentials> GetCredentials();

    Task<User> GetLastLoggedUser();

    void RemoveLastLoggedUser();

    User GetCurrentUser();

    Task<User> GetLocalUser();

    Task SetCurrentUser(User user);

    Task<User> FindUserByEmail(string email);

    Task<User> CreateUser(string name, string email);

    Task<bool> UpdateUser(User user);
}
