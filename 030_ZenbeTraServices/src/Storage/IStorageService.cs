using ZenbeTra.Models;

namespace ZenbeTra.Services.Storage;
using Device = ZenbeTra.Models.Device;
using User = ZenbeTra.Models.User;

/// <summary>
/// The users with their devices, channels, favourite views, settings and tokens, kept in the
/// encrypted database.
/// </summary>
public interface IStorageService
{
    Task AddChannel(Channel channel);

    Task AddDevices(List<Device> devices);

    Task AddDevice(Device device);

    Task AddFavoriteView(FavoriteView view);

    Task AddUser(User user);

    Task RemoveChannel(Channel channel);

    Task RemoveDevice(Device device);

    Task RemoveFavoriteView(FavoriteView view);

    Task RemoveUser(User user);

    Task UpdateChannel(Channel channel);

    Task UpdateDevices(List<Device> device);

    Task UpdateDevice(Device device);

    Task UpdateFavoriteView(FavoriteView view);

    Task UpdateUser(User user);

    Task UpdateSettings(UserSettings settings);

    Task UpdateCredentials(UserCredentials credentials);

    Task<User> GetUser(int id);

    Task<User> GetDefaultUser();

    Task<User> GetUserByEmail(string email);

    Task AddDevicesToUser(User user, IEnumerable<Device> devices);

    Task AddFavoritesToUser(User user, IEnumerable<FavoriteView> favorites);

    Task DropDevicesForUser(User user);

    Task DropFavoritesForUser(User user);
}
