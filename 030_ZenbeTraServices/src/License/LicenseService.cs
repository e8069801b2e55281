/*
 * Reads the bundled Licenses.json asset as UTF-8, deserializes it into LicenseInfo entries and
 * returns only those that carry both a license type and a license URL.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System;
using Avalonia.Platform;
using ZenbeTra.Models;

namespace ZenbeTra.Services.License
{
    public class LicenseService : ILicenseService
    {
        public IEnumerable<LicenseInfo> GetLibraryLicenses()
        {
            IEnumerable<LicenseInfo> infos;

            using (var reader = new StreamReader(AssetLoader.Open(new Uri($"avares://ZenbeTra/Assets/Licenses.json")), Encoding.UTF8))
            {
                string json = reader.ReadToEnd();

                infos = JsonSerializer.Deserialize<IEnumerable<LicenseInfo>>(json);
            }

            // The filter is deferred, so entries are checked each time the caller enumerates the
            // result.
            return infos.Where(info => !string.IsNullOrWhiteSpace(info.LicenseType) && !string.IsNullOrWhiteSpace(info.LicenseUrl));
        }
    }
}
