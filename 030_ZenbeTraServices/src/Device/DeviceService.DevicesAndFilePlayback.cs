using static Dahua.NetSDK.NETClient;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Avalonia.Controls;
using Avalonia.Threading;
using ZenbeTra.Core;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.Tunneling.Exceptions;
using static ZenbeTra.Core.Parallel.ParallelHelper;
using ZenbeTra.Core.Extension;
using Dahua.PlaySDK;
using Dahua.NetSDK;
using System.Runtime.Versioning;
using ZenbeTra.Models.Extensions;

namespace ZenbeTra.Services.Device;
public partial class DeviceService : IDeviceService
{
	public DeviceType GetDeviceTypeForModel(string model)
	{
		// A blank model gives NotFound. A non-blank model with no prefix match is treated as a
		// network recorder.
		if (string.IsNullOrWhiteSpace(model))
		{
			return DeviceType.NotFound;
		}

		// found the dvr type
		if (ModelToDeviceTypes.Any(q => model.ToUpper().StartsWith(q.Key)))
		{
			return ModelToDeviceTypes.First(q => model.ToUpper().StartsWith(q.Key)).Value;
		}

		// if the model isn't a match, its a NVR
		return DeviceType.NetworkVideoRecorder;
	}

	/// <summary>
	/// Updates the device with the latest data from the device.
	/// </summary>
	/// <param name="device">The device to update.</param>
	/// <param name="loginId">The login ID of the device.</param>
	/// <returns>A tuple containing a boolean indicating whether the device was updated or not.</returns>
	private (bool, Models.Device) UpdateDevice(Models.Device device, IntPtr loginId)
	{
		var sysAttr = new DHDEV_SYSTEM_ATTR_CFG();

		var queryConfig = false;
		var changed = false;

		var tries = 0;
		// This tries up to 3 times, sleeping 500 ms after each failure, which is about 1.5 s of
		// sleep plus timeouts. A failure does not throw; the device is simply not marked online.
		while (queryConfig == false && tries < 3)
		{
			queryConfig = NetSDKHelper.QueryDevConfig(loginId, EM_DEV_CFG_TYPE.DEVICE, 0, ref sysAttr, 1000);

			tries++;

			if (!queryConfig)
			{
				Thread.Sleep(500);
			}
		}

		// Succeeds in requesting device information, this implies that the device is online.
		if (queryConfig)
		{
			device.IsDeviceOnline = true;
		}

		var channels = new List<Channel>();

		// Get device info if it's available
		var hasDeviceInfo = false;
		var getDeviceInfoTries = 0;
		// The device info entry for this loginId may arrive a little later. The code waits up to 3
		// tries at 500 ms each, then throws CouldNotConnectToDeviceException with code 0.
		do
		{
			hasDeviceInfo = _deviceInfo.TryGetValue(loginId, out var _);

			getDeviceInfoTries++;

			if (!hasDeviceInfo)
			{
				Thread.Sleep(500);
			}
		} while (!hasDeviceInfo && getDeviceInfoTries < 3);

		if (!hasDeviceInfo)
		{
			Log.Error("Unable to retrieve the NET_DEVICEINFO_Ex from the collection.");

			device.IsDeviceOnline = false;
			device.ConnectionStatus = ConnectionStatus.StreamError;
			device.ConnectionType = Connection.Unknown;

			throw new CouldNotConnectToDeviceException(device, 0, null);
		}

		_deviceInfo.TryGetValue(loginId, out var deviceInfo);

		var channelNum = deviceInfo.nChanNum;

		// This allots 32 bytes of name space per channel. For example, 16 channels gives a
		// 512-byte buffer.
		var nBufSize = 32 * channelNum;
		var buf = Marshal.AllocHGlobal(nBufSize);
		var vecChlName = new byte[nBufSize];

		NetSDKNative.CLIENT_QueryChannelName(loginId, buf, nBufSize, ref channelNum, 3000);

		Marshal.Copy(buf, vecChlName, 0, nBufSize);
		Marshal.FreeHGlobal(buf);

		// Check if its the correct device
		if (!string.IsNullOrEmpty(deviceInfo.sSerialNumber))
		{
			if (!string.IsNullOrEmpty(device?.Serial))
			{
				// A serial that differs from the stored one means a different device answered. It
				// is rejected with code -20 unless the device is cloud-limited.
				if (deviceInfo.sSerialNumber != device?.Serial && !device.IsCloudLimited)
				{
					device.IsDeviceOnline = false;
					device.ConnectionStatus = ConnectionStatus.StreamError;
					device.ConnectionType = Connection.Unknown;

					Log.Error($"Invalid device: deviceInfo.sSerialNumber:{deviceInfo.sSerialNumber}|device.Serial:{device?.Serial}|device.IsCloudLimited:{device?.IsCloudLimited}");

					throw new CouldNotConnectToDeviceException(device, -20, null);
				}
			}
		}

		var channelNames = GetChannelNames(loginId, deviceInfo.nChanNum);

		if (channelNames == null)
		{
			channelNames = [];

			for (var index = 0; index < deviceInfo.nChanNum; index++)
			{
				var channelName = GetChannelNamesForIndex(loginId, index);

				if (!string.IsNullOrEmpty(channelName))
				{
					channelNames.Add(channelName);
				}
				else
				{
					var name = $"{Localizer.Instance["CommonChannel"]} {index + 1}";
					channelNames.Add(name);
				}
			}
		}

		Log.Info("Got info for {0} - Channels: {1}", device.Address ?? device.Serial, deviceInfo.nChanNum);

		// Update channel count
		channelNum = device.Channels?.Count ?? 0;

		if (channelNames != null)
		{
			// This indexes channelNames up to nChanNum. A list from GetChannelNames that is
			// shorter than nChanNum would throw.
			for (ushort index = 0; index < deviceInfo.nChanNum; index++)
			{
				Channel channel = null;

				if (device.Channels != null && index >= device.Channels.Count)
				{
					channel = new Channel();
				}
				else
				{
					channel = device.Channels == null ? new Channel() : device.Channels[index];
				}

				if (index < channelNum)
				{
					var currentName = channel.Name;

					if (channelNames[index] != null)
					{
						channel.Name = channelNames[index];
					}
					else
					{
						channel.Name = $"{Localizer.Instance["CommonChannel"]} {index + 1}";
					}

					// If the channel name changed, mark the device as changed
					if (currentName != channel.Name)
					{
						changed = true;
					}
				}
				else
				{
					changed = true;

					if (channelNames[index] != null)
					{
						channel.Name = channelNames[index];
					}
					else
					{
						channel.Name = $"{Localizer.Instance["CommonChannel"]} {index + 1}";
					}

					channel.Index = index;
					channel.Device = device;
				}

				channels.Add(channel);
			}

			ushort count = 0;
			// Indexes are renumbered from 0 in list order, overwriting any Index assigned above.
			channels.ToList().ForEach(x =>
				{
					x.Index = count++;
					return;
				}
			);

			device.Channels = new System.Collections.ObjectModel.ObservableCollection<Channel>(channels.ToList());
		}
		else
		{
			for (ushort index = 0; index < deviceInfo.nChanNum; index++)
			{
				Channel channel = device.Channels == null ? new Channel() : device.Channels[index];
				channel.Name = $"{Localizer.Instance["CommonChannel"]} {index + 1}";
				channel.Index = index;

				if (index < channelNum)
				{
					var currentName = channel.Name;

					// If the channel name changed, mark the device as changed
					if (currentName != channel.Name)
					{
						changed = true;
					}
				}

				channels.Add(channel);

				channel.Device = device;
			}

			device.Channels = new System.Collections.ObjectModel.ObservableCollection<Channel>(channels);

		}

		// Save the serial
		if (device.Serial != deviceInfo.sSerialNumber && !device.IsCloudLimited && !string.IsNullOrWhiteSpace(deviceInfo.sSerialNumber))
		{
			device.Serial = deviceInfo.sSerialNumber;

			changed = true;
		}

		// cannot have an empty serial
		if (string.IsNullOrWhiteSpace(device.Serial))
		{
			// When no serial is reported, a random GUID is used instead so Serial is never empty,
			// and cloud connection is turned off.
			device.Serial = Guid.NewGuid().ToString();
			device.UseCloudConnection = false;

			changed = true;
		}

		// Device Type
		var deviceType = GetDeviceType(device, loginId, sysAttr, ref changed);

		if (device.DeviceType != deviceType)
		{
			device.DeviceType = deviceType;
			changed = true;
		}

		return (changed, device);
	}

	private DeviceType GetDeviceType(Models.Device device, IntPtr loginId, DHDEV_SYSTEM_ATTR_CFG cfg,
		ref bool changed)
	{
		var deviceModel = cfg.szDevType;

		// Fallback for older firmware (might not work)
		if (deviceModel == null)
		{
			deviceModel = NetSDKHelper.GetDeviceType(loginId);
		}

		if (device.Model != deviceModel)
		{
			device.Model = deviceModel;

			changed = true;
		}

		return GetDeviceTypeForModel(device.Model);
	}

	private string GetChannelNamesForIndex(IntPtr loginId, int index)
	{
		AV_CFG_ChannelName channelName = new AV_CFG_ChannelName();

		object obData = new object();

		channelName.nStructSize = Marshal.SizeOf(typeof(AV_CFG_ChannelName));

		// Get the channel name from config request
		obData = channelName;

		var success = GetNewDevConfig(loginId, index, "ChannelTitle", ref obData,
			typeof(AV_CFG_ChannelName), 5000);

		if (!success)
		{
			return null;
		}

		channelName = (AV_CFG_ChannelName)obData;

		if (channelName.szName != null)
		{
			return System.Text.Encoding.ASCII.GetString(channelName.szName).TrimEnd('\0');
		}

		return null;
	}

	public bool TryRemoveDevicesLostConnection(Models.Device device)
	{
		return _devicesLostConnection.TryRemove(device.Id, out _);
	}

	/// <summary>
	/// Retry a reconnection to a device after a timer has elapsed.
	/// </summary>
	/// <param name="device">The device to reconnect to.</param>
	private async Task<bool> ReTryReconnection(Models.Device device)
	{
		if (device == null)
		{
			return false;
		}

		var waitTime = new TimeSpan(0, 0, 0);

		var connected = false;

		if (waitTime.TotalSeconds >= 60)
		{
			await Task.Delay(waitTime);
		}

		if (!_devicesLostConnection.ContainsKey(device.Id))
		{
			// device is connected
			if (GetDeviceInfo(device))
			{
				connected = true;
			}

			connected = false;
		}

		try
		{
			device.ConnectionType = Connection.Unknown;

			var result = ReLoginDevice(device, false);

			// A null result counts as not connected.
			connected = result?.IsSuccess ?? false;

			device.LoginId = result.LoginId;

			if (connected == true)
			{
				connected = true;
			}
			else
			{
				connected = false;
			}
		}
		catch (CouldNotConnectToDeviceException dex)
		{
			Log.Error(dex, "Error connecting to device: {0}", dex.Message);

			// Only credential error codes show a toast. Other connect errors are logged and the
			// method returns false.
			if (CredentialErrors.Contains(dex.ErrorCode))
			{
				_ = Task.Run(() => _toastService.Show(
					string.Format(Localizer.Instance["DeviceCredentials"], device.Name), 5, MessageType.Error));

				connected = false;
			}
		}
		catch (FailedTunnelException tex)
		{
			Log.Error(tex, "Could not reconnect to the tunnel - Device {0} - Error {1}", device, tex.ErrorCode);

			// Tunnel error -5 is reported as a credential problem.
			if (tex.ErrorCode == -5)
			{
				_ = Task.Run(() => _toastService.Show(
					string.Format(Localizer.Instance["DeviceCredentials"], device.Name), 5, MessageType.Error));

				return false;
			}
		}
		finally
		{
			if (waitTime.TotalSeconds <= 60)
			{
				waitTime = waitTime.Add(new TimeSpan(0, 0, 15));
			}
		}

		if (connected)
		{
			_ = Task.Run(() =>
				_toastService.Show(string.Format(Localizer.Instance["DeviceConnected"], device.Name), 5, MessageType.Success)
			);

			// The device leaves the lost-connection set only after a successful relogin.
			_devicesLostConnection.TryRemove(device.Id, out _);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Connects all channels to their respective components and returns a list of any channels that failed to connect.
	/// </summary>
	/// <param name="device">The device whose channels are to be connected.</param>
	/// <returns>A list of <see cref="ChannelResult"/> objects representing channels that failed to connect, or null if an error occurred.</returns>
	private async Task<List<ChannelResult>?> ConnectChannels(Models.Device device)
	{
		try
		{
			var components = _componentService.GetAllComponents();
			var previousConnections = components.Select(c => (Component: c, Connection: c.CurrentConnection)).ToList();

			await InvokeAsync(async () =>
			{
				foreach (var component in components)
				{
					component.Status = ComponentStatus.Disconnected;
					component.CurrentConnection = null;
					component.HideControls();
				}
			});

			var channelListError = new List<ChannelResult>();
			ChannelResult channelResult = null;

			Channel channel = null;
			var sdkPort = 0;
			var loginId = IntPtr.Zero;
			var streamType = StreamType.MainStream;
			var isContinue = false;

			// Components are processed in SDK port order.
			foreach (var (component, connection) in previousConnections.OrderBy(p => p.Connection?.SDKPort))
			{
				isContinue = false;

				// don't attempt to reassign to an already active component
				await InvokeAsync(async () =>
				{
					if (component.CurrentConnection?.IsConnected == true)
					{
						isContinue = true;
						return;
					}
				});

				// Only this device's channels are connected here, with its new login.
				if (isContinue || connection?.Channel?.Device?.Serial != device.Serial)
				{
					continue;
				}

				channel = connection.Channel;
				sdkPort = connection.SDKPort;
				loginId = device.LoginId;

				Log.Info($"Connecting to channel {component.CurrentConnection?.Channel?.Name}, index {component.CurrentConnection?.Channel?.Index} on device {device.Name}");

				channelResult = await QueueConnectionAsync(
					channel,
					sdkPort,
					loginId,
					component,
					streamType,
					isRecording: false,
					isReconnect: true,
					priority: 5);

				// Each channel is recorded in the failure list at most once, and it is removed
				// from the list if a later attempt succeeds.
				if (!channelResult.IsSuccess)
				{
					if (!channelListError.Where(c => c.ChannelId == channelResult.ChannelId).Any())
					{
						channelListError.Add(channelResult);
					}

					continue;
				}

				channel.Status = ComponentStatus.Connected;

				channelListError.RemoveAll(c => c.ChannelId == channelResult.ChannelId);

				// Update the isConnected flag on the current connection
				component.CurrentConnection.IsConnected = true;
			}

			return channelListError;
		}
		catch (InvalidOperationException ioex)
		{
			Log.Info(ioex, "Error trying to connect channel: {0}", ioex.Message);
			return null;
		}
		catch (Exception ex)
		{
			Log.Info(ex, "Error trying to connect channel: {0}", ex.Message);
			return null;
		}
	}

	public Task<ChannelResult> QueueConnectionAsync(Channel channel, int sdkPort, IntPtr loginId, IVideoGridItem component, StreamType streamType, bool isRecording, bool isReconnect, int priority = 0)
	{
		return _connectionQueue.Enqueue(async () =>
			{
				// This runs inside the queued task, so connections to the same component are
				// serialised through _connectionQueue, and higher priority values are handled
				// first.
				EnsureSingleChannelPerComponent(component, channel);
				var connection = await TryConnectChannelAsync(channel, sdkPort, loginId, component, streamType, isRecording, isReconnect);

				return new ChannelResult
				{
					ChannelId = channel.Id,
					IsSuccess = connection.IsSuccess,
					Erro = connection.Erro,
					Message = connection.IsSuccess ? "Conectado com sucesso" : "Falha na conexão",
					GridIndex = component.Index
				};
			}, priority
		);
	}

	private USER_MANAGE_INFO_NEW NewUserManageInfoNew()
	{
		USER_MANAGE_INFO_NEW user_info = new USER_MANAGE_INFO_NEW();

		// The struct is round-tripped through unmanaged memory so its array fields come back
		// allocated. Every nested entry then gets its dwSize, which the SDK uses to check struct
		// versions.
		IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(user_info));

		Marshal.StructureToPtr(user_info, ptr, true);
		user_info = (USER_MANAGE_INFO_NEW)Marshal.PtrToStructure(ptr, user_info.GetType());
		Marshal.FreeHGlobal(ptr);

		user_info.dwSize = (uint)Marshal.SizeOf(user_info.GetType());

		for (int i = 0; i < user_info.rightList.Length; i++)
		{
			user_info.rightList[i].dwSize = (uint)Marshal.SizeOf(typeof(OPR_RIGHT_NEW));
		}

		for (int i = 0; i < user_info.groupList.Length; i++)
		{
			user_info.groupList[i].dwSize = (uint)Marshal.SizeOf(typeof(USER_GROUP_INFO_NEW));
		}

		for (int i = 0; i < user_info.userList.Length; i++)
		{
			user_info.userList[i].dwSize = (uint)Marshal.SizeOf(typeof(USER_INFO_NEW));
		}

		for (int i = 0; i < user_info.groupListEx.Length; i++)
		{
			user_info.groupListEx[i].dwSize = (uint)Marshal.SizeOf(typeof(USER_GROUP_INFO_EX2));
		}

		return user_info;
	}

	public (int, int) GetResolution(int sdkport)
	{
		int iWidth = 0;
		int iHeight = 0;

		var getPicture = PlaySDKNative.PLAY_GetPictureSize(sdkport, ref iWidth, ref iHeight);

		if (getPicture)
		{
			// Sizes outside 0..15360 x 0..8640 are treated as invalid and reported as 0x0. When
			// PLAY_GetPictureSize fails, the result is also (0, 0).
			if (iWidth < 0 || iWidth > 15360 || iHeight < 0 || iHeight > 8640)
			{
				iWidth = 0;
				iHeight = 0;
			}
		}

		return (iWidth, iHeight);
	}

	public bool SetDigitalZoom(int sdkport, int x, int y, int width, int height, bool bEnable = true)
	{
		var handler = _componentService.GetComponentForPort(sdkport).Handler;

		// A zero handler means no window is attached to the port, so the region is not applied.
		if (handler == 0)
		{
			return false;
		}

		var rect = new NET_RECT
		{
			nLeft = x,
			nTop = y,
			nRight = x + width,
			nBottom = y + height
		};

		return PlayClient.SetDisplayRegion(sdkport, 0,
			ref rect, handler, true);
	}

	public void ResetDigitalZoom(int sdkPort)
	{
		// This delay comes before the size is read, presumably to let the stream report its
		// current picture size.
		Thread.Sleep(150);
		var (videoWidth, videoHeight) = GetResolution(sdkPort);

		// Digital zoom does not work on mac
		if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
		{
			return;
		}

		// If the size could not be read, this sets a zero-sized region from 0,0.
		SetDigitalZoom(sdkPort, 0, 0, videoWidth,
			videoHeight, true);
	}

#if OTHER_VERSION // the host's file player of another version (Base_UI, Player, IVSConfig window, WindowsPort); PlayFile is written in DeviceService.Half.cs (README)
	public Task<bool> PlayFile(string path, ViewType viewType = ViewType.FIVE, FileInformation information = null, bool skipIVSConfig = false)
	{
		if (path == null)
		{
			return Task.FromResult(false);
		}

		Log.Info("Playing file {0}", path);

		// Every exit path below must Release this semaphore. The early throw releases it here, and
		// the UI lambda releases it on each return. A path that returns without releasing would
		// block every later PlayFile call.
		_componentSemaphore.WaitOne();

		var component = _componentService.GetComponents(0, 1, viewType).FirstOrDefault();
		var userConfig = _userService.GetCurrentUser();

		if (component == null)
		{
			_componentSemaphore.Release();

			var exception = new NoViewsAvailableException();
			Log.Error(exception, "No views available for file {0}", path);

			throw exception;
		}

		var isDAV = path.IsDAVFile();

		Post(() =>
		{
			Base_UI.LoadingComponent(true);
			Base_UI.Instance.ActionWaterMake(true);
		});

		var sdkport = component.CurrentConnection.SDKPort;

		InvokeAsync(() => { component.GridControl.DigitalZoomSlider.IsVisible = false; }).Wait();

		// Pause is erroring on Mac
		if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
		{
			Thread.Sleep(500);
		}

		Log.Info("Playing video {0} - View Index {1} - SDK Port {2}", path, component.Index, sdkport);

		// The whole setup runs on the UI thread and is waited on synchronously. This means the
		// Task returned below is already completed, and it is true even when playback was
		// cancelled or failed.
		try
		{
		InvokeAsync(async () =>
		{
			FileInformation result;
			if (isDAV)
			{
				var loginResult = await Player.LoginAsync(path);
				if (!loginResult)
				{
					if (Player.LastError.Data == ConnectionStatus.UnsupportedConnectionType)
					{
						await component.ShowWarning("File not supported.");
					}

					CloseFile(sdkport);
					component.Status = ComponentStatus.NotConfigured;
					component.CurrentConnection = null;

					_componentSemaphore.Release();
					Base_UI.LoadingComponent(false);
					return;
				}

				result = Player.FileInfo;
			}
			else
			{
				result = Player.FileInfo;
			}

			if (result == null)
			{
				CloseFile(sdkport);
				component.Status = ComponentStatus.NotConfigured;
				component.CurrentConnection = null;
				_componentSemaphore.Release();
				Base_UI.LoadingComponent(false);
				return;
			}

			if (result.IsEncrypt)
			{
				// An encrypted file needs credentials. The dialog is shown only when both Username
				// and Password are empty, and Cancel tears the component down.
				information ??= new FileInformation();

				if (information.Username.IsNullOrEmpty() && information.Password.IsNullOrEmpty())
				{
					var userView = new UserAndPasswordView
					{
						DataContext = new UserAndPassword(),
						Width = 450
					};

					await Dialogs.Dialog.ShowCustom(
						userView,
						"Enter file Username and Password", ["Accept", "Cancel"], 2);

					if (userView.Result == "Cancel")
					{
						CloseFile(sdkport);
						component.Status = ComponentStatus.NotConfigured;
						component.CurrentConnection = null;
						_componentSemaphore.Release();
						Base_UI.LoadingComponent(false);
						return;
					}
					else
					{
						information.Username = (userView.DataContext as UserAndPassword).Username;
						information.Password = (userView.DataContext as UserAndPassword).Password;
					}
				}

				var loginResult = await Player.LoginAsync(path,
					new FileInformation() { Username = information.Username, Password = information.Password });
				if (!loginResult)
				{
					await component.ShowWarning("Wrong Username or Password");
					CloseFile(sdkport);
					component.Status = ComponentStatus.NotConfigured;
					component.CurrentConnection = null;

					_componentSemaphore.Release();
					Base_UI.LoadingComponent(false);
					return;
				}

				result = Player.FileInfo;
			}

			component.HackSonySnapshot = false;
			SetupCallbacks(sdkport, information);

			if (!isDAV)
			{
				component.Status = ComponentStatus.Warning;
				component.CurrentInformation = "Verifying File";

				var deviceInputBuffer = new DEVICE_INPUT_BUFFER();

				// The stream is opened with a buffer of 1024 * 933 * 50 = 47,769,600 bytes, and it
				// is freed again after PLAY_Play and the port property save.
				var hFile = PlaySDKNative.PLAY_OpenStream(sdkport, IntPtr.Zero, 0u, 1024 * 933 * 50);

				var buffer = File.ReadAllBytes(path);

				// Set begin buffer encrypted data is plaintext
				PlaySDKNative.PLAY_InputData(sdkport, buffer, (uint)Math.Min(result.MaxBlockSize, buffer.Length));

				ConfigSource(sdkport);

				// Quality and capture mode are set temporarily for file verification. The user's
				// PictureQuality and PictureFormat are applied once playback starts.
				uint iPicQuality = 0; //image quality

				var setPicture = PlaySDKNative.PLAY_SetPicQuality(sdkport, iPicQuality);

				var formatNum = 32; // image precision

				var setFormat = PlaySDKNative.PLAY_SetCapturePictureMode(sdkport, formatNum);

				var playInstance = PlaySDKNative.PLAY_Play(sdkport, component.Handler);

				{
					if (sdkport > -1)
					{
						var windowPort = new WindowsPort()
						{
							FileSourceMode = true,
							LowDelayMode = false,
							Port = sdkport
						};

						await windowPort.SaveProperty();
					}

					PlaySDKNative.PLAY_FreeStream(sdkport, hFile);
				}

				await component.CurrentRecord.ApplySpeed();

				if (!component.IsRecording)
				{
					component.Status = ComponentStatus.Connected;
					component.CurrentInformation = null;
				}

				// Wave audio adjustment is reset to 0, which is neutral on the -100..100 scale
				// used by SetAdjustWaveAudioVolume.
				var adjustwave = PlaySDKNative.PLAY_AdjustWaveAudio(sdkport, 0);

				var resultpicSnapshot = PlaySDKNative.PLAY_SetPicQuality(sdkport, userConfig.PictureQuality);
				var isFormatSaved = PlaySDKNative.PLAY_SetCapturePictureMode(sdkport, userConfig.PictureFormat);

				_componentSemaphore.Release();
				Base_UI.LoadingComponent(false);
				return;
			}
			else
			{
				if (!skipIVSConfig)
				{
					if (Player.FileInfo.ContainsIVS)
					{
						// Offer configuration options for event lines, event boxes, object boxes, and object trajectories.
						var window = new Window
						{
							DataContext = new IVSConfig(),
							Width = 250
						};

						// ShowDialog is awaited, so DialogResult is read after the user chooses.
						await window.ShowDialog(Base_UI.ParentWindow);

						if (window.DialogResult.Result == "Cancel")
						{
							// If the user cancels the action, close anything attached to the stream.
							CloseFile(sdkport);
							component.Status = ComponentStatus.NotConfigured;
							component.CurrentConnection = null;
							_componentSemaphore.Release();
							Base_UI.LoadingComponent(false);
							return;
						}

						// Setup IVS configuration using the user's selection
						IVSConfig data = (IVSConfig)window.DataContext;

						IVSConfigSet.EventLine = data.EventLine;
						IVSConfigSet.EventBox = data.EventBox;
						IVSConfigSet.ObjectBox = data.ObjectBox;
						IVSConfigSet.Trace = data.Trace;
					}
				}

				component.Status = ComponentStatus.Warning;
				component.CurrentInformation = "Verifying File";

				var isPlayerCreated = Player.Create(); //dhplay instance and creates an opening return a flag

				var playInstance = PlaySDKNative.PLAY_Play(sdkport, component.Handler);

				if (isPlayerCreated)
				{
					if (sdkport > -1)
					{
						var windowPort = new WindowsPort()
						{
							FileSourceMode = true,
							LowDelayMode = false,
							Port = sdkport
						};

						await windowPort.SaveProperty();
					}
				}

				await component.CurrentRecord.ApplySpeed();

				if (!component.IsRecording)
				{
					component.Status = ComponentStatus.Connected;
					component.CurrentInformation = null;
				}

				var adjustwave = PlaySDKNative.PLAY_AdjustWaveAudio(sdkport, 0);

				var resultpicSnapshot = PlaySDKNative.PLAY_SetPicQuality(sdkport, userConfig.PictureQuality);
				var isFormatSaved = PlaySDKNative.PLAY_SetCapturePictureMode(sdkport, userConfig.PictureFormat);

				_componentSemaphore.Release();
				Base_UI.LoadingComponent(false);
				return;
			}
		}).Wait();
		}
		catch
		{
			_componentSemaphore.Release();
			throw;
		}

		return Task.FromResult(true);
	}
#endif

	public void SetPlayBackVolume(int sdkPort, uint volume = 50)
	{
		Post(() =>
		{
			// This scales 0-100 onto 0-65535 using integer math. For example, 50 gives 32767.
			// Values above 100 are not clamped here.
			var result = (65535 * volume) / 100;
			var passcontrol = PlaySDKNative.PLAY_SetVolume(sdkPort, result);
		});
	}

	public void SetAdjustWaveAudioVolume(int sdkPort, uint volume = 50)
	{
		Post(() =>
		{
			// Set to reduce the volume of the wav file after opened
			volume = Math.Min(100, Math.Max(0, volume));

			// This maps 0..100 onto -100..100 with 50 as neutral. For example, 0 gives -100, 75
			// gives 50 and 100 gives 100.
			var volumeHalt = ((int)volume - 50) * 2;

			var adjustwave = PlaySDKNative.PLAY_AdjustWaveAudio(sdkPort, volumeHalt);
		});
	}

	public void SetReversePlayBack(int sdkPort, IntPtr handler, uint direction = 0)
	{
		Post(() =>
		{
			var setPlayReverse =
				PlaySDKNative.PLAY_SetPlayDirection(sdkPort,
					direction); // change playback direction 0) forward direction; 1) backward direction.
		});
	}

	public async Task SetPlayBackSpeed(int sdkPort, IntPtr handler, int speed = 3, bool isTimeline = false)
	{
		float[] fSpeed = { 0.125f, 0.25f, 0.5f, 1f, 2f, 4f, 8f, 16f };

		var isSetPlaySpeed = PlaySDKNative.PLAY_SetPlaySpeed(sdkPort, fSpeed[speed]);
		// fSpeed maps index to multiplier, so index 3 is 1x; values 0-2 are slower and 4-7 faster.
		// An index outside 0..7 throws IndexOutOfRangeException before any native call is made.
		LogSetPlaySpeed(sdkPort, speed, fSpeed, isSetPlaySpeed, dhplay: true);

		await Dispatcher.UIThread.InvokeAsync(() =>
		{
			// Before running processing dhnetsdk, necessary to obtain the file 's;

			if (!_handlers.TryGetValue(sdkPort, out var attachHandle))
			{
				Log.Warning($"Handler not found for port {sdkPort}.");

				return;
			}

			if (!_componentForPort.TryGetValue(sdkPort, out var component))
			{
				Log.Warning($"Component not found for port {sdkPort}.");

				return;
			}

			if (component.CurrentRecord is not VideoRecord record)
			{
				Log.Warning($"The current record of the component for port {sdkPort} is not a VideoRecord.");

				return;
			}

			if (isTimeline)
			{
				// Timeline mode steps from normal speed, so normal speed is restored first and the
				// step count is the distance of record.Speed from index 3. For example, Speed 6
				// gives three CLIENT_FastPlayBack calls, Speed 1 two CLIENT_SlowPlayBack calls and
				// Speed 3 none.
				isSetPlaySpeed = NetSDKNative.CLIENT_NormalPlayBack(attachHandle);
				LogSetPlaySpeed(sdkPort, speed, fSpeed, isSetPlaySpeed, dhplay: false);
				var count = Math.Abs(record.Speed - 3);

				for (var index = 0; index < count; ++index)
				{
					if (record.Speed > 3)
					{
						// fast forward playback
						isSetPlaySpeed = NetSDKNative.CLIENT_FastPlayBack(attachHandle);
						LogSetPlaySpeed(sdkPort, speed, fSpeed, isSetPlaySpeed, dhplay: false);
					}
					else if (record.Speed < 3)
					{
						// Slow playback speed
						isSetPlaySpeed = NetSDKNative.CLIENT_SlowPlayBack(attachHandle);
						LogSetPlaySpeed(sdkPort, speed, fSpeed, isSetPlaySpeed, dhplay: false);
					}
				}

				return;
			}
			else
			{
				// Outside timeline mode, steps are relative to the last applied speed. Going from
				// LastSpeed 2 to Speed 5 issues three fast steps, so LastSpeed must stay in sync
				// with what the device has actually received.
				if (record.LastSpeed < record.Speed)
				{
					for (var index = 0; index < record.Speed - record.LastSpeed; ++index)
					{
						// fast forward playback
						isSetPlaySpeed = NetSDKNative.CLIENT_FastPlayBack(attachHandle);
						LogSetPlaySpeed(sdkPort, speed, fSpeed, isSetPlaySpeed, dhplay: false);
					}
				}
				else if (record.LastSpeed > record.Speed)
				{
					for (var index = 0; index < record.LastSpeed - record.Speed; ++index)
					{
						// Slow playback speed
						isSetPlaySpeed = NetSDKNative.CLIENT_SlowPlayBack(attachHandle);
						LogSetPlaySpeed(sdkPort, speed, fSpeed, isSetPlaySpeed, dhplay: false);
					}
				}
				else if (record.Speed == 3)
				{
					// restore normal playing speed
					isSetPlaySpeed = NetSDKNative.CLIENT_NormalPlayBack(attachHandle);
					LogSetPlaySpeed(sdkPort, speed, fSpeed, isSetPlaySpeed, dhplay: false);
				}
			}

			// This only runs on the non-timeline path, because the timeline branch returns before
			// reaching it. Timeline calls therefore leave LastSpeed unchanged.
			record.LastSpeed = record.Speed;
		}, DispatcherPriority.MaxValue); // One click slowing
	}

	private void LogSetPlaySpeed(int sdkPort, int speed, float[] fSpeed, bool isSetPlaySpeed, bool dhplay)
	{
		var version = dhplay ? "dhplay" : "dhnet";
		var error = isSetPlaySpeed
			? "Attempting"
			: "Failed";

		var logMessage = $"{error} to set playback speed with {version}: Port ={sdkPort}, Speed = {fSpeed[speed]}";

		if (isSetPlaySpeed)
		{
			Log.Info(logMessage);
		}
		else
		{
			Log.Error(logMessage);
		}
	}

	/// <summary>
	/// Closes the file associated with the specified SDK port and releases all resources used by the stream.
	/// </summary>
	/// <param name="sdkport">The SDK port of the file to be closed.</param>
	public void CloseFile(int sdkport)
	{
		var component = _componentService.GetComponentForPort(sdkport);

		// A port with no component is left untouched, including its entries in _openFiles and the
		// callback maps.
		if (component == null)
		{
			return;
		}

		// The order is stop, close, release port, then drop the callback delegates. The delegates
		// must stay referenced until the native player has stopped using them.
		PlaySDKNative.PLAY_Stop(sdkport);
		PlaySDKNative.PLAY_CloseFile(sdkport);
		ReleasePort(sdkport);

		_openFiles.Remove(sdkport);
		_drawExCallbackDelegates.Remove(sdkport);
		_encodeChangeCallbackDelegates.Remove(sdkport);
		_fileRefDoneCallbackDelegates.Remove(sdkport);
		_fileEndCallbackDelegates.Remove(sdkport);
		_ivsInfoCallbackDelegates.TryRemove(sdkport, out _);

		UnlinkPortFromDevice(sdkport, component);
		component.Disconnect();
	}

	public List<FileInformation> GetOpenFiles()
	{
		return _openFiles.Values.ToList();
	}

	public void ClearFilesOpen()
	{
		_openFiles.Clear();
	}
}
