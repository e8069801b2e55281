/*
 * Keeps a process-wide, case-insensitive key/value store whose keys are colon-separated paths such
 * as "GlobalSettings:UpdateUrl". The Set* methods flatten settings objects and external data
 * profiles into these paths. Get converts a stored value to the requested type.
 * SerializeToJsonDictionary rebuilds the paths into nested dictionaries through Insert, masking
 * values whose key mentions secret, key or cert.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using Newtonsoft.Json;

namespace QuataVik.Helpers
{
    public static class AppConfig
    {
        /// <summary>
        /// Case-insensitive, so "Local:VaTechBridgeExePath" and "local:vatechbridgeexepath" are one
        /// entry. Null is never stored, because Set removes the key instead, so Get then returns
        /// default and the key drops out of the serialized tree.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> _data = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public static void Set(string key, object value)
        {
            if (value == null)
            {
                _data.TryRemove(key, out _);
                return;
            }
            _data[key] = value;
        }

        /// <summary>
        /// Returns the value unchanged when it already is T. A stored string is parsed as JSON, so
        /// "42" read as int gives 42. Any other value is round-tripped through JSON, so a stored
        /// int 5 read as long gives 5. Missing keys and failed conversions give default(T).
        /// </summary>
        public static T Get<T>(string key)
        {
            if (!_data.TryGetValue(key, out var val) || val == null) return default;
            if (val is T t) return t;
            try
            {
                if (val is string s) return JsonConvert.DeserializeObject<T>(s);
                // try conversion via JSON serialization
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(val));
            }
            catch
            {
                return default;
            }
        }

        public static IDictionary<string, object> SerializeToJsonDictionary()
        {
            var root = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in _data)
            {
                // Matches anywhere in the full path, so "ExternalDataProfiles:0:AccessKey" and its
                // SecretKey sibling are masked. Only the length is kept, so a 4-character value
                // becomes "***** (4)".
                if (kv.Key.Contains("secret", StringComparison.OrdinalIgnoreCase) ||
                    kv.Key.Contains("key", StringComparison.OrdinalIgnoreCase) ||
                    kv.Key.Contains("cert", StringComparison.OrdinalIgnoreCase))
                {
                    Insert(root, kv.Key.Split(':'), 0, "***** (" + kv.Value?.ToString()?.Length + ")");
                    continue;
                }
                Insert(root, kv.Key.Split(':'), 0, kv.Value);
            }

            return root;
        }

        public static void SetGlobalSettings(PropojkaGlobalSettingsDto settings)
        {
            Set($"GlobalSettings:UpdateEnabled", settings.UpdateEnabled);
            // Null becomes an empty string so the key stays present instead of being removed by
            // Set.
            Set($"GlobalSettings:UpdateUrl", settings.UpdateUrl ?? string.Empty);
        }

        public static void SetDeviceSettings(PropojkaDeviceSettingsDto settings)
        {
            if (settings.Settings != null)
            {
                Set($"DeviceSettings:UpdateEnabled", settings.Settings.UpdateEnabled);
                // A blank path leaves any earlier stored value in place rather than clearing it.
                if (!string.IsNullOrWhiteSpace(settings.Settings.VaTechBridgeExePath))
                    Set($"Local:VaTechBridgeExePath", settings.Settings.VaTechBridgeExePath);
                if (!string.IsNullOrWhiteSpace(settings.Settings.VaTechBridgeWorkDir))
                    Set($"Local:VaTechBridgeWorkDir", settings.Settings.VaTechBridgeWorkDir);

            }
        }
        public static void SetExternalDataProfiles(IEnumerable<ExternalDataProfile> profiles, System.Security.Cryptography.X509Certificates.X509Certificate2? cert, string publicCert)
        {
            var json = JsonConvert.SerializeObject(profiles);
            int idx = 0;
            foreach (var k in _data.Keys)
            {
                // Removing every existing profile key first stops a shorter new list from leaving
                // stale higher indexes or an old IdExternalDataProfile behind.
                if (k.StartsWith("ExternalDataProfiles:", StringComparison.OrdinalIgnoreCase))
                    _data.TryRemove(k, out _);
            }
            foreach (var p in profiles)
            {
                // Each profile gets its own index, e.g. "ExternalDataProfiles:2:Bucket"; entries
                // from an earlier list are removed before the new ones are stored.
                var prefix = $"ExternalDataProfiles:{idx++}";
                Set($"{prefix}:Bucket", p.Bucket ?? string.Empty);
                Set($"{prefix}:BucketPath", p.BucketPath ?? string.Empty);
                if (p.IdExternalDataProfile.HasValue)
                    Set($"{prefix}:IdExternalDataProfile", p.IdExternalDataProfile.Value);
                Set($"{prefix}:Path", p.Path ?? string.Empty);
                Set($"{prefix}:DeviceType", p.DeviceType ?? string.Empty);
                Set($"{prefix}:SyncRole", p.SyncRole ?? string.Empty);
                Set($"{prefix}:SourceRights", p.SourceRights ?? string.Empty);
                Set($"{prefix}:TargetRights", p.TargetRights ?? string.Empty);
                // A null result is stored as an empty string, like the other fields, so every
                // profile index carries the same keys apart from the optional id.
                Set($"{prefix}:AccessKey", ClientCertificateManager.DecryptString(cert, p.AccessKey) ?? string.Empty);
                Set($"{prefix}:SecretKey", ClientCertificateManager.DecryptString(cert, p.SecretKey) ?? string.Empty);
                Set($"{prefix}:FileMask", p.FileMask ?? string.Empty);
                Set($"{prefix}:FileExclude", p.FileExclude ?? string.Empty);
            }
        }

        /// <summary>
        /// Walks one path part per call and creates missing case-insensitive child dictionaries, so
        /// "A:B:C" lands at node["A"]["B"]["C"]. A non-dictionary value already at an intermediate
        /// part is replaced by a new dictionary. A later leaf overwrites whatever occupies its
        /// slot.
        /// </summary>
        private static void Insert(IDictionary<string, object> node, string[] parts, int index, object value)
        {
            string part = parts[index];
            if (index == parts.Length - 1)
            {
                node[part] = value;
                return;
            }
            if (!node.TryGetValue(part, out var next) || !(next is IDictionary<string, object> dict))
            {
                dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                node[part] = dict;
            }
            Insert(dict, parts, index + 1, value);
        }
    }
}
