/*
 * Builds the set of days in the selected month that have recordings on the chosen channels, for a
 * calendar view. UpdateCalendar tries to reconnect devices that are not connected. It then asks
 * the device service for each channel's recorded dates over the whole month, reusing earlier
 * results from a cache keyed by channel, day, month and stream type. Setting CurrentMonth raises
 * MonthChanged, whose handler recomputes the month length and sets IsChanged, which raises
 * StatusChanged. Results land in DaysWithRecordings, and the UpdateMonthMode callback then
 * notifies the view.
 */
using DynamicData;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Device;
using System;

namespace ZenbeTra.Services.Calendar;

public class CalendarService : ICalendarService
{
	private readonly IDeviceService _deviceService;
	private int _maxDay;
	private DateTime _currentMonth;
	private bool _isChanged;

	public CalendarService(IDeviceService deviceService)
	{
		_deviceService = deviceService;
		DaysWithRecordings = new Stack<DateTime>();
		VideoRecords = new Stack<VideoRecord>();
		VideoRecordsCache = new List<VideoRecord>();
		VideoRecordsKeys = new Stack<string>();
		CalendarVideoRecords = new Stack<CalendarVideoRecord>();
		DisconnectedDevices = new Stack<string>();
		CalendarVideoRecordsCache = new List<CalendarVideoRecord>();

		// Wiring these handlers here makes every month change update _maxDay and IsChanged.
		if (MonthChanged == null)
		{
			MonthChanged += CalendarServiceMonthChanged;
		}

		if (StatusChanged == null)
		{
			StatusChanged += CalendarServiceStatusChanged;
		}
	}

	public event EventHandler MonthChanged;
	public event EventHandler StatusChanged;
	public delegate void EventHandler(object sender, EventArgs e);

	public Action UpdateMonthMode { get; set; }
	public Action GoTodayAction { get; set; }
	public Action UpdateAction { get; set; }

	public async Task UpdateCalendar(IList<Models.Device> devices, StreamType streamType, bool onlyCache = false)
	{
		try
		{
			// With no callback to notify, the method returns before clearing anything, so earlier
			// results stay in place.
			if (UpdateMonthMode is null) return;

			DaysWithRecordings.Clear();
			CalendarVideoRecords.Clear();
			DisconnectedDevices.Clear();


			// Only channels marked for recording are queried, ordered by their device's position
			// in the list and then by channel index.
			var channels = devices
				.SelectMany(d => d.Channels)
				.Where(c => c.RecordingSelected)
				.OrderBy(c => devices.IndexOf(c.Device))
				.ThenBy(c => c.Index)
				.ToArray();

			// Devices desconectados
			var disconnectedDevices = channels.Select(c => c.Device).Distinct().ToList();
			// Devices already connected are dropped. Each remaining one gets one connection
			// attempt, and only a non-null failed result marks its serial as disconnected, so its
			// channels are skipped below.
			disconnectedDevices.RemoveMany(_deviceService.ConnectedDevices);
			
			foreach (Models.Device disconnectedDevice in disconnectedDevices)
			{
				DeviceResult result = await _deviceService.ConnectDevice(disconnectedDevice);

				if (result is not null && !result.IsSuccess)
				{
					DisconnectedDevices.Push(disconnectedDevice.Serial);
				}
			}

			foreach (Channel channel in channels)
			{
				if (DisconnectedDevices.Contains(channel.Device.Serial))
					continue;

				// The key includes today's date, so an entry cached on an earlier day no longer
				// matches and the month is queried again. The cached record must also span exactly
				// the first to the last day of the month.
				if (VideoRecordsKeys.Contains($"{channel.DeviceId}-{channel.Id}-{DateTime.Today}-{CurrentMonth.Year}-{CurrentMonth.Month}-{streamType}"))
				{
					var calendarVideoRecordCache = CalendarVideoRecordsCache
						.FirstOrDefault(x => x.Channel.Id == channel.Id && 
							x.StartTime == new DateTime(CurrentMonth.Year, CurrentMonth.Month, 1) && 
							x.EndTime == new DateTime(CurrentMonth.Year, CurrentMonth.Month, _maxDay, 23, 59, 59) && 
							x.StreamType == streamType);

					if (calendarVideoRecordCache is not null)
					{
						CalendarVideoRecords.Push(calendarVideoRecordCache);
						continue;
					}
				}

				// With onlyCache set, channels missing from the cache add no dates.
				if (!onlyCache)
				{
					CalendarVideoRecord calendarVideoRecord = null;

					try
					{
						// For February 2024, _maxDay is 29, so the range runs from Feb 1 00:00:00
						// to Feb 29 23:59:59.
						calendarVideoRecord = await _deviceService.GetDatesWithRecords(
							channel,
							new DateTime(CurrentMonth.Year, CurrentMonth.Month, 1),
							new DateTime(CurrentMonth.Year, CurrentMonth.Month, _maxDay, 23, 59, 59),
							streamType);
					}
					catch (Exception exception)
					{
						// A message containing this code is treated as a lost connection, so the
						// device's later channels are skipped in this pass.
						if (exception.Message.Contains("Error Code: 9"))
						{
							DisconnectedDevices.Push(channel.Device.Serial);
						}

						Log.Warning(nameof(IDeviceService.GetDatesWithRecords), exception);
						continue;
					}

					// Only results that contain dates are cached, so a channel with none is
					// queried again on the next call.
					if (calendarVideoRecord is not null && calendarVideoRecord.Dates.Any())
					{
						CalendarVideoRecords.Push(calendarVideoRecord);
						CalendarVideoRecordsCache.Add(calendarVideoRecord);
						VideoRecordsKeys.Push($"{channel.DeviceId}-{channel.Id}-{DateTime.Today}-{CurrentMonth.Year}-{CurrentMonth.Month}-{streamType}");
					}
				}
			}

			if (!CalendarVideoRecords.Any())
			{
				UpdateMonthMode.Invoke();
				return;
			}

			var dateLists = CalendarVideoRecords.Where(x => x is not null).Select(x => x.Dates);
			var  dates = new List<DateTime>();

			foreach (var dateList in dateLists)
			{
				dates.AddRange(dateList);
			}

			// Dates from all channels are merged by day number. For example, recordings on the 3rd
			// from two channels give one entry for the 3rd of CurrentMonth.
			var days = dates.Select(x => x.Day).Distinct();
			foreach (var day in days)
			{
				DaysWithRecordings.Push(new DateTime(CurrentMonth.Year, CurrentMonth.Month, day));
			}

			UpdateMonthMode.Invoke();
		}
		catch (Exception exception)
		{
			// On any failure UpdateMonthMode is not called, and the collections keep whatever was
			// filled so far.
			Log.Warning(nameof(UpdateCalendar), exception);
		}
	}

	private void CalendarServiceStatusChanged(object sender, EventArgs e)
	{

	}

	private void CalendarServiceMonthChanged(object sender, EventArgs e)
	{
		_maxDay = DateTime.DaysInMonth(CurrentMonth.Year, CurrentMonth.Month);
		IsChanged = true;
	}

	/// <summary>
	/// Replaces each cache and result collection with a new empty one. The disconnected-device list
	/// is left as it is.
	/// </summary>
	public void ClearAll()
	{
		VideoRecordsKeys.Clear();
		VideoRecords.Clear();
		VideoRecordsCache.Clear();
		DaysWithRecordings.Clear();
		CalendarVideoRecords.Clear();
		CalendarVideoRecordsCache.Clear();

		VideoRecordsKeys = null;
		VideoRecords = null;
		VideoRecordsCache = null;
		DaysWithRecordings = null;
		CalendarVideoRecords = null;
		CalendarVideoRecordsCache = null;
		
		DaysWithRecordings = new Stack<DateTime>();
		VideoRecords = new Stack<VideoRecord>();
		VideoRecordsCache = new List<VideoRecord>();
		VideoRecordsKeys = new Stack<string>();
		CalendarVideoRecords = new Stack<CalendarVideoRecord>();
		CalendarVideoRecordsCache = new List<CalendarVideoRecord>();
	}

	public DateTime CurrentMonth
	{
		get => _currentMonth;
		set
		{
			if (!Equals(_currentMonth, value))
			{
				_currentMonth = value;
				MonthChanged.Invoke(value, EventArgs.Empty);
			}
		}
	}

	public bool IsChanged
	{
		get => _isChanged;
		set
		{
			_isChanged = value;
			// The sender passed to StatusChanged is a boolean that is true only when the calendar
			// changed and channels are selected.
			StatusChanged.Invoke(value && IsChannelsSelected, EventArgs.Empty);
		}
	}

	public bool IsChannelsSelected { get; set; }
	public Stack<DateTime> DaysWithRecordings { get; set; }
	private Stack<VideoRecord> VideoRecords { get; set; }
	private IList<VideoRecord> VideoRecordsCache { get; set; }
	private Stack<CalendarVideoRecord> CalendarVideoRecords { get; set; }
	private IList<CalendarVideoRecord> CalendarVideoRecordsCache { get; set; }
	private Stack<string> VideoRecordsKeys { get; set; }
	private Stack<string> DisconnectedDevices {  get; set; }
}
