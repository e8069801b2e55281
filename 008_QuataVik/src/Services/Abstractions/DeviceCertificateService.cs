/*
 * Declares two service contracts. The first gets or creates a per-device client certificate,
 * exports its public part as PEM text and deletes it. The second asks for a file path to open or
 * to save, filtered by one extension, and returns a nullable path.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Avalonia.Platform;
using Avalonia.Platform.Storage;

namespace QuataVik.Services.Abstractions;

public interface IDeviceCertificateService
{
    Task<X509Certificate2> GetOrCreateClientCertificate(Guid idDevice);
    string ExportPublicCertificatePem(X509Certificate2 certificate);
    Task<bool> DeleteClientCertificate();
}

public interface IFileDialogService
{
    Task<string?> PickOpenFileAsync(string title, string filterName, string extension);
    Task<string?> PickSaveFileAsync(string title, string suggestedFileName, string filterName, string extension);
}
