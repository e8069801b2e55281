/*
 * Keeps an in-memory registry of video grid items and answers count and lookup queries filtered by
 * view type and by the enabled and on-grid flags. It also pauses and restarts the streams behind
 * those items through a device service. That service is fetched from DependencyManager the first
 * time it is needed. Restarting runs on a background task: it reads the item's state through the
 * dispatcher, starts live or recorded playback, and on failure shows a localized toast and stops
 * the channel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using ZenbeTra.Core;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Device;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.Toast;

namespace ZenbeTra.Services.Component
{
    public class ComponentService : IComponentService
    {
        #region Fields

        /// <summary>
        /// Stays null until DeactivateComponent or ReactivateComponent first runs; it is then
        /// fetched from DependencyManager and reused.
        /// </summary>
        private IDeviceService _deviceService;

        private IToastService _toastService;

        /// <summary>
        /// The bag has no order and cannot remove single items, so only DeleteComponents empties
        /// it.
        /// </summary>
        private readonly ConcurrentBag<IVideoGridItem> _components = new ConcurrentBag<IVideoGridItem>();

        #endregion Fields

        #region Constructor

        public ComponentService(IToastService toastService)
        {
            _toastService = toastService;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Counts items that are on the grid, while TotalComponents counts enabled items, so the
        /// two can differ for the same type.
        /// </summary>
        public int AvailableComponents(ViewType type)
        {
            return _components
                .Count(c => c.IsOnGrid && c.ViewType == type);
        }

        public int TotalComponents(ViewType type)
        {
            return _components
                .Count(c => c.IsEnabled && c.ViewType == type);
        }

        public bool RegisterComponent(IVideoGridItem item)
        {
            _components.Add(item);
            // Duplicates are not checked: registering one item twice makes it count twice in every
            // query.
            return true;
        }

        public IVideoGridItem GetComponentForPort(int sdkport)
        {
            // Returns null when no item matches; if two items share a port, which one is returned
            // is unspecified because the bag has no order. Every item needs a non-null
            // CurrentConnection or this throws.
            return _components.FirstOrDefault(c => c.CurrentConnection.SDKPort == sdkport);
        }

        public IVideoGridItem GetComponentForIndex(int index, ViewType type)
        {
            return _components.FirstOrDefault(c => c.IsEnabled && c.Index == index && c.ViewType == type);
        }

        public IEnumerable<IVideoGridItem> GetComponents(int startIndex, int count, ViewType type)
        {
            // The Take size assumes enabled indexes run from 0 without gaps: with 10 enabled items
            // indexed 0 to 9, startIndex 8 and count 4 gives min(10 - 8, 4) = 2, which yields
            // items 8 and 9. A negative size yields nothing.
            return _components.Where(c => c.IsEnabled && c.Index >= startIndex && c.ViewType == type)
                .OrderBy(c => c.Index)
                .Take(Math.Min((TotalComponents(type) - startIndex), count));
        }

        public IEnumerable<IVideoGridItem> GetAllComponents()
        {
            // Enumerating a ConcurrentBag walks a snapshot, so items registered during iteration
            // are not seen.
            return _components.AsEnumerable();
        }

        public List<IVideoGridItem> GetAllComponentsConcurrent()
        {
            // Selects items that are disconnected or loading, plus paused items only in live view,
            // and builds the list at once.
            return _components
                    .Where(c => c.CurrentVisualization.Status == ComponentStatus.Disconnected
                                || c.CurrentVisualization.Status == ComponentStatus.Loading
                                || (c.CurrentVisualization.Status == ComponentStatus.Paused && c.ViewType == ViewType.LiveView))
                    .ToList();
        }

        public IEnumerable<IVideoGridItem> GetAllActiveComponents()
        {
            // Deferred query: it is evaluated again on each enumeration.
            return _components.Where(c => c.IsOnGrid).AsEnumerable();
        }

        public async Task DeactivateComponent(IVideoGridItem component)
        {
            // Only active visualizations are paused. Carousel items pause file playback and all
            // other items pause their channel.
            if (component.CurrentVisualization.Active)
            {
                if(_deviceService == null)
                {
                    _deviceService = DependencyManager.GetService<IDeviceService>();
                }

                if (component.ViewType == ViewType.Carrousel)
                {
                    _deviceService.PausePlayback(component.CurrentConnection.SDKPort);
                }
                else
                {
                    _deviceService.PauseChannel(component.CurrentConnection.SDKPort);
                }
            }
        }

        public Task ReactivateComponent(IVideoGridItem component)
        {
            // Runs on the thread pool, so the item's own properties are read and written through
            // ParallelHelper on the dispatcher.
            return Task.Run(async () =>
            {
                if (_deviceService == null)
                {
                    _deviceService = DependencyManager.GetService<IDeviceService>();
                }

                if (component.CurrentConnection.Channel != null)
                {
                    // Stays false when the view is neither live nor search, or after an exception.
                    // In both cases the check below shows ErrorPlay and calls StopChannel.
                    bool connected = false;
                    try
                    {
                        // Posted without waiting, so Loading may be set after playback has already
                        // begun.
                        ParallelHelper.Post(() => { component.CurrentVisualization.Status = ComponentStatus.Loading; });
                        bool isLive = false, isRecord = false;
                        StreamType type = StreamType.Subtype1;
                        // The defaults above are replaced by the item's values once this
                        // dispatcher call completes.
                        await ParallelHelper.InvokeAsync(() =>
                        {
                            isLive = component.ViewType == ViewType.LiveView;
                            isRecord = component.ViewType == ViewType.Search;
                            type = component.CurrentVisualization.StreamType;
                        }, DispatcherPriority.MaxValue);
                        if (isLive)
                        {
                            connected = await _deviceService.PlayChannel(component.CurrentConnection.Channel, component, type);
                        }
                        else if (isRecord)
                        {
                            // These defaults are overwritten from CurrentRecord before the
                            // interval playback starts.
                            DateTime startTime = DateTime.MinValue;
                            DateTime endTime = DateTime.MaxValue;
                            DateTime currentTime = DateTime.Now;
                            await ParallelHelper.InvokeAsync(() =>
                            {
                                startTime = component.CurrentRecord.StartTime;
                                endTime = component.CurrentRecord.EndTime;
                                currentTime = component.CurrentRecord.CurrentTime;
                            }, DispatcherPriority.MaxValue);
                            connected = await _deviceService.PlayChannelInterval(component.CurrentConnection.Channel, component, startTime, endTime, currentTime, type);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Prefers the inner exception's message, since the device errors checked
                        // below arrive wrapped.
                        Log.Error("Error when reconnecting: {0}", ex.InnerException?.Message ?? ex.Message);
                        if (ex.InnerException != null)
                        {
                            // Picks the toast text from the inner exception type. Any other type,
                            // or no inner exception, falls back to ErrorPlay.
                            if (ex.InnerException is CouldNotConnectToDeviceException)
                            {
                                await _toastService.Show(Localizer.Instance["ErrorConnection"], 5, MessageType.Error);
                            }
                            else if (ex.InnerException is CouldNotPlayException)
                            {
                                await _toastService.Show(Localizer.Instance["ErrorPlay"], 5, MessageType.Error);
                            }
                            else if (ex.InnerException is FisheyeException)
                            {
                                await _toastService.Show(Localizer.Instance["ErrorFisheye"], 5, MessageType.Error);
                            }
                            else
                            {
                                await _toastService.Show(Localizer.Instance["ErrorPlay"], 5, MessageType.Error);
                            }
                        }
                        else
                        {
                            await _toastService.Show(Localizer.Instance["ErrorPlay"], 5, MessageType.Error);
                        }
                        _deviceService.StopChannel(component.CurrentConnection.SDKPort, true);
                    }

                    if (!connected)
                    {
                        await _toastService.Show(Localizer.Instance["ErrorPlay"], 5, MessageType.Error);
                        _deviceService.StopChannel(component.CurrentConnection.SDKPort, true);
                    }
                }
                else
                {
                    // Without a channel, only carousel items are resumed, by replaying their
                    // recorded file.
                    if (component.ViewType == ViewType.Carrousel)
                    {
                        ParallelHelper.Post(async () =>
                        {
                            // Checked inside the posted callback because CurrentRecord is read
                            // later, when the dispatcher runs it.
                            if (component.CurrentRecord == null)
                            {
                                return;
                            }
                            // The playback position is captured before PlayFile so it can be
                            // restored afterwards.
                            var time = component.CurrentRecord.CurrentTime;
                            await _deviceService.PlayFile(component.CurrentRecord.FilePath, ViewType.Carrousel);
                            _deviceService.SetPlaybackTime(component.CurrentConnection.SDKPort, time); // Workaround to reset timestamp on frame (there's a bug on SDK when risizing grid)
                        }, DispatcherPriority.MaxValue);
                    }
                }
            });
        }

        /// <summary>
        /// Plain property; setting it does not register the item in the bag.
        /// </summary>
        public IVideoGridItem CurrentComponent { get; set; }

        /// <summary>
        /// Builds the grid from the items on the grid at the moment of the call.
        /// </summary>
        public ComponentGrid GetCurrentGrid() => new(GetAllActiveComponents().ToList());

        public void DeleteComponents()
        {
            // After clearing, lookups return null and counts return zero until items are
            // registered again.
            _components.Clear();
        }

        #endregion Public Methods
    }
}
