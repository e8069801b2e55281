using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Dahua.NetSDK;
using Dahua.PlaySDK;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;

namespace ZenbeTra.Services.Device
{
	public partial class DeviceService : IDeviceService
	{
		internal class DownloadInfo
		{
			public Channel Channel { get; set; }

			public IVideoGridItem Component { get; set; }

			public Action<double> OnDownloadUpdated { get; set; }

			public Action<bool> OnDownloadFinished { get; set; }

			public DateTime LastUpdate { get; set; } = DateTime.MinValue;

			public int SdkPort { get; set; }

			public string FileName { get; set; }
		}

		/// <summary>
		/// One shared slot across all instances.
		/// </summary>
		private static System.Threading.SemaphoreSlim semaphore = new System.Threading.SemaphoreSlim(1);

		/// <summary>
		/// Login error codes treated as credential failures.
		/// </summary>
		private static readonly int[] CredentialErrors = new int[4] { 1, 2, 5, 6 };

		/// <summary>
		/// Keys are recorder model names; NVR itself maps to Hybrid while IPC and VIP map to NVR.
		/// </summary>
		private static readonly Dictionary<string, DeviceType> ModelToDeviceTypes = new Dictionary<string, DeviceType>
		{
			{
				"VIP",
				DeviceType.NVR
			},
			{
				"IPC",
				DeviceType.NVR
			},
			{
				"VP",
				DeviceType.NVR
			},
			{
				"MHDX",
				DeviceType.HVR
			},
			{
				"HDCVI",
				DeviceType.HVR
			},
			{
				"HVD",
				DeviceType.HVR
			},
			{
				"HDV",
				DeviceType.HVR
			},
			{
				"VD",
				DeviceType.HVR
			},
			{
				"DVR",
				DeviceType.HVR
			},
			{
				"NVD",
				DeviceType.Hybrid
			},
			{
				"NVR",
				DeviceType.Hybrid
			},
			{
				"UNKNOWN",
				DeviceType.Unknown
			},
			{
				"IMHDX",
				DeviceType.IMHDX
			},
			{
				"INVD",
				DeviceType.INVD
			},
			{
				"INVR",
				DeviceType.INVD
			},
			{
				"MVD",
				DeviceType.MVD
			},
			{
				"MNVD",
				DeviceType.MNVD
			}
		};

		/// <summary>
		/// Index 11 maps to Transparent, so that window is drawn with no visible colour.
		/// </summary>
		private static readonly Dictionary<int, Color> FisheyeWindowToColorMap = new Dictionary<int, Color>
		{
			{
				0,
				Color.Red
			},
			{
				1,
				Color.Green
			},
			{
				2,
				Color.Blue
			},
			{
				3,
				Color.Yellow
			},
			{
				4,
				Color.Purple
			},
			{
				5,
				Color.Aqua
			},
			{
				6,
				Color.DarkOrange
			},
			{
				7,
				Color.DeepPink
			},
			{
				8,
				Color.DarkRed
			},
			{
				9,
				Color.LightSeaGreen
			},
			{
				10,
				Color.Gold
			},
			{
				11,
				Color.Transparent
			}
		};

		/// <summary>
		/// Clears the two-way audio flag on the tile's visualization, its channel and that
		/// channel's device; each level is skipped when null, and an unknown port does nothing.
		/// </summary>
		public async Task StopAudioBidirectional(int port)
		{
			IVideoGridItem component = _componentService.GetComponentForPort(port);
			if (component?.CurrentVisualization != null)
			{
				component.CurrentVisualization.IsPlayingBidirectional = false;
			}

			if (component?.CurrentConnection?.Channel != null)
			{
				component.CurrentConnection.Channel.IsPlayingBidirectional = false;
				if (component.CurrentConnection.Channel.Device != null)
				{
					component.CurrentConnection.Channel.Device.IsPlayingBidirectional = false;
				}
			}
		}

#if OTHER_COPY // other copy; DeviceService.Callbacks.cs's is built (README)
		public async Task Disconnect(ZenbeTra.Models.Device device)
		{
			foreach (Channel channel in _repository.GetChannels().Where((Channel c) => c.DeviceId == device.Id))
			{
				// Each channel's teardown runs on the helper independently; TryLogout below is not
				// awaited against these posts, so logout can happen before the streams stop.
				ParallelHelper.Post(async delegate
				{
					foreach (IVideoGridItem component in _componentService.GetAllComponents().Where((IVideoGridItem f) => f.CurrentConnection?.Channel?.Id == channel.Id))
					{
						if (component == null)
						{
							continue;
						}

						component.CurrentVisualization.Status = ComponentStatus.NoStream;
						component.CurrentVisualization.ResetZoomDigital();
						component.CurrentConnection.IsConnected = false;
						StopAudioBidirectional(component.CurrentConnection.Channel.Device, true);
						if (component.ViewType == ViewType.RecordView)
						{
							await TryDisconnectChannelAsync(component.CurrentConnection.SDKPort, true);
						}

						// Remove the port's handle and its reverse mapping first, so later lookups
						// by port or handle stop finding this stream. An unknown port yields
						// handle 0.
						_handlers.TryRemove(component.CurrentConnection.SDKPort, out nint handle);
						_sdkPorts.TryRemove(handle, out int _);
						_componentForPort.TryRemove(component.CurrentConnection.SDKPort, out IVideoGridItem _);
						// Non-short-circuit | so every teardown step runs even when an earlier one
						// fails; any single failure logs the warning.
						if (!PlaySDKNative.PLAY_Stop(component.CurrentConnection.SDKPort) | !NetSDKNative.CLIENT_StopRealPlayEx(handle) | !PlaySDKNative.PLAY_CloseStream(component.CurrentConnection.SDKPort) | !ReleasePort(component.CurrentConnection.SDKPort))
						{
							ZenbeTra.Logging.Log.Warning($"Could not stop the channel {channel.Index}, port {component.CurrentConnection.SDKPort}");
						}
						else
						{
							ZenbeTra.Logging.Log.Info($"Channel {channel.Index}, port {component.CurrentConnection.SDKPort} stopped successfully.");
						}

						if (component.CurrentConnection.Channel != null)
						{
							component.CurrentConnection.Channel.ConnectedPorts.Remove(component.CurrentConnection.SDKPort);
						}
					}
				});
			}

			await TryLogout(device);
		}
#endif

		public async Task<bool> Connect(Channel channel, IVideoGridItem component, StreamType streamType)
		{
			if (channel == null)
			{
				return false;
			}

			ZenbeTra.Logging.Log.Info("Connecting to channel {0} on {1}", channel.Index, channel.Device?.Serial);
			int channelNumber = 0;
			ZenbeTra.Models.Device device = channel.Device;
			if (component == null)
			{
				NoViewsAvailableException exception = new NoViewsAvailableException(null);
				ZenbeTra.Logging.Log.Error(exception, "No views available for channel {0} on {1}", channel.Index, channel.Device?.Serial);
				throw exception;
			}

			ParallelHelper.Post(delegate
			{
				// A tile still Connecting drops to NoStream; any other state is marked Error
				// before the new connection is queued.
				component.CurrentVisualization.Status = ((component.CurrentVisualization.Status == ComponentStatus.Connecting) ? ComponentStatus.NoStream : ComponentStatus.Error);
				component.CurrentVisualization.IsPTZActive = false;
				component.CurrentVisualization.IsPlayingAudio = false;
			});
			// Channel number is always 0 here and the last three arguments are fixed; only
			// IsSuccess of the queued result is returned.
			return (await QueueConnectionAsync(channel, channelNumber, device.LoginId, component, streamType, false, false, 1)).IsSuccess;
		}

		private void OnComponentVideoStarted(IVideoGridItem component)
		{
			if (!component.CurrentVisualization.Active)
			{
				return;
			}

			ComponentStatus status = component.CurrentVisualization.Status;
			// Only a tile in Loading or None moves to Ok, so a later video-started event cannot
			// overwrite Error or NoStream.
			if (status != ComponentStatus.Loading && status != ComponentStatus.None)
			{
				return;
			}

			component.CurrentVisualization.Status = ComponentStatus.Ok;
			ParallelHelper.Post(delegate
			{
				// Only VPN and P2P devices start a tracked session; bounceConnection is true only
				// for VPN.
				if (component.CurrentConnection.Channel.Device.ConnectionType == Connection.VPN)
				{
					_videoSessionTracker.StartSession(component.CurrentConnection.Channel.Id.ToString(), bounceConnection: true);
				}

				if (component.CurrentConnection.Channel.Device.ConnectionType == Connection.P2P)
				{
					_videoSessionTracker.StartSession(component.CurrentConnection.Channel.Id.ToString(), bounceConnection: false);
				}
			});
			component.CurrentData.Rendering = true;
			if (component.ViewType == ViewType.LiveView && component.CurrentConnection?.Channel != null)
			{
				component.CurrentConnection.Channel.IsOnLiveView = true;
			}
			else if (component.ViewType == ViewType.RecordView && component.CurrentConnection?.Channel != null)
			{
				component.CurrentConnection.Channel.IsOnRecordView = true;
			}

			// Width over height of the decoded frame, e.g. 1920/1080 gives about 1.778. A zero
			// height gives infinity or NaN.
			double nativeAspectRatio = (double)component.CurrentData.Width / (double)component.CurrentData.Height;
			component.CurrentVisualization.NativeAspectRatio = nativeAspectRatio;
			// With aspect ratio disabled the native ratio is pinned to a fixed 1.4666 rather than
			// the frame's ratio.
			if (component.AspectRatio == AspectRatio.Disabled)
			{
				component.CurrentVisualization.NativeAspectRatio = 1.4666;
			}

			// Native is resolved once, on first video, into Proportional or Disabled from the
			// user's VideoProportion setting; the settings task is blocked on with Result.
			if (component.AspectRatio == AspectRatio.Native)
			{
				component.AspectRatio = ((_userService.GetSettings().Result.VideoProportion == VideoProportion.Proportional) ? AspectRatio.Proportional : AspectRatio.Disabled);
			}
		}
	}
}
