/*
 * Keeps users with their devices, channels, favorite views, settings and credentials in an SQLite
 * database through one EF Core context that lives as long as the service. The constructor gets the
 * database key from global settings, or makes and stores one, then opens the context, applies
 * migrations and adds a default local user when none exist. Each write method changes the shared
 * context and saves at once. Removing a device, favorite view or user first removes its child
 * rows, so one save deletes the whole group. The read methods load a user with all related data
 * and sort each device's channels by Index.
 */
using Microsoft.EntityFrameworkCore;
using ZenbeTra.Data;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Information;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenbeTra.Services.Storage;
using Device = ZenbeTra.Models.Device;
using User = ZenbeTra.Models.User;
public class SQLiteStorageService : IStorageService
{
    /// <summary>
    /// Static, so every instance shares it; only GetDefaultUser and GetUserByEmail take it, which
    /// lets one of those queries run at a time.
    /// </summary>
    private static readonly SemaphoreSlim mut = new SemaphoreSlim(1, 1);
    public ZenbeTraDbContext _context;

    public SQLiteStorageService(IInformationService informationService, IGlobalSettingsService globalSettings)
    {
        string pwd;
        // Any exception from reading the setting counts as a missing key, and a new key is
        // generated and saved.
        try
        {
            pwd = globalSettings.GetString("DatabaseKey");
        }
        catch
        {
            // The generated key depends only on the OS user name, so if the setting is lost, the
            // same OS user gets the same key again.
            pwd = GeneratePasswordHash();
            globalSettings.SetString("DatabaseKey", pwd);
        }
        // A stored empty or null key is replaced the same way as a missing one.
        if (string.IsNullOrEmpty(pwd))
        {
            pwd = GeneratePasswordHash();
            globalSettings.SetString("DatabaseKey", pwd);
        }

        _context = new ZenbeTraDbContext(pwd);
        // Migrations must run before the user count below, so that the query sees the current
        // schema.
        _context.Database.Migrate();

        var users = _context.Users.Count();
        if (users == 0)
        {
            // GetDefaultUser looks for a local user with Id 1; this seeded user has an empty email
            // and a new credentials row.
            _context.Users.Add(new User() { Name = Localizer.Instance["DefaultValues.DefaultUserName"], Email = string.Empty, Type = UserType.Local, Credentials = new UserCredentials() });
            _context.SaveChanges();
        }
    }

    public async Task AddChannel(Channel channel)
    {
        _context.Add(channel);
        await _context.SaveChangesAsync();
    }

    public async Task AddDevices(List<Device> devices)
    {
        try
        {
            _context.AddRange(devices);
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            Log.Warning("Error =>Device {ex}", e.Message);
            // Detaching before the rethrow keeps the failed inserts out of the change tracker, so
            // the next SaveChanges on this shared context does not fail on them again.
            Detach(devices);
            throw;
        }

    }

    /// <summary>
    /// Stops tracking the devices of a failed save and their channels, so that a later save does
    /// not send them again.
    /// </summary>
    private void Detach(List<Device> devices)
    {
        devices.ForEach(d =>
        {
            _context.Entry(d).State = EntityState.Detached;
            // Devices whose Channels is null are skipped; ToList copies the collection so that
            // List.ForEach can be used.
            d.Channels?.ToList().ForEach(c => _context.Entry(c).State = EntityState.Detached);
        });
    }

    public async Task AddDevice(Device device)
    {
        _context.Add(device);
        await _context.SaveChangesAsync();
    }

    public async Task AddFavoriteView(FavoriteView view)
    {
        // With a zero key the database assigns a new Id on insert; after the save that Id is
        // copied into LocalId.
        view.Id = 0;
        _context.Add(view);
        await _context.SaveChangesAsync();
        view.LocalId = view.Id;
    }

    public async Task AddUser(User user)
    {
        _context.Add(user);
        await _context.SaveChangesAsync();
    }

    public async Task RemoveChannel(Channel channel)
    {
        _context.Remove(channel);
        await _context.SaveChangesAsync();
    }

    public async Task RemoveDevice(Device device)
    {
        try
        {
            // Tracks the channels first, then marks them and the device deleted, so one save
            // removes the device together with its channels.
            _context.AttachRange(device.Channels);
            _context.RemoveRange(device.Channels);
            _context.Remove(device);
            await _context.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            Log.Info(ex, "RemoveDevice", ex.Message);
            throw ex;
        }
    }

    public async Task RemoveFavoriteView(FavoriteView view)
    {
        // Only the items loaded on the view are removed with it.
        foreach (var item in view.Items)
        {
            _context.Remove(item);
        }
        _context.Remove(view);
        await _context.SaveChangesAsync();
    }

    public async Task RemoveUser(User user)
    {
        // Deletes only the devices, channels, favorite views and items loaded on the user, such as
        // the full graph that GetUser returns, before the user row itself.
        foreach (var device in user.Devices)
        {
            foreach (var channel in device.Channels)
            {
                _context.Remove(channel);
            }
            _context.Remove(device);
        }
        foreach (var fave in user.FavoriteViews)
        {
            foreach (var item in fave.Items)
            {
                _context.Remove(item);
            }
            _context.Remove(fave);
        }

        _context.Remove(user);
        await _context.SaveChangesAsync();
    }

    public async Task UpdateChannel(Channel channel)
    {
        _context.Update(channel);
        await _context.SaveChangesAsync();
    }

    public async Task UpdateDevices(List<Device> device)
    {
        try
        {
            device.ForEach(x =>
            {
                // Channels are marked for update along with each device, so one save writes the
                // whole list; on failure they are detached like the devices.
                _context.Channels.UpdateRange(x.Channels);
                _context.Devices.Update(x);
            });
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            Log.Warning("Device Error UPDATE =>: {Msg}", e);
            Detach(device);
            throw;
        }
    }

    public async Task UpdateDevice(Device device)
    {
        _context.Update(device);
        await _context.SaveChangesAsync();
    }

    public async Task UpdateFavoriteView(FavoriteView view)
    {
        // A view that has a cloud id but no local id takes the Id of the stored row with the same
        // ClouldId. For example, LocalId 0, ClouldId 42 and a stored row with Id 7 give Id 7, so
        // that row is updated and LocalId becomes 7. With no match the Id stays as it was.
        if (view.LocalId == 0 && view.ClouldId != 0)
        {
            var storedView = _context.FavoriteViews.AsParallel().FirstOrDefault(x => x.ClouldId == view.ClouldId);
            if (storedView != null)
            {
                view.Id = storedView.Id;
            }
        }
        _context.Update(view);
        await _context.SaveChangesAsync();
        view.LocalId = view.Id;
    }

    public async Task UpdateUser(User user)
    {
        _context.Update(user);
        await _context.SaveChangesAsync();
    }

    public async Task UpdateSettings(UserSettings settings)
    {
        // A zero Id means the settings were never saved, so they are inserted; any other Id
        // updates the existing row.
        if (settings.Id == 0)
        {
            _context.Add(settings);
        }
        else
        {
            _context.Update(settings);
        }
        await _context.SaveChangesAsync();
    }

    public async Task UpdateCredentials(UserCredentials credentials)
    {
        if (credentials.Id == 0)
        {
            _context.Add(credentials);
        }
        else
        {
            _context.Update(credentials);
        }
        await _context.SaveChangesAsync();
    }

    public async Task<User> GetUser(int id)
    {
        // FirstAsync throws when no user has this id.
        User user = await _context.Users
        .Include(u => u.Credentials)
        .Include(u => u.Settings)
        .Include(u => u.Devices).ThenInclude(d => d.Channels)
        .Include(u => u.FavoriteViews).ThenInclude(u => u.Items)
        .FirstAsync(u => u.Id == id);
        // Replaces each device's channel collection with a new one sorted by Index, so Index
        // values 2, 0, 1 come out as 0, 1, 2.
        user.Devices.ForEach(d => d.Channels = new ObservableCollection<Channel>(d.Channels.OrderBy(c => c.Index)));
        return user;
    }

    public async Task<User> GetDefaultUser()
    {
        // The lock covers the query and the channel sort, and is released when the query throws.
        await mut.WaitAsync();
        try
        {
            User user = await _context.Users
             .Include(u => u.Credentials)
            .Include(u => u.Settings)
            .Include(u => u.Devices)
            .ThenInclude(d => d.Channels)
            .Include(u => u.FavoriteViews)
            .ThenInclude(u => u.Items)
            .FirstAsync(u => u.Type == UserType.Local && u.Id == 1);
            user.Devices.ForEach(d => d.Channels = new ObservableCollection<Channel>(d.Channels.OrderBy(c => c.Index)));
            return user;
        }
        finally
        {
            mut.Release();
        }
    }

    public async Task<User> GetUserByEmail(string email)
    {
        await mut.WaitAsync();
        try
        {
            // Both sides are lowercased, so emails match whatever their case; when no user
            // matches, null is returned and the sort is skipped.
            User user = await _context.Users
                       .Include(u => u.Credentials)
                       .Include(u => u.Settings)
                       .Include(u => u.Devices).ThenInclude(d => d.Channels)
                       .Include(u => u.FavoriteViews).ThenInclude(u => u.Items)
                       .FirstOrDefaultAsync(u => u.Email.ToLower() == email.ToLower());
            if (user != null)
            {
                user.Devices.ForEach(d => d.Channels = new ObservableCollection<Channel>(d.Channels.OrderBy(c => c.Index)));
            }
            return user;
        }
        finally
        {
            mut.Release();
        }
    }

    public async Task AddDevicesToUser(User user, IEnumerable<Device> devices)
    {
        foreach (var device in devices)
        {
            // Both the navigation and the foreign key are set, so each device links to the user
            // even if the user object is not tracked.
            device.User = user;
            device.UserId = user.Id;
            _context.Add(device);
        }
        await _context.SaveChangesAsync();
    }

    public async Task AddFavoritesToUser(User user, IEnumerable<FavoriteView> favorites)
    {
        foreach (var favorite in favorites)
        {
            favorite.User = user;
            favorite.UserId = user.Id;
            _context.Add(favorite);
        }
        await _context.SaveChangesAsync();
    }

    public async Task DropDevicesForUser(User user)
    {
        // Devices and channels are read from the database by UserId and DeviceId, not from the
        // user's loaded collections.
        foreach (var device in _context.Devices.Where(d => d.UserId == user.Id))
        {
            IQueryable<Channel> channels = _context.Channels.Where(d => d.DeviceId == device.Id);
            if (channels.Any())
            {
                foreach (var channel in channels)
                {
                    _context.Remove(channel);
                }
            }
            _context.Remove(device);
        }
        await _context.SaveChangesAsync();
    }
    public async Task DropFavoritesForUser(User user)
    {
        var favorites = _context.FavoriteViews.Where(f => f.UserId == user.Id);
        // When the user has no favorites, nothing is removed and no save is made.
        if (!favorites.Any()) return;

        foreach (var favorite in favorites)
        {
            foreach (var item in favorite.Items)
            {
                _context.Remove(item);
            }
            _context.Remove(favorite);
        }
        await _context.SaveChangesAsync();
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the OS user name with SHA-256 and wraps the 64 uppercase hex
    /// characters in a fixed prefix and suffix.
    /// </summary>
    private static string GeneratePasswordHash()
    {
        byte[] userAsBytes = System.Text.Encoding.UTF8.GetBytes(Environment.UserName);
        byte[] cryptoBytes = System.Security.Cryptography.SHA256.Create().ComputeHash(userAsBytes);
        return $"!SP_{Convert.ToHexString(cryptoBytes)}_PW%";
    }
}
