/*
 * Holds the settings the services share: server address, per-installation GUID, app data folder
 * and app version. Reading Guid loads or creates the log.ctx file through LogContext.
 */
using System;
using System.IO;

namespace NorraLia.Service
{
    public static class ServiceConfig
    {
		static string devEnv = "DEV";

		public static string BaseUrl
		{
			get
			{
				// NORRALIA_SERVICE_URL points the program at another server (a stand-in on this machine).
				return Environment.GetEnvironmentVariable("NORRALIA_SERVICE_URL") ?? "https://ca-print-app.example";
			}
		}

		public static string Guid
		{
			get
			{
				return LogContext.Instance.guid;
			}
		}

		public static string AppDataRoot {
			get {
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ExampleVendor", "CAPA");
			}
		}

		public static string Version { get; } = "1.3";
	}
}
