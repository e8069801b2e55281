using System.Net.Http.Json;
using System.Text.Json;
using ZenbeTra.Models.Enums;
using ZenbeTra.Web;
using ZenbeTra.Web.DTO;

namespace ZenbeTra.Web.Extensions
{
    public static class HttpResponseExtensions
    {
        /// <summary>
        /// Reads the answer as T (an empty T when the body is empty) and sets its status; a failed
        /// call gives the server's error.
        /// </summary>
        public static async Task<T> ReadApiResponse<T>(this HttpResponseMessage response) where T : IApiResponse, new()
        {
            var body = await response.Content.ReadAsStringAsync();
            T result;
            if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(body))
            {
                result = new T();
                if (!response.IsSuccessStatusCode && !string.IsNullOrWhiteSpace(body))
                {
                    try { result.Error = JsonSerializer.Deserialize<ApiError>(body); }
                    catch (JsonException) { result.Error = new ApiError { Message = body }; }
                }
            }
            else
            {
                result = JsonSerializer.Deserialize<T>(body);
            }

            result.StatusCode = (int)response.StatusCode;
            return result;
        }
    }
}

namespace ZenbeTra.Models.Extensions
{
    /// <summary>
    /// Devices and favourite views to and from their form on the account server.
    /// </summary>
    public static class WebModelExtensions
    {
        public static DeviceInfoDto ToWebModel(this Device device) => new()
        {
            Id = device.CloudId == 0 ? null : device.CloudId,
            SerialNumber = device.Serial,
            Name = device.Name,
            Type = device.GetDeviceTypeWeb(),
            Model = device.Model,
            Address = device.Address,
            AlternativeAddress = device.AlternativeAddress,
            DomainAddress = device.DomainAddress,
            UseAddress = device.UseAddress,
            UseAlternativeAddress = device.UseAlternativeAddress,
            UseDomainAddress = device.UseDomainAddress,
            UseCloudConnection = device.UseCloudConnection,
            ServicePort = device.ServicePort,
            HttpPort = device.HttpPort,
            UserName = device.UserName,
            Password = device.Password,
            Channels = device.Channels?.Select(c => new ChannelInfoDto { Index = c.Index, Name = c.Name }).ToList() ?? new()
        };

        public static Device ToLocalModel(this DeviceInfoDto dto)
        {
            var device = new Device
            {
                Id = Guid.NewGuid().ToString(),
                CloudId = dto.Id.GetValueOrDefault(),
                Serial = dto.SerialNumber,
                Name = dto.Name,
                DeviceType = dto.Type.GetDeviceType(),
                Model = dto.Model,
                Address = dto.Address,
                AlternativeAddress = dto.AlternativeAddress,
                DomainAddress = dto.DomainAddress,
                UseAddress = dto.UseAddress,
                UseAlternativeAddress = dto.UseAlternativeAddress,
                UseDomainAddress = dto.UseDomainAddress,
                UseCloudConnection = dto.UseCloudConnection,
                ServicePort = dto.ServicePort,
                HttpPort = dto.HttpPort,
                UserName = dto.UserName,
                Password = dto.Password
            };
            device.Channels = new System.Collections.ObjectModel.ObservableCollection<Channel>(
                (dto.Channels ?? new()).Select(c => new Channel { Index = c.Index, Name = c.Name, Device = device, DeviceId = device.Id }));
            return device;
        }

        public static BookmarkDto ToWebModel(this FavoriteView view) => new()
        {
            Id = view.ClouldId == 0 ? null : view.ClouldId,
            Name = view.Name,
            Layout = (int)view.Layout,
            Items = view.Items?.Select(i => new BookmarkItemDto
            {
                GridIndex = i.GridIndex, SerialNumber = i.DeviceSerialNumber, ChannelIndex = i.ChannelIndex, StreamType = (int)i.StreamType
            }).ToList() ?? new()
        };

        public static FavoriteView ToLocalModel(this BookmarkDto dto) => new()
        {
            ClouldId = dto.Id.GetValueOrDefault(),
            Name = dto.Name,
            Layout = (VideoLayout)dto.Layout,
            Items = (dto.Items ?? new()).Select(i => new FavoriteViewItem
            {
                GridIndex = i.GridIndex, DeviceSerialNumber = i.SerialNumber, ChannelIndex = i.ChannelIndex, StreamType = (StreamType)i.StreamType
            }).ToList()
        };
    }
}
