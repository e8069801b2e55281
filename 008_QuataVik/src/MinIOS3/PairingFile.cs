using System.Net.NetworkInformation;
using System.Net.Sockets;
using static QuataVik.Services.Thumbs;

namespace MinIOS3;

/// <summary>Fills what the file system and this machine tell about an uploaded file.</summary>
public static class PairingFile
{
    public static void GetFileInfo(string fileName, PairingFileInfo info)
    {
        var file = new FileInfo(fileName);
        if (file.Exists)
        {
            info.FileSize = file.Length;
            info.FileCreated = file.CreationTimeUtc;
        }

        info.Extension = file.Extension;
        info.MimeType = MimeTypeOf(file.Extension);
        info.MachineName = Environment.MachineName;
        info.OsVersion = Environment.OSVersion.VersionString;
        var adapter = NetworkInterface.GetAllNetworkInterfaces()
            .FirstOrDefault(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        info.MacAddress = adapter?.GetPhysicalAddress().ToString();
        info.IpAddress = adapter?.GetIPProperties().UnicastAddresses
            .FirstOrDefault(address => address.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
    }

    private static string MimeTypeOf(string extension) => extension.ToLowerInvariant() switch
    {
        ".jpg" or ".jpeg" => "image/jpeg",
        ".png" => "image/png",
        ".bmp" => "image/bmp",
        ".gif" => "image/gif",
        ".tif" or ".tiff" => "image/tiff",
        ".dcm" => "application/dicom",
        ".pdf" => "application/pdf",
        ".xml" => "application/xml",
        ".json" => "application/json",
        ".txt" => "text/plain",
        _ => "application/octet-stream",
    };
}
