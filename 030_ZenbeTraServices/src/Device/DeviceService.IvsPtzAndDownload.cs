/*
 * Handles playback control, channel connection, IVS overlays, PTZ commands and record downloads
 * for video grid components by calling the native NetSDK and PlaySDK. Connections are serialized
 * by a semaphore: the SDK work happens first, then component state changes are queued through
 * ParallelHelper.Post. Shared maps link player ports to SDK handles (_handlers,
 * _sdkPortForDownloads) and download handles to download info (_downloads). The progress callback
 * and StopDownload both end in StopDownloadAction, which removes the entry. User settings feed the
 * component's IVS flags, and SetIVS reads those flags back to switch overlays on the player port.
 */
using Dahua.NetSDK;
using static ZenbeTra.Core.Constants;
using ZenbeTra.Core.Extension;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Core.Utils;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.Toast;
using ZenbeTra.Services.User;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static Dahua.NetSDK.NetSDKNative;
using static Dahua.PlaySDK.PlaySDKNative;
using ZenbeTra.Core;
using Timer = System.Timers.Timer;

namespace ZenbeTra.Services.Device;

public partial class DeviceService : IDeviceService
{
	public void ResumePlayback(int sdkport)
	{
		// Port 0 means the component has no player port, so nothing is resumed.
		if (sdkport == 0) return;

		var component = _componentService.GetComponentForPort(sdkport);
		if (component == null) return;

		// The SDK resume and the audio restart are queued, not awaited. They may run after
		// PLAY_Pause below has already unpaused the local player.
		ParallelHelper.Post(() =>
		{
			component.CurrentRecord.IsPaused = false;

			// _handlers maps a player port to its SDK playback handle. Without an entry, only the
			// local player is resumed.
			if (_handlers.TryGetValue(sdkport, out var c))
			{
				NetSDKNative.CLIENT_PausePlayBack(c, false);

				if (component.CurrentVisualization.IsPlayingAudio)
				{
					StartAudio(sdkport);

					Task.Run(() => _toastService.ShowQueue(string.Format(Localizer.Instance["Audio.Resumed"], component.CurrentConnection.Channel.Name),
						MessageType.Information, component.ViewType, stateKey: ToastState.MessageInformation,
						secondaryMessage: Localizer.Instance["Audio.Resumed"]));
				}
			}
			else
			{
				Log.Error("Handlers array not contains Key SDK");
			}
		});

		// Passing 0 releases the pause on the local player. A failure is only logged, with that
		// port's last player error.
		if (!PLAY_Pause(sdkport, 0))
		{
			var error = PLAY_GetLastError(sdkport);
			Log.Error($"error play sdk {error}");
		}

	}

	public uint GetPlayedTime(int sdkPort)
	{
		return PLAY_GetPlayedTimeEx(sdkPort);
	}

	/// <summary>
	/// Asks the player for the current file time (query type 1) into a 1024-byte unmanaged buffer,
	/// reads it as NET_TIME and converts it to DateTime. Returns null when the query fails or
	/// throws.
	/// </summary>
	public DateTime? GetPlayedTimeDateTime(int sdkPort)
	{
		try
		{
			const int currentFileTimeQuery = 1;
			int nLastPlayTime = 0;
			// The buffer is freed on both the success path and the failed-query path below.
			var pTime = Marshal.AllocHGlobal(1024);
			int nTimeSize = 1024;
			if (PLAY_QueryInfo(sdkPort, currentFileTimeQuery, pTime, nTimeSize, ref nLastPlayTime))
			{
				var currentTime =
					Marshal.PtrToStructure<NET_TIME>(pTime);
				System.Diagnostics.Debug.WriteLine($"Start Time: {currentTime.ToDateTime()}");
				Marshal.FreeHGlobal(pTime);
				return currentTime.ToDateTime();
			}

			Marshal.FreeHGlobal(pTime);
			return null;
		}
		catch (Exception e)
		{
			Log.Error(e, nameof(GetPlayedTimeDateTime));
			return null;
		}
	}

	/// <summary>
	/// Settings are loaded once and applied to every item. A null list or missing settings leaves
	/// all items unchanged.
	/// </summary>
	public async Task ConfigureIvsFeaturesAsync(IEnumerable<IVideoGridItem> videoGridItems)
	{
		if (videoGridItems == null) return;
		var userSettings = await GetUserSettingsAsync();
		if (userSettings == null) return;
		foreach (var videoGridItem in videoGridItems)
		{
			ApplyIvsSettings(videoGridItem, userSettings);
		}
	}

	public void ChangeResolution(int sdkPort, int width, int height)
	{
		// Only macOS is told about the new view size; on other platforms the call does nothing.
		if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
		{
			PLAY_ViewResolutionChanged(sdkPort, width, height, 0);
		}
	}

	/// <summary>
	/// Connects to a video channel
	/// </summary>
	/// <param name="channel">Channel to connect</param>
	/// <param name="sdkPort">Optional specific SDK port to use</param>
	/// <param name="loginId">Device login session ID</param>
	/// <param name="component">Video grid component to render video</param>
	/// <param name="stream">Stream type (Main/Extra)</param>
	/// <param name="isRecording">True for playback mode, false for live view</param>
	/// <returns>Connection result with error details if failed</returns>
	public async Task<ChannelResult> TryConnectChannelAsync(Channel channel, int sdkPort, nint loginId, IVideoGridItem component, StreamType stream, bool isRecording, bool isReconnect = false)
	{
		// Returns error -1 for a null channel. component.Index is read here, so component must not
		// be null.
		if (channel == null) return new ChannelResult
		{
			ChannelId = -1,
			Erro = -1,
			GridIndex = component.Index,
			IsSuccess = false,
			Message = "Channel is null"
		};

		var lockTaken = false;
		try
		{
			// Waits up to 30000 ms for the connection semaphore. On timeout it returns error -2
			// and lockTaken stays false, so the finally block does not release a slot it never
			// took.
			lockTaken = await _SemaphoreSlimTryConnectChannel.WaitAsync(30 * 1000);
			if (!lockTaken)
				return new ChannelResult
				{
					ChannelId = -1,
					Erro = -2,
					GridIndex = component.Index,
					IsSuccess = false,
					Message = "Timeout"
				};

			// ConnectWithSdkAsync does the SDK work. It reports the port actually used, the
			// stream, and the fisheye and PTZ capabilities, which the success path copies to the
			// component.
			var sdkResult = await ConnectWithSdkAsync(
				channel,
				sdkPort,
				loginId,
				stream,
				isRecording,
				isReconnect,
				component.Handler
			);

			if (!sdkResult.Success)
			{
				// On SDK failure the component is disconnected and the SDK error code is passed
				// through in Erro.
				component.Disconnect();
				return new ChannelResult
				{
					ChannelId = channel.Id,
					Erro = sdkResult.ErrorCode,
					GridIndex = component.Index,
					IsSuccess = false,
					Message = "Could not play channel"
				};
			}

			// Component state is applied through a queued post, so the success result below can be
			// returned before the component shows as Playing.
			ParallelHelper.Post(() =>
			{
				component.Connect(channel, sdkResult.SdkPort);
				LinkPortToDevice(sdkResult.SdkPort, component);

				component.CurrentVisualization.Status = ComponentStatus.Playing;
				component.CurrentVisualization.Active = true;
				component.CurrentVisualization.ViewType = isRecording ? ViewType.VideoPlayback : ViewType.Video;
				component.CurrentData.Rendering = false;
				component.CurrentVisualization.StreamType = sdkResult.Stream;
				component.CurrentVisualization.IsFisheye = sdkResult.IsFisheye;
				component.CurrentVisualization.IsPTZ = sdkResult.SupportsPtz;

				// Fisheye and audio restart only if the visualization already had them on, which
				// carries those modes over to the new port.
				if (component.CurrentVisualization.IsFisheyeActive) StartFisheye(sdkResult.SdkPort, component.CurrentVisualization.FisheyePosition,
					component.CurrentVisualization.FisheyeVisualization);

				if (component.CurrentVisualization.IsPlayingAudio) StartAudio(sdkResult.SdkPort);

				// The Contains checks keep duplicate ports and duplicate channels out of the
				// lists.
				if (!channel.ConnectedPorts.Contains(sdkResult.SdkPort)) channel.ConnectedPorts.Add(sdkResult.SdkPort);

				if (!_connectedChannels.Contains(channel)) AddConnectedChannels(channel);
			});

			return new ChannelResult
			{
				ChannelId = channel.Id,
				GridIndex = component.Index,
				Erro = 0,
				IsSuccess = true,
				Message = "Success"
			};
		}
		catch (Exception ex)
		{
			// Any exception becomes error code 1, with the exception text as the message.
			Log.Error(ex, "Error connecting to channel");
			return new ChannelResult
			{
				ChannelId = channel?.Id ?? -1,
				GridIndex = component.Index,
				Erro = 1,
				IsSuccess = false,
				Message = ex.Message
			};
		}
		finally
		{
			// Releasing only after a successful wait keeps the semaphore count balanced.
			if (lockTaken) _SemaphoreSlimTryConnectChannel.Release();
		}
	}

	/// <summary>
	/// Live-view overload: forwards with recording off and DateTime.MinValue for all three time
	/// arguments.
	/// </summary>
	private async Task<ChannelResult> TryConnectChannel(Channel channel, int sdkport, nint loginId, IVideoGridItem component,
		StreamType stream, bool isReconect = false)
	{
		return await TryConnectChannel(channel, sdkport, loginId, component, stream,
			false, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, isReconect);
	}

	/// <summary>
	/// Combines the player's frame bitrate with the device's network stats. It sets the native
	/// aspect ratio and a header such as "Device • Channel • 1920x1080 • Main • rate". The device
	/// and channel names get a separator only when non-empty, and the bitrate is left out in
	/// playback view.
	/// </summary>
	private void UpdateDataFlow(int sdkPort, nint loginId, IVideoGridItem component, StreamType stream)
	{
		double dBitrate = 0;
		// The bitrate is read from the component's own connection port, while the stats below use
		// the sdkPort argument.
		PLAY_GetRealFrameBitRate(component.CurrentConnection.SDKPort, ref dBitrate);
		dBitrate *= 12.5;
		var networkStats = GetNetworkStats(sdkPort, loginId);

		if (networkStats != null)
		{
			// Double division, so 1920x1080 gives about 1.78. A Height of 0 yields Infinity, or
			// NaN when Width is also 0, instead of throwing.
			var nativeAspectRatio = networkStats.Width / (double)networkStats.Height;

			component.CurrentVisualization.NativeAspectRatio = nativeAspectRatio;

			var channel = component.CurrentConnection?.Channel;
			var device = channel?.Device?.Name;
			var channelName = channel?.Name;
			var streamText = stream == StreamType.Extra ? Localizer.Instance["StreamExtra"] : Localizer.Instance["StreamMain"];
			var baudRate = new DataSize(networkStats.BaudRate);

			// The size shown comes from CurrentData, not from networkStats, and the stream is
			// shown by its enum name.
			component.CurrentVisualization.HeaderText = $"{device}{(string.IsNullOrEmpty(device) ? string.Empty : " • ")}" +
													   $"{channelName}{(string.IsNullOrEmpty(channelName) ? string.Empty : " • ")}" +
													   $"{component.CurrentData.Width}x{component.CurrentData.Height} • " +
													   $"{stream}" +
													   $"{(component.CurrentVisualization.ViewType == ViewType.VideoPlayback ? "" : " • " + dBitrate.ConvertToBestUnit())}";
		}
	}

	/// <summary>
	/// Returns null when no IUserService is registered.
	/// </summary>
	private async Task<UserSettings> GetUserSettingsAsync()
	{
		var userService = DependencyManager.GetService<IUserService>();
		if (userService == null) return null;

		return await userService.GetSettings();
	}

	private void AddConnectedChannels(Channel channel)
	{
		if (channel == null)
		{
			Log.Error("Attempted to add a null channel to the connected channels list.");
			return;
		}

		Log.Info($"Channel {channel.Index} successfully added into {nameof(_connectedChannels)}", channel.Id);
		_connectedChannels.Add(channel);
	}

	private async Task ConfigureIvsFeaturesAsync(IVideoGridItem videoGridItem)
	{
		if (videoGridItem == null) return;
		await ConfigureIvsFeaturesAsync(new List<IVideoGridItem> { videoGridItem });
	}

	/// <summary>
	/// Copies the three settings onto the visualization. IsIVSEnable is true when any of them is
	/// on; for example, motion detection alone makes it true.
	/// </summary>
	private void ApplyIvsSettings(IVideoGridItem videoGridItem, UserSettings userSettings)
	{
		ParallelHelper.Post(() =>
		{
			var visualization = videoGridItem.CurrentVisualization;
			visualization.IsIVSAlarmEventEnable = userSettings.IVSAlarmEvents;
			visualization.IsIVSMotionDetectionEnable = userSettings.IVSMotionDetection;
			visualization.IsIVSRuleEnable = userSettings.IVSRules;
			visualization.IsIVSEnable = userSettings.IVSAlarmEvents || userSettings.IVSMotionDetection || userSettings.IVSRules;
		});
	}

	/// <summary>
	/// Blocks on _componentSemaphore so concurrent callers look up and reserve components one at a
	/// time.
	/// </summary>
	private async Task<IVideoGridItem> GetComponent(int componentIndex, ViewType type)
	{
		_componentSemaphore.WaitOne();
		Log.Info($"Getting component {0}", componentIndex);
		IVideoGridItem component = null;

		// If the component index is negative, there is no grid, so we should use index 0 as the only available component.
		if (componentIndex < 0) componentIndex = 0;

		await ParallelHelper.InvokeAsync(() =>
		{
			component = _componentService.GetComponentForIndex(componentIndex, type);
		});

		// A nonzero port means the slot is still in use. Its channel is stopped, and the stop is
		// awaited before the slot is reserved.
		if (component != null && component.CurrentConnection.SDKPort != 0)
		{
			await ParallelHelper.InvokeAsync(() =>
			{
				StopChannel(component.CurrentConnection.SDKPort, true);
			});
		}

		component?.Reserve();

		_componentSemaphore.Release();
		return component;
	}

	/// <summary>
	/// First reads the visualization flags and stores their OR back as IsIVSEnable. Then, if a port
	/// exists, it pushes the flags to the player. It returns at once when the component is null or
	/// Features.IsIVS is off.
	/// </summary>
	public async void SetIVS(IVideoGridItem comp)
	{
		if (comp == null || !Features.IsIVS) return;

		var isIVSRuleEnable = false;
		var isIVSAlarmEventEnable = false;
		var isIVSMotionDetectionEnable = false;
		var isIVSEnable = false;
		var sdk = 0;

		await ParallelHelper.InvokeAsync(() =>
		{
			sdk = comp.CurrentConnection.SDKPort;
			var visual = comp.CurrentVisualization;
			isIVSRuleEnable = visual.IsIVSRuleEnable;
			isIVSAlarmEventEnable = visual.IsIVSAlarmEventEnable;
			isIVSMotionDetectionEnable = visual.IsIVSMotionDetectionEnable;
			isIVSEnable = isIVSRuleEnable | isIVSAlarmEventEnable | isIVSMotionDetectionEnable;
			visual.IsIVSEnable = isIVSEnable;
		});

		// With no player port, only the visualization flag is updated.
		if (sdk == 0) return;

		await ParallelHelper.InvokeAsync(() =>
		{
			// Active fisheye or reverse playback forces every IVS overlay off, whatever the
			// settings are.
			var isReverse = comp.CurrentRecord is { IsPlayBackReverse: true };
			if (comp.CurrentVisualization.IsFisheyeActive || isReverse)
			{
				EnableIvs(false, false, false, false, sdk);
				return;
			}

			EnableIvs(isIVSRuleEnable, isIVSAlarmEventEnable, isIVSMotionDetectionEnable, isIVSEnable, sdk);
		});
	}

	/// <summary>
	/// Private data rendering is switched off, the calling thread sleeps 50 ms, and rendering is
	/// switched back to the combined flag. Then each IVS category is toggled on the port. The
	/// motion detection flag drives two category IDs, and the combined flag drives one.
	/// </summary>
	private void EnableIvs(bool isIVSRuleEnable, bool isIVSAlarmEventEnable, bool isIVSMotionDetectionEnable,
		bool isIVSEnable, int sdk)
	{
		//Reset the Data changed for the IVS Overlay
		RenderPrivateData(sdk, false);
		Thread.Sleep(50);
		RenderPrivateData(sdk, isIVSEnable);

		PLAY_SetIvsEnable(sdk, 3, isIVSRuleEnable);
		PLAY_SetIvsEnable(sdk, 1, isIVSMotionDetectionEnable);
		PLAY_SetIvsEnable(sdk, 14, isIVSMotionDetectionEnable);
		PLAY_SetIvsEnable(sdk, 25, isIVSEnable);
		PLAY_SetIvsEnable(sdk, 2, isIVSAlarmEventEnable);
	}

	/// <summary>
	/// Starts a PTZ action with stop flag false and two parameters. The action ends when
	/// StopCommand sends the same command with stop flag true.
	/// </summary>
	public void SendCommand(Channel channel, PTZCommand command, int param1, int param2)
	{
		CLIENT_DHPTZControlEx2(channel.Device.LoginId, channel.Index, (uint)command, param1, param2,
			0, false, IntPtr.Zero);
	}

	public void StopCommand(Channel channel, PTZCommand command)
	{
		CLIENT_DHPTZControlEx2(channel.Device.LoginId, channel.Index, (uint)command, 0, 0, 0, true,
			IntPtr.Zero);
	}

	public void Center(Channel channel)
	{
		// Sends CenterMotion once with stop flag false; no matching stop call is made.
		CLIENT_DHPTZControlEx2(channel.Device.LoginId, channel.Index, (uint)PTZCommand.CenterMotion, 0, 0, 1, false, IntPtr.Zero);
	}

	/// <summary>
	/// Queries the PTZ protocol capabilities with a 500 ms timeout. The result is stored on
	/// channel.SupportsPtz through a post; a failed query stores false.
	/// </summary>
	private bool VerificarSuportePTZ(Channel channel)
	{
		object bOutObj = default(NET_CFG_PTZ_PROTOCOL_CAPS_INFO);
		var bRetObj = NETClient.QueryNewSystemInfo(channel.Device.LoginId, channel.Index, "ptz.getCurrentProtocolCaps", ref bOutObj,
			typeof(NET_CFG_PTZ_PROTOCOL_CAPS_INFO), 500);
		if (!bRetObj)
		{
			ParallelHelper.Post(() => channel.SupportsPtz = false);
			return false;
		}

		var ptzCaps = (NET_CFG_PTZ_PROTOCOL_CAPS_INFO)bOutObj;
		ParallelHelper.Post(() => channel.SupportsPtz = ptzCaps.bPtzDevice);

		return ptzCaps.bPtzDevice;
	}

	/// <summary>
	/// Asks the device for the month's record status, where flag[i] stands for day i+1. For
	/// example, flag[0] and flag[14] equal to 1 add day 1 and day 15 of that month. A failed query
	/// leaves dateList unchanged.
	/// </summary>
	private void RetrieveRecordStatus(nint loginId, Int32 channelNo, int month, int year, ref List<DateTime> dateList)
	{
		NET_RECORD_STATUS OutStu;
		OutStu = new NET_RECORD_STATUS();

		if (NETClient.QueryRecordStatus(loginId, channelNo, EM_QUERY_RECORD_TYPE.ALL, new DateTime(year, month, 1), null, ref OutStu, 1000))
		{
			for (int i = 0; i < OutStu.flag.Length; i++)
			{
				if (OutStu.flag[i] == 1)
				{
					dateList.Add(new DateTime(year, month, (i + 1)));
				}
			}
		}
	}

	public bool IsRecordBeingDownloaded(string filename)
	{
		// Matches by file name across all active downloads.
		var cnt = _downloads.Values.Count(i => i.FileName == filename);
		return cnt > 0;
	}

	public async Task StopDownload(int sdkport)
	{
		// A port with no download is ignored. Otherwise the SDK download is stopped and then
		// reported as unsuccessful through StopDownloadAction.
		if (_sdkPortForDownloads.ContainsKey(sdkport))
		{
			var dlHandle = _sdkPortForDownloads[sdkport];
			CLIENT_StopDownload(dlHandle);

			StopDownloadAction(dlHandle, false);
		}
	}


	/// <summary>
	/// Download progress callback. The percent is a 0..1 fraction; for example, 512 of 2048 bytes
	/// gives 0.25. UI updates are throttled to one per DownloadRefreshTime. When the downloaded
	/// size reaches the total, the download is finished with success true.
	/// </summary>
	public void TimeDownLoadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, int index, NET_RECORDFILE_INFO recordfileinfo, IntPtr dwUser)
	{
		try
		{
			var percent = ((double)dwDownLoadSize / (double)dwTotalSize);
			// An unknown handle throws KeyNotFoundException here, which the catch logs.
			var info = _downloads[lPlayHandle];

			bool log = dwDownLoadSize >= dwTotalSize;

			if (DateTime.Now - info.LastUpdate > Parameters.DownloadRefreshTime)
			{
				info.OnDownloadUpdated?.Invoke(percent);

				info.LastUpdate = DateTime.Now;
			}

			// A total under 2000 bytes blocks this callback thread for one second.
			if (dwTotalSize < 2000)
			{
				Thread.Sleep(1000);
			}

			if (log)
			{
				StopDownloadAction(lPlayHandle, true);
			}
		}
		catch (Exception e)
		{
			Log.Error(e, "Download Error.");
		}

	}

	private void StopDownloadAction(IntPtr lPlayHandle, bool success)
	{
		// The key check makes repeated calls harmless: once the entry is removed, a second call
		// does nothing.
		if (_downloads.ContainsKey(lPlayHandle))
		{
			var info = _downloads[lPlayHandle];

			var loginId = info.Channel.Device.LoginId;

			// Listeners are notified before the entry is removed. The SDK stop runs only for an
			// unsuccessful finish.
			info.OnDownloadFinished?.Invoke(success);

			_downloads.Remove(lPlayHandle);

			if (!success) CLIENT_StopDownload(lPlayHandle);
		}
	}

	/// <summary>
	/// Verifica se o usario logado tem permissão para realizar o download do vídeo
	/// </summary>
	/// <param name="channel"></param>
	/// <param name="loginId"></param>
	/// <exception cref="UserPermissionDownloadException">Exception de validação de permissão de download</exception>
	private void VerifyUserPermissionDownload(Channel channel, nint loginId)
	{

		// Builds permission, group and user models from the device's user table. It then throws
		// when the user matching the device's login name has neither FileDownload nor FileBackup.
		// A failed query or an unmatched user throws nothing.
		var outBuffer = NewUserManageInfoNew();
		List<PermissionModel> PermissionList = new();
		List<UserInfo> UserList = new();

		if (QueryUserInfoNew(loginId, ref outBuffer))
		{
			foreach (var opt in outBuffer.rightList)
			{
				PermissionModel permissionModel = new()
				{
					Id = (int)opt.dwID
				};

				// Permission entries with ID 0 are skipped.
				if (permissionModel.Id == 0) continue;

				permissionModel.Name = Encoding.Default.GetString(opt.name).TrimEnd('\0');
				PermissionList.Add(permissionModel);
			}
			List<GroupInfo> GroupList = new();
			foreach (var userGroupInfo in outBuffer.groupList)
			{
				GroupInfo groupInfo = new()
				{
					Id = (int)userGroupInfo.dwID
				};


				// A group with ID 0 is kept only when its name is "admin". Users follow the same
				// rule below.
				if (groupInfo.Id == 0 && userGroupInfo.name.TrimEnd('\0') != "admin") continue;

				groupInfo.Description = userGroupInfo.memo.TrimEnd('\0');
				groupInfo.GroupName = userGroupInfo.name.TrimEnd('\0');
				// A group's permissions are the known entries whose IDs appear in its rights list.
				groupInfo.PermissionList = PermissionList.Where(p => userGroupInfo.rights.Any(u => u == p.Id)).ToList();
				var groupPermission = userGroupInfo.rights.Select(r => PermissionList.FirstOrDefault(p => p.Id == r)).ToList();

				GroupList.Add(groupInfo);

			}
			foreach (var user in outBuffer.userList)
			{
				UserInfo userInfo = new()
				{
					Id = (int)user.dwID
				};
				if (userInfo.Id == 0 && user.name.TrimEnd('\0') != "admin") continue;

				userInfo.Description = user.memo.TrimEnd('\0');
				userInfo.Username = user.name.TrimEnd('\0');
				userInfo.Password = user.passWord.TrimEnd('\0');
				// Links the user to its group by dwGroupID; the link is null when that group was
				// skipped.
				userInfo.GroupInfo = GroupList.FirstOrDefault(g => g.Id == user.dwGroupID);
				userInfo.PermissionList = PermissionList.Where(p => user.rights.Any(u => u == p.Id)).ToList();
				userInfo.IsReusable = user.dwFouctionMask == 1;
				userInfo.HasAnonymousLogin = user.byIsAnonymous == 1;
				UserList.Add(userInfo);

			}
			var loggedUser = UserList.FirstOrDefault(u => u.Username == channel.Device.UserName);
			// Permissions are compared by name against enum member names, for example
			// "FileDownload".
			if (loggedUser != null && !loggedUser.PermissionList.Exists(perm => perm.Name == nameof(UserPermissionsType.FileDownload) ||
														perm.Name == nameof(UserPermissionsType.FileBackup)))
				throw new UserPermissionDownloadException(channel, -1);
		}
	}
}
