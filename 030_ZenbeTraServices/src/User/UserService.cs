/*
 * Keeps the signed-in user's devices and favorite views in lazily built in-memory collections. It
 * writes changes to local storage and, for cloud-account users, to the remote account service
 * first, then sends a message such as DevicesUpdated or FavoriteViewsUpdated. SetCurrentUser
 * switches users: it clears both caches, disconnects and drops the previous user's data, pulls a
 * cloud user's devices and bookmarks page by page, and starts a timer that renews the login token.
 * Most methods that change data expect a current user to be set and the relevant cache to be
 * loaded. Remote error responses come back as false, while exceptions are rethrown as
 * ServiceConnectionException or UserDataSynchronizationException.
 */
using ZenbeTra.Core;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Extensions;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.Device;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Information;
using ZenbeTra.Services.CallazoAccount;
using ZenbeTra.Services.Message;
using ZenbeTra.Services.Storage;
using ZenbeTra.Services.User.Exceptions;
using ZenbeTra.Services.Storage.Exceptions;
using ZenbeTra.Web;
using ZenbeTra.Web.Extensions;
using ZenbeTra.Web.Requests;
using ZenbeTra.Web.Responses;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Timers;
using DynamicData;

namespace ZenbeTra.Services.User
{
    using Device = ZenbeTra.Models.Device;
    using User = ZenbeTra.Models.User;

    /// <summary>
    /// Holds per-session state (current user, two caches, renewal timer) that every method reads
    /// and writes; outside code learns of changes through IMessageService messages and the
    /// SettingsChanged event.
    /// </summary>
    public class UserService : IUserService
    {
        private const bool UseProductionRenewal = true;

        /// <summary>
        /// Lazily built cache of the current user's favorite views in Index order; null means not
        /// loaded, and SetCurrentUser sets it back to null so the next EnsureFavoriteViewsLoaded
        /// rebuilds it for the new user.
        /// </summary>
        private ObservableCollection<FavoriteView> _favoriteViews;

        /// <summary>
        /// Lazy device cache built from _currentUser.Devices by EnsureDevicesLoaded; null means not
        /// loaded. GetDevices() hands out this same instance, so callers see later Add, Remove and
        /// Clear calls on it.
        /// </summary>
        private ObservableCollection<Device> _devices;

        /// <summary>
        /// Login-renewal timer. Its Interval switches between RenewalTime after a successful
        /// refresh and RetryTime after a failed one or an offline sign-in.
        /// </summary>
        private System.Timers.Timer _timer;
        
        /// <summary>
        /// Milliseconds, as System.Timers.Timer expects: 10 × 60 × 1000 = 600000.
        /// </summary>
        private static double RetryTime => 10 * 60 * 1000; //10 minutes

        /// <summary>
        /// 4 × 60 × 60 × 1000 = 14400000 ms, the normal gap between token refreshes and the timer's
        /// initial interval.
        /// </summary>
        private static double RenewalTime => 4 * 60 * 60 * 1000; //4 hour

        /// <summary>
        /// 24 × 60 × 60 × 1000 = 86400000 ms: how long after the last successful refresh a failed
        /// renewal still counts as Offline rather than Expired.
        /// </summary>
        private static double MaxOfflineTime => 24 * 60 * 60 * 1000; //24 hours

        private IStorageService _storageService;

        private IMessageService _messageService;

        private IInformationService _informationService;

        private ICallazoAccountService _callazoAccountService;

        private IGlobalSettingsService _globalSettingsService;

        /// <summary>
        /// Not injected; resolved on first need through DependencyManager in SetCurrentUser or
        /// OnTimerElapsed, so it is null until then.
        /// </summary>
        private IAnalyticsService _analyticsService;

        /// <summary>
        /// Null while nobody is signed in. Most methods dereference it without a check, so
        /// SetCurrentUser or FindUserByEmail must have set it first.
        /// </summary>
        private User _currentUser;

        /// <summary>
        /// Raised by UpdateSettings with the new UserSettings as sender, and only when a current
        /// user exists.
        /// </summary>
        public event EventHandler SettingsChanged;

        public UserService(IStorageService storageService, IMessageService messageService, IInformationService informationService, ICallazoAccountService callazoAccountService, IGlobalSettingsService globalSettingsService)
        {
            _storageService = storageService;
            _messageService = messageService;
            _informationService = informationService;
            _callazoAccountService = callazoAccountService;
            _globalSettingsService = globalSettingsService;
            // The timer is created stopped; only SetCurrentUser starts it. AutoReset keeps it
            // firing every Interval until it is stopped.
            _timer = new System.Timers.Timer(RenewalTime);
            _timer.AutoReset = true;
            _timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// Returns the live cache, not a copy, after making sure it has been built.
        /// </summary>
        public async Task<ObservableCollection<FavoriteView>> GetFavoriteViews()
        {
            await EnsureFavoriteViewsLoaded();
            return _favoriteViews;
        }


        /// <summary>
        /// Adds one bookmark: remote first for a cloud user, then cache, storage and a
        /// FavoriteViewsUpdated message. Returns false only on a remote error response.
        /// </summary>
        public async Task<bool> AddFavoriteView(FavoriteView favoriteView)
        {
            await EnsureFavoriteViewsLoaded();
            // Ownership is set before ToWebModel and the storage write. A current user is
            // required: with none, EnsureFavoriteViewsLoaded leaves an empty cache and this line
            // throws NullReferenceException.
            favoriteView.User = _currentUser;
            favoriteView.UserId = _currentUser.Id;

            if (_currentUser.Type == UserType.CallazoAccount)
            {
                // The remote add happens first; when it reports an error the method returns false
                // before anything local changes, so cache and storage stay as they were.
                var request = new BookmarkAddRequest();

                try
                {
                    request.Add(favoriteView.ToWebModel());
                    var response = await _callazoAccountService.AddBookmarks(request);
                    if (response.IsError)
                    {
                        Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                        return false;
                    }
                    // The server's id for the new bookmark becomes ClouldId, or the local Id when
                    // the server gives none. Indexing [0] expects a one-item response; an empty
                    // one ends in the general catch below.
                    favoriteView.ClouldId = response[0].Id ?? favoriteView.Id;
                }
                catch (HttpRequestException httpEx)
                {
                    Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                    throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                    throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                }
            }
            // Cache, then storage, then the message, so listeners reacting to FavoriteViewsUpdated
            // already find the new entry in the cache.
            _favoriteViews.Add(favoriteView);
            await _storageService.AddFavoriteView(favoriteView);
            _messageService.Send("FavoriteViewsUpdated");
            return true;
        }

        /// <summary>
        /// Deletes a bookmark remotely for a cloud user, then from the cache, the user object and
        /// storage; returns false when no cached view matches.
        /// </summary>
        public async Task<bool> RemoveFavoriteView(FavoriteView favoriteView)
        {
            await EnsureFavoriteViewsLoaded();

            if (_currentUser.Type == UserType.CallazoAccount)
            {
                // The remote bookmark is addressed by ClouldId. The remote delete runs before the
                // local lookup, so a false result below can follow a successful remote delete.
                var request = new BookmarkDeleteRequest
                {
                    BookmarkIds = new List<int> { favoriteView.ClouldId }
                };

                try
                {
                    var response = await _callazoAccountService.DeleteBookmarks(request);

                    if (response.IsError)
                    {
                        Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                        return false;
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                    throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                    throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                }
            }

            // The cloud id is preferred when set, otherwise the local Id is used: a view with
            // ClouldId 0 and Id 7 matches the cached view whose Id is 7.
            var localFavoriteView = favoriteView.ClouldId != 0 ? _favoriteViews.AsParallel().FirstOrDefault(o => o.ClouldId == favoriteView.ClouldId) :
                                    _favoriteViews.AsParallel().FirstOrDefault(o => o.Id == favoriteView.Id);

            if (localFavoriteView != null)
            {
                // Removed from both the cache and the user's own FavoriteViews collection; storage
                // is then told using the caller's object, not the cached match.
                _favoriteViews.Remove(localFavoriteView);
                _currentUser.FavoriteViews.Remove(localFavoriteView);
                await _storageService.RemoveFavoriteView(favoriteView);
                _messageService.Send("FavoriteViewsUpdated");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces one cached view, matched by Id, after a remote update for a cloud user; returns
        /// false when the remote call reports an error or no cached view has that Id.
        /// </summary>
        public async Task<bool> UpdateFavoriteView(FavoriteView favoriteView)
        {
            await EnsureFavoriteViewsLoaded();

            if (_currentUser.Type == UserType.CallazoAccount)
            {
                var request = new BookmarkUpdateRequest { favoriteView.ToWebModel() };

                try
                {
                    var response = await _callazoAccountService.UpdateBookmarks(request);

                    if (response.IsError)
                    {
                        Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                        return false;
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                    throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                    throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                }
            }

            // Lookup here is by local Id only, not by ClouldId.
            var localFavoriteView = _favoriteViews.FirstOrDefault(o => o.Id == favoriteView.Id);

            if (localFavoriteView != null)
            {
                var index = _favoriteViews.IndexOf(localFavoriteView);
                // Replacing at the same index keeps the view's position and makes the
                // ObservableCollection raise a single replace notification.
                _favoriteViews[index] = favoriteView;
                await _storageService.UpdateFavoriteView(favoriteView);
                _messageService.Send("FavoriteViewsUpdated");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Bulk version: after the remote update, the given list becomes the whole cache, in the
        /// caller's order.
        /// </summary>
        public async Task<bool> UpdateFavoriteView(IList<FavoriteView> favoriteViews)
        {
            await EnsureFavoriteViewsLoaded();
            if (_currentUser.Type == UserType.CallazoAccount)
            {
                var request = new BookmarkUpdateRequest();
                foreach (var favoriteView in favoriteViews)
                {
                    request.Add(favoriteView.ToWebModel());
                }

                try
                {
                    var response = await _callazoAccountService.UpdateBookmarks(request);

                    if (response.IsError)
                    {
                        Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                        return false;
                    }

                    // Response items are matched to request items by position: response[i] sets
                    // favoriteViews[i].ClouldId. A shorter response leaves the remaining views
                    // unchanged; a longer one throws and is rethrown as
                    // UserDataSynchronizationException.
                    for (int i = 0; i < response.Count; i++)
                    {
                        favoriteViews[i].ClouldId = response[i].Id ?? favoriteViews[i].Id;
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                    throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                    throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                }
            }
            try
            {
                // The cache is cleared and refilled from the list rather than merged, so views not
                // in the list leave the cache. Storage gets one update per listed view and no
                // delete for the others.
                _favoriteViews.Clear();
                foreach (var favoriteView in favoriteViews)
                {
                    _favoriteViews.Add(favoriteView);
                    await _storageService.UpdateFavoriteView(favoriteView);
                }
                _messageService.Send("FavoriteViewsUpdated");
                return true;
            }
            catch (Exception e)
            {
                // A storage failure in the loop is logged and reported as false; the cache then
                // holds only the views added before the failure.
                Log.Error(e, nameof(UpdateFavoriteView));
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive substring filter on Name through ToUpper, e.g. search "cam" matches
        /// "Front Camera". Returns a new collection detached from the cache; a null search or
        /// device Name throws.
        /// </summary>
        public async Task<ObservableCollection<Device>> GetDevices(string search)
        {
            await EnsureDevicesLoaded();
            return new ObservableCollection<Device>(_devices.Where(x => x.Name.ToUpper().Contains(search.ToUpper())).ToList());
        }

        public async Task<ObservableCollection<Device>> GetDevices()
        {
            await EnsureDevicesLoaded();
            return _devices;
        }

        /// <summary>
        /// The serial match ignores case, so "ab12" finds a device stored as "AB12"; returns null
        /// when nothing matches.
        /// </summary>
        public async Task<Device> GetDevice(string serial)
        {
            return (await GetDevices()).FirstOrDefault(o => string.Equals(o.Serial, serial, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads _devices without loading it, so it depends on an earlier GetDevices or
        /// EnsureDevicesLoaded; with a null cache, Any throws.
        /// </summary>
        public bool HasDevice(Device device)
        {
            return _devices.Any(d => string.Equals(d.Serial, device.Serial, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Merges edited copies of existing devices into the cache by serial and saves the merged
        /// cached objects; incoming devices with no cached match are ignored.
        /// </summary>
        public async Task<bool> UpdateDevices(List<Device> device)
        {
            var ListUpdate = new List<Device>();
            
            await EnsureDevicesLoaded();
            // The cache is refilled from the current user's Devices so the merge below starts from
            // what the user object holds.
            _devices.Clear();
            _devices.AddRange(GetCurrentUser().Devices);
            
            var isSuccess = true;

            if (_devices != null)
            {
                if (_currentUser.Type == UserType.CallazoAccount)
                {
                    var request = new DeviceUpdateRequest();
                    var convertCameraDevice = new List<Device>();
                    convertCameraDevice.AddRange(device);
                    // NVD is reclassified before sending: more than one channel becomes NVR,
                    // otherwise IPC. For example, an NVD with 4 channels is sent as NVR, and one
                    // with a single channel as IPC.
                    convertCameraDevice.ForEach(x =>
                    {
                        if (x.DeviceType == DeviceType.NVD)
                        {
                            if (x.Channels.Count() > 1)
                            {
                                x.DeviceType = DeviceType.NVR;
                            }
                            else
                            {
                                x.DeviceType = DeviceType.IPC;
                            }
                        }
                    });
                    request.AddRange(device.Select(x => x.ToWebModel()));
                    try
                    {
                        var response = await _callazoAccountService.UpdateDevices(request);
                        if (response.IsError)
                        {
                            Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                            // Unlike most methods here, a remote error does not return at once;
                            // the flag skips the merge and the save below, and false is returned.
                            isSuccess = false;
                        }

                    }
                    catch (HttpRequestException httpEx)
                    {
                        Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                        throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                        throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                    }
                }
                if (isSuccess)
                {
                    // The async lambda contains no await, so each body runs to completion before
                    // ForEach moves to the next device.
                    device.ForEach(async x =>
                    {
                        // Incoming channels are put in Index order before they are compared.
                        x.Channels = new ObservableCollection<Channel>(x.Channels.OrderBy(f => f.Index));

                        var localDevice = _devices.FirstOrDefault(d => string.Equals(d.Serial, x.Serial, StringComparison.OrdinalIgnoreCase));

                        if (localDevice != null)
                        {
                            localDevice.Name = x.Name;
                            localDevice.Address = x.Address;
                            localDevice.AlternativeAddress = x.AlternativeAddress;
                            localDevice.DomainAddress = x.DomainAddress;
                            localDevice.ServicePort= x.ServicePort;
                            localDevice.HttpPort = x.HttpPort;
                            localDevice.UserName = x.UserName;
                            localDevice.Password = x.Password;
                            localDevice.Compatibility = x.Compatibility;
                            localDevice.AutoConnect = x.AutoConnect;
                            localDevice.DeviceType = x.DeviceType;
                            localDevice.UseAddress = x.UseAddress;
                            localDevice.UseAlternativeAddress = x.UseAlternativeAddress;
                            localDevice.UseCloudConnection = x.UseCloudConnection;
                            localDevice.UseDomainAddress = x.UseDomainAddress;
                      
                            // Every cached channel is compared with every incoming one, and
                            // properties are copied only when both have the same Index but
                            // different names, ignoring case. Cached index 2 "Cam 2" against
                            // incoming index 2 "Garage" becomes "Garage" with the incoming flags.
                            // A pair with equal names copies nothing, so a change to IsRecording
                            // or ConnectionType alone is not applied.
                            localDevice.Channels.OrderBy(c => c.Name).ToList().ForEach(c => {
                                x.Channels.OrderBy(v => v.Name).ToList().ForEach(v => {
                                    if (string.Equals(c.Name, v.Name, StringComparison.CurrentCultureIgnoreCase).Equals(false)) {
                                        if(c.Index == v.Index)
                                        {
                                            c.Name = v.Name;
                                            c.IsFisheye = v.IsFisheye;
                                            c.IsRecording = v.IsRecording;
                                            c.ConnectionType = v.ConnectionType;
                                            c.Index = v.Index;
                                            c.IsPlayingAudio = v.IsPlayingAudio;
                                        }
                                    }
                                });
                            });

                            // Only cached devices that matched are collected, so the storage write
                            // covers existing records only.
                            ListUpdate.Add(localDevice);
                            isSuccess = true;
                        }
                    });
                }
                if (isSuccess) {
                    // ContinueWith plus Unwrap makes the outer await wait for the inner async
                    // continuation as well as for the save itself.
                    await _storageService.UpdateDevices(ListUpdate).ContinueWith(async c =>
                    {
                        // A failed save is thrown on to the caller, and the cache is not rebuilt.
                        await c;
                        // After a successful save, the cache is dropped and rebuilt through
                        // GetDevices from _currentUser.Devices, and DevicesUpdated carries the
                        // caller's list.
                        _devices = null;
                        var devices = await GetDevices();
                        _devices = devices;
                        _messageService.Send("DevicesUpdated", device);
                    }).Unwrap();
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Prepares every device as a new record, registers them remotely for a cloud user, then
        /// stores them and appends them to the cache.
        /// </summary>
        public async Task<bool> AddDevices(List<Device> devices)
        {
            // GetDevices returns the live cache after loading it, so this assignment keeps the
            // same instance.
            if (_devices == null)
            {
                _devices = await GetDevices();
            }
            bool isSuccess = true;
            // Each device gets a fresh GUID Id and CloudId 0 whatever the caller set; its channels
            // are reset to Id 0, pointed back at the device and put in Index order.
            devices.ForEach(async device =>
            {
                device.Id = Guid.NewGuid().ToString();
                device.CloudId = 0;
                device.Channels.ToList().ForEach(c =>
                {
                    c.Id = 0;
                    c.Device = device;
                    c.DeviceId = device.Id;
                });
                device.Channels = new ObservableCollection<Channel>(device.Channels.OrderBy(x => x.Index));
                device.User = _currentUser;
                device.UserId = _currentUser.Id;

            });
            if (_currentUser.Type == UserType.CallazoAccount)
            {
                try
                {
                    var request = new DeviceAddRequest();
                    var convertCameraDevice = new List<Device>();
                    convertCameraDevice.AddRange(devices);
                    // Same NVD-to-NVR or IPC reclassification as in UpdateDevices, applied before
                    // the request is built.
                    convertCameraDevice.ForEach(d =>
                    {
                        if (d.DeviceType == DeviceType.NVD)
                        {
                            if (d.Channels.Count() > 1)
                            {
                                d.DeviceType = DeviceType.NVR;
                            }
                            else
                            {
                                d.DeviceType = DeviceType.IPC;
                            }
                        }
                    });
                    request.AddRange(convertCameraDevice.Select(d => d.ToWebModel()));
                    var result = await _callazoAccountService.AddDevices(request);
                    if (result.IsError)
                    {
                        Log.Error($"Error {result.StatusCode} when synchronizing Callazo Account: {result.Error?.Message} | Track: {result.Error?.Track}");
                        // An error response only sets the flag; the CloudId mapping below still
                        // runs, and the method returns false before any local write.
                        isSuccess = false;
                    }
                    devices.ForEach(x =>
                    {
                        // CloudId comes from the result row whose SerialNumber equals the device
                        // Serial exactly, case included, and is 0 when that Id is null. First
                        // throws when no row matches, which surfaces as
                        // UserDataSynchronizationException.
                        x.CloudId = (result.Where(c => c.SerialNumber == x.Serial).First().Id.GetValueOrDefault());
                    });
                }
                catch (HttpRequestException httpEx)
                {
                    Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                    throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                    throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                }
            }
            if (!isSuccess)
            {
                return false;
            }
            // Storage first, then cache, then one DevicesUpdated message carrying the whole list.
            await _storageService.AddDevices(devices);
            _devices.AddRange(devices);
            _messageService.Send("DevicesUpdated", devices);
            return true;
        }

        /// <summary>
        /// Single-device add. Unlike AddDevices, it keeps the caller's Id and channel order and
        /// resets only channels that have no Device yet.
        /// </summary>
        public async Task<bool> AddDevice(Device device)
        {
            if (_devices == null)
            {
                _devices = await GetDevices();
            }
            if (device.Channels != null)
            {
                foreach (var channel in device.Channels.Where(o => o.Device == null))
                {
                    channel.Id = 0;
                    channel.Device = device;
                    channel.DeviceId = device.Id;
                }
            }
            device.User = _currentUser;
            device.UserId = _currentUser.Id;

            if (_currentUser.Type == UserType.CallazoAccount)
            {
                try
                {
                    var request = new DeviceAddRequest { device.ToWebModel() };
                    var result = await _callazoAccountService.AddDevices(request);

                    if (result.IsError)
                    {
                        Log.Error($"Error {result.StatusCode} when synchronizing Callazo Account: {result.Error?.Message} | Track: {result.Error?.Track}");
                        return false;
                    }

                    // The first result's Id becomes CloudId, or 0 when it is null.
                    device.CloudId = result[0].Id.GetValueOrDefault();
                }
                catch (HttpRequestException httpEx)
                {
                    Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                    throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                    throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                }
            }
            await _storageService.AddDevice(device);
            _devices.Add(device);
            _messageService.Send("DevicesUpdated", device);
            return true;
        }

        /// <summary>
        /// Acts only when the device is in the loaded cache; Contains uses the device's equality,
        /// not the serial. Otherwise it returns false with no remote or storage call.
        /// </summary>
        public async Task<bool> RemoveDevice(Device device)
        {
            if (_devices != null && _devices.Contains(device))
            {
                if (_currentUser.Type == UserType.CallazoAccount)
                {
                    // The remote record is addressed by CloudId, and the delete must succeed
                    // before the cache and storage change.
                    var request = new DeviceDeleteRequest
                    {
                        VideoDeviceIds = new List<int> { device.CloudId }
                    };

                    try
                    {
                        var response = await _callazoAccountService.DeleteDevices(request);
                        
                        if (response.IsError)
                        {
                            Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                            return false;
                        }
                    }
                    catch (HttpRequestException httpEx)
                    {
                        Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                        throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                        throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                    }
                }
                _devices.Remove(device);
                await _storageService.RemoveDevice(device);
                // The Delete operation tag lets listeners tell a removal from the add and update
                // messages, which carry no operation.
                _messageService.Send("DevicesUpdated", device, CRUDOperation.Delete);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires a loaded cache and returns false doing nothing when it is null. One remote
        /// request deletes all CloudIds; only after it succeeds are devices removed one by one,
        /// each with its own message.
        /// </summary>
        public async Task<bool> RemoveDevices(List<Device> devices)
        {
            if (_devices != null)
            {
                if (_currentUser.Type == UserType.CallazoAccount)
                {
                    var request = new DeviceDeleteRequest
                    {
                        VideoDeviceIds = devices.Select(d => d.CloudId).ToList()
                    };

                    try
                    {
                        var response = await _callazoAccountService.DeleteDevices(request);

                        if (response.IsError)
                        {
                            Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                            return false;
                        }
                    }
                    catch (HttpRequestException httpEx)
                    {
                        Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                        throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                        throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                    }
                }
                foreach (var device in devices)
                {
                    _devices.Remove(device);
                    await _storageService.RemoveDevice(device);
                    _messageService.Send("DevicesUpdated", device, CRUDOperation.Delete);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Local-only removal with no remote call; returns true unless storage throws. Removal
        /// works on _devices, the current user's cache, after GetLocalUser has made sure the
        /// default user has settings and credentials stored.
        /// </summary>
        public async Task<bool> RemoveDevicesFromLocalUser(List<Device> devices)
        {
            await GetLocalUser();
            await EnsureDevicesLoaded();

            foreach (var device in devices)
            {
                _devices.Remove(device);
                await _storageService.RemoveDevice(device);
                _messageService.Send("DevicesUpdated", device, CRUDOperation.Delete);
            }
            return true;
        }

        /// <summary>
        /// Updates one cached device matched by serial. Unlike UpdateDevices, it also copies Serial
        /// but leaves AlternativeAddress, DomainAddress and channels as they are. Returns false
        /// when the cache is not loaded or no serial matches, even after a remote update.
        /// </summary>
        public async Task<bool> UpdateDevice(Device device)
        {
            if (_devices != null)
            {
                if (_currentUser.Type == UserType.CallazoAccount)
                {
                    var request = new DeviceUpdateRequest { device.ToWebModel() };

                    try
                    {
                        var response = await _callazoAccountService.UpdateDevices(request);

                        if (response.IsError)
                        {
                            Log.Error($"Error {response.StatusCode} when synchronizing Callazo Account: {response.Error?.Message} | Track: {response.Error?.Track}");
                            return false;
                        }
                    }
                    catch (HttpRequestException httpEx)
                    {
                        Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                        throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                        throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                    }
                }

                var localDevice = _devices.FirstOrDefault(d => string.Equals(d.Serial, device.Serial, StringComparison.OrdinalIgnoreCase));

                if (localDevice != null)
                {
                    localDevice.Name = device.Name;
                    localDevice.Address = device.Address;
                    localDevice.ServicePort = device.ServicePort;
                    localDevice.HttpPort = device.HttpPort;
                    localDevice.Serial = device.Serial;
                    localDevice.UserName = device.UserName;
                    localDevice.Password = device.Password;
                    localDevice.Compatibility = device.Compatibility;
                    localDevice.AutoConnect = device.AutoConnect;
                    localDevice.DeviceType = device.DeviceType;
                    localDevice.UseAlternativeAddress = device.UseAlternativeAddress;
                    localDevice.UseAddress = device.UseAddress;
                    localDevice.UseCloudConnection = device.UseCloudConnection;
                    localDevice.UseDomainAddress = device.UseDomainAddress;
                    

                    // The cached object is what gets stored, while the message carries the
                    // caller's device.
                    await _storageService.UpdateDevice(localDevice);
                    _messageService.Send("DevicesUpdated", device);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Settings are written to storage whether or not anyone is signed in. Only with a current
        /// user are they also attached to that user, whose record is then rewritten.
        /// </summary>
        public async Task<bool> UpdateSettings(UserSettings settings)
        {
            await _storageService.UpdateSettings(settings);

            if (_currentUser != null)
            {
                // Handlers run before _currentUser.Settings is replaced, so GetSettings inside a
                // handler still returns the old settings; the new ones arrive as sender.
                SettingsChanged?.Invoke(settings, EventArgs.Empty);
                _currentUser.Settings = settings;
                await _storageService.UpdateUser(_currentUser);
            }

            return true;
        }

        public async Task<UserSettings> GetSettings()
        {
            // Falls back to freshly built defaults, which are not stored.
            return await Task.FromResult(_currentUser?.Settings ?? GetDefaultSettings());
        }

        /// <summary>
        /// UserId is 0 when nobody is signed in; language and the photo, video and log paths come
        /// from the information service.
        /// </summary>
        public UserSettings GetDefaultSettings()
        {
            return new UserSettings
            {
                User = _currentUser,
                UserId = _currentUser?.Id ?? 0,
                ShowChannelInfo = ShowChannelInfo.Center,
                LogLevel = LogLevel.Info,
                VideoProportion = VideoProportion.Proportional,
                Language = _informationService.GetSystemLanguage(),
                PhotosPath = _informationService.GetPicturesPath(),
                VideosPath = _informationService.GetVideosPath(),
                LogPath = _informationService.GetLogPath(),
            };
        }

        /// <summary>
        /// Same pattern as UpdateSettings without the event: storage first, then the current user's
        /// copy and its record.
        /// </summary>
        public async Task<bool> UpdateCredentials(UserCredentials credentials)
        {
            await _storageService.UpdateCredentials(credentials);

            if (_currentUser != null)
            {
                _currentUser.Credentials = credentials;
                await _storageService.UpdateUser(_currentUser);
            }

            return true;
        }

        public async Task<UserCredentials> GetCredentials()
        {
            // With no current user, returns a new, empty UserCredentials that is attached to
            // nothing.
            return await Task.FromResult(_currentUser?.Credentials ?? new UserCredentials());
        }

        public async Task<User> GetLastLoggedUser()
        {
            try
            {
                // The last user's id is kept under the LoggedUser key. A missing user or any
                // exception removes the key, so the next start has no remembered user.
                var lastLoggedUser = _globalSettingsService.GetInt(nameof(GlobalSettingsEnum.LoggedUser));
                var user = await _storageService.GetUser(lastLoggedUser);
                if (user == null)
                {
                    _globalSettingsService.RemoveKey(nameof(GlobalSettingsEnum.LoggedUser));
                }
                return user;
            }
            catch
            {
                _globalSettingsService.RemoveKey(nameof(GlobalSettingsEnum.LoggedUser));
                return null;
            }
        }

        public void RemoveLastLoggedUser()
        {
            _globalSettingsService.RemoveKey(nameof(GlobalSettingsEnum.LoggedUser));
        }

        public User GetCurrentUser()
        {
            return _currentUser;
        }

        /// <summary>
        /// Loads the default user and fills in missing settings and credentials, saving each
        /// through UpdateUser, which writes only when Id is non-zero. It does not make this user
        /// current.
        /// </summary>
        public async Task<User> GetLocalUser()
        {
            var user = await _storageService.GetDefaultUser();

            if (user.Settings == null)
            {
                user.Settings = GetDefaultSettings();
                await UpdateUser(user);
            }

            if (user.Credentials == null)
            {
                user.Credentials = new UserCredentials();
                await UpdateUser(user);
            }

            return user;
        }

        /// <summary>
        /// Switches the signed-in user. Both caches are cleared and the timer stopped first, so
        /// nothing cached for the previous user survives.
        /// </summary>
        public async Task SetCurrentUser(User user)
        {
            _devices = null;
            _favoriteViews = null;
            _timer?.Stop();
            var deviceService = DependencyManager.GetService<IDeviceService>();
            var previousUser = _currentUser;

            // Offline sign-in: the user becomes current without disconnecting the previous user's
            // devices, remote logout, synchronization or analytics.
            if (user != null && user.Credentials?.CurrentAccess == AccessType.Offline)
            {
                _currentUser = user;
                // LastRefresh is reset to now, so the 24-hour offline window counts from this
                // sign-in.
                _currentUser.Credentials.LastRefresh = DateTime.Now;
                _globalSettingsService.SetInt(nameof(GlobalSettingsEnum.LoggedUser), user.Id);
                _messageService.Send("UserStatusChanged", _currentUser.Credentials.CurrentAccess);
                _timer?.Start();
                // Setting Interval on a running System.Timers.Timer restarts its countdown, so the
                // first refresh attempt comes RetryTime (10 minutes) after this.
                _timer.Interval = RetryTime;
                return;
            }

            // Every device of the previous user that is not Disconnected is disconnected before
            // the switch.
            if (_currentUser != null && _currentUser.Devices != null)
            {
                foreach (var device in _currentUser.Devices)
                {
                    if (device.ConnectionStatus != ConnectionStatus.Disconnected)
                    {
                        await deviceService.DisconnectDevice(device);
                    }
                }
            }

            // A previous cloud user is logged out and its locally stored devices and favorites are
            // dropped.
            if (_currentUser != null && _currentUser.Type == UserType.CallazoAccount)
            {
                await _callazoAccountService.Logout();
                await _storageService.DropDevicesForUser(_currentUser);
                await _storageService.DropFavoritesForUser(_currentUser);
            }

            _currentUser = user;

            // Signing out: LoggedUser is set to 0 and the method stops with caches cleared and the
            // timer stopped.
            if (_currentUser == null)
            {
                _globalSettingsService.SetInt(nameof(GlobalSettingsEnum.LoggedUser), 0);
                return;
            }

            if (user.Credentials == null)
            {
                user.Credentials = new UserCredentials();
            }

            if (user.Type == UserType.CallazoAccount)
            {
                // Synchronization needs _currentUser to be set already, as done above. A false
                // result throws, leaving the new user current with the timer stopped.
                if (!await SynchronizeAccount())
                {
                    Log.Error("Error Synchronizing User Data. UserService.cs:808");
                    throw new UserDataSynchronizationException("Error Synchronizing User Data.");
                }
                
                // Start keeps whatever Interval was last set, which may be RetryTime from an
                // earlier offline sign-in or failed refresh.
                _timer?.Start();
            }
            else
            {
                user.Credentials.CurrentAccess = AccessType.Local;
            }

            // Caches are built only now, after synchronization has filled storage for a cloud
            // user.
            await EnsureDevicesLoaded();
            await EnsureFavoriteViewsLoaded();

            _analyticsService ??= DependencyManager.GetService<IAnalyticsService>();
            // View data is sent only when switching from another user, not on the first sign-in.
            if(previousUser != null)
            {
                _analyticsService.SendViewData();
            }
            _analyticsService.RefreshInstanceToken();
            _analyticsService.SendDeviceData(user);
            // The id is saved for GetLastLoggedUser and the access state is broadcast last, once
            // everything else has succeeded.
            _globalSettingsService.SetInt(nameof(GlobalSettingsEnum.LoggedUser), user.Id);
            _messageService.Send("UserStatusChanged", _currentUser.Credentials.CurrentAccess);
        }

        /// <summary>
        /// Assigns the result, possibly null, straight to _currentUser, without the cache reset,
        /// device disconnects, timer or messages that SetCurrentUser performs.
        /// </summary>
        public async Task<User> FindUserByEmail(string email)
        {
            var user = await _storageService.GetUserByEmail(email);
            return _currentUser = user;
        }

        /// <summary>
        /// New users are always of the cloud-account type. GetDefaultSettings fills the settings'
        /// User and UserId from the user that is current at call time.
        /// </summary>
        public async Task<User> CreateUser(string name, string email)
        {
            var user = new User()
            {
                Name = name,
                Email = email,
                Type = UserType.CallazoAccount,
                Credentials = new UserCredentials(),
                Settings = GetDefaultSettings()
            };
            await _storageService.AddUser(user);
            return user;
        }

        /// <summary>
        /// Id 0 marks a user not yet in storage; such a user is not written and false is returned.
        /// </summary>
        public async Task<bool> UpdateUser(User user)
        {
            if (user.Id != 0)
            {
                await _storageService.UpdateUser(user);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no current user, the cache is replaced by an empty one on every call; otherwise it
        /// is built once from the user's Devices and kept until something sets it to null. It
        /// contains no await, so it completes synchronously.
        /// </summary>
        private async Task EnsureDevicesLoaded()
        {
            if (_currentUser == null)
            {
                _devices = new ObservableCollection<Device>();
            }
            else if (_devices == null)
            {
                try
                {
                    _devices = new ObservableCollection<Device>(_currentUser?.Devices ?? Enumerable.Empty<Device>());
                }
                catch (StorageKeyNotFoundException)
                {
                    // If reading the user's devices throws StorageKeyNotFoundException, an empty
                    // cache is used instead.
                    _devices = new ObservableCollection<Device>();
                }
            }
        }

        /// <summary>
        /// Same lazy rule as EnsureDevicesLoaded, for favorite views, with Index order applied
        /// while building.
        /// </summary>
        private async Task EnsureFavoriteViewsLoaded()
        {
            if (_currentUser == null)
            {
                _favoriteViews = new ObservableCollection<FavoriteView>();
            }
            else if (_favoriteViews == null)
            {
                try
                {
                    // Sorted by Index; the first view gets IsFirst and the last IsLast, so a
                    // single view gets both flags.
                    var ordered = _currentUser?.FavoriteViews?.OrderBy(f => f.Index);

                    if (ordered != null && ordered.Any())
                    {
                        ordered.First().IsFirst = true;
                        ordered.Last().IsLast = true;
                    }

                    _favoriteViews = new ObservableCollection<FavoriteView>(ordered ?? Enumerable.Empty<FavoriteView>());
                }
                catch (StorageKeyNotFoundException)
                {
                    _favoriteViews = new ObservableCollection<FavoriteView>();
                }
            }
        }

        /// <summary>
        /// Replaces the locally stored devices, then bookmarks, with the account's remote copies.
        /// Each list is read 30 items per page starting at page 1, and storage changes only after a
        /// whole list has been read without error.
        /// </summary>
        private async Task<bool> SynchronizeAccount()
        {
            if (_currentUser.Type == UserType.CallazoAccount)
            {
                int next = 1;
                var isError = false;
                var devices = new List<Device>();

                while (next > 0)
                {
                    try
                    {
                        var response = await _callazoAccountService.GetDevices(30, next);
                        if (response.IsError)
                        {
                            // A 404 ends paging without counting as an error; any other error
                            // status makes the method return false before storage changes.
                            isError = response.StatusCode != 404;
                            next = -1;
                            continue;
                        }
                        devices.AddRange(response.Results.Select(d => d.ToLocalModel()));
                        // Paging follows Next until it is null: page 1 with Next = 2, then page 2
                        // with Next null, takes two requests.
                        next = response.Next ?? -1;
                    }
                    catch (HttpRequestException httpEx)
                    {
                        Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                        throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                        throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                    }
                }

                if (isError)
                {
                    return false;
                }

                // Drop and re-add replaces the user's devices instead of merging. A bookmark
                // failure after this returns false with the new devices already stored.
                await _storageService.DropDevicesForUser(_currentUser);
                await _storageService.AddDevicesToUser(_currentUser, devices);

                next = 1;
                isError = false;
                var favorites = new List<FavoriteView>();

                while (next > 0)
                {
                    try
                    {
                        var response = await _callazoAccountService.GetBookmarks(30, next);
                        if (response.IsError)
                        {
                            isError = response.StatusCode != 404;
                            next = -1;
                            continue;
                        }
                        favorites.AddRange(response.Results.Select(f => f.ToLocalModel()));
                        next = response.Next ?? -1;
                    }
                    catch (HttpRequestException httpEx)
                    {
                        Log.Error(httpEx, "Exception when synchronizing data with Callazo Account.");
                        throw new ServiceConnectionException("Exception when synchronizing data with Callazo Account.", httpEx);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Exception when synchronizing data with Callazo Account.");
                        throw new UserDataSynchronizationException("Exception when synchronizing data with Callazo Account.", ex);
                    }
                }

                if (isError)
                {
                    return false;
                }

                await _storageService.DropFavoritesForUser(_currentUser);
                await _storageService.AddFavoritesToUser(_currentUser, favorites);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. As an async void method it cannot be awaited by
        /// any caller, so every exception is caught and logged here.
        /// </summary>
        private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                var response = await _callazoAccountService.RefreshLogin(_currentUser.Credentials.RefreshToken);

                // On 400 or 401 the analytics service is resolved if needed; when a last-valid
                // login time is stored, it is reported along with the current time.
                if (_analyticsService == null && (response.StatusCode == 401 || response.StatusCode == 400))
                    _analyticsService = DependencyManager.GetService<IAnalyticsService>();

                if (_analyticsService != null && (response.StatusCode == 401 || response.StatusCode == 400))
                {
                    var time = _globalSettingsService.GetString(GlobalSettingsEnum.LastLoginValid.ToString());

                    if (!string.IsNullOrEmpty(time))
                    {
                        // DateTime.Parse uses the current culture; a value it cannot read throws
                        // into the catch below, and the rest of the renewal is skipped.
                        var loginTime = DateTime.Parse(time);
                        var user = GetCurrentUser();

                        if (user != null)
                        {
                            _analyticsService.SendTimeValidationToken(user?.Type.ToString(), user?.Settings?.Language.ToString(), loginTime, DateTime.Now);
                        }

                    }
                }


                // On success all three new tokens are stored, LastRefresh restarts, the interval
                // returns to 4 hours, access becomes Cloud and the credentials are saved through
                // UpdateCredentials.
                if (response.Success)
                {
                    _currentUser.Credentials.AccessToken = response.AccessToken;
                    _currentUser.Credentials.SessionToken = response.SessionToken;
                    _currentUser.Credentials.RefreshToken = response.RefreshToken;
                    _currentUser.Credentials.LastRefresh = DateTime.Now;
                    _timer.Interval = RenewalTime;
                    _currentUser.Credentials.CurrentAccess = AccessType.Cloud;
                    await UpdateCredentials(_currentUser.Credentials);
                    _messageService.Send("UserStatusChanged", _currentUser.Credentials.CurrentAccess);
                }
                else
                {
                    // Failure keeps the old tokens and compares the time since LastRefresh with
                    // MaxOfflineTime: 23 hours gives Offline, 25 hours gives Expired. Either way
                    // the next try comes after RetryTime.
                    _currentUser.Credentials.CurrentAccess = (DateTime.Now - _currentUser.Credentials.LastRefresh).TotalMilliseconds < MaxOfflineTime ? AccessType.Offline : AccessType.Expired;
                    _timer.Interval = RetryTime;
                    _messageService.Send("UserStatusChanged", _currentUser.Credentials.CurrentAccess);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception when renewing Callazo Account login.");
            }
        }

        /// <summary>
        /// Declared inside the class, so the EventHandler used by SettingsChanged resolves to this
        /// nested delegate rather than System.EventHandler.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e);
    }
}
