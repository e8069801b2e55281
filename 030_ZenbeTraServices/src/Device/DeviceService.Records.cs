using ZenbeTra.Models;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Device;

// Missing half of DeviceService: the days with recordings (IDeviceService), month by month
// through RetrieveRecordStatus.
public partial class DeviceService
{
    public Task<CalendarVideoRecord> GetDatesWithRecords(Channel channel, DateTime start, DateTime end, StreamType streamType)
    {
        return Task.Run(() =>
        {
            var dates = new List<DateTime>();
            for (var month = new DateTime(start.Year, start.Month, 1); month <= end; month = month.AddMonths(1))
                RetrieveRecordStatus(channel.Device.LoginId, channel.Index, month.Month, month.Year, ref dates);
            return new CalendarVideoRecord
            {
                Channel = channel, StartTime = start, EndTime = end, StreamType = streamType,
                Dates = dates.Where(d => d >= start.Date && d <= end).ToList()
            };
        });
    }
}
