/*
 * Builds a fixed folder tree under the application data root and fills it from a configuration
 * archive fetched over HTTP. The constructor and DownloadConfiguration both call
 * EnsureConfigurationDirectories, so the tree exists before extraction writes into it.
 * DownloadConfiguration saves the archive to configSavePath in the Data folder, extracts each
 * entry under Data/Configuration, and then deletes the archive. The static paths are shared with
 * PrintService, which hands the Data folder to the print server.
 */
using System;
using System.IO;
using System.Net;
using System.IO.Compression;
using log4net;

namespace NorraLia.Service
{
	public class ConfigurationService
	{
		private readonly ILog log = LogManager.GetLogger(typeof(ConfigurationService));

		public static readonly string configSaveParentFolder = Path.Combine(ServiceConfig.AppDataRoot, "Data");
		public static readonly string configSavePath = Path.Combine(configSaveParentFolder, "Configuration.zip");

		public ConfigurationService()
		{
			this.EnsureConfigurationDirectories();
		}

		/// <summary>
		/// CreateDirectory succeeds when a folder already exists, so repeated calls only add
		/// missing folders. Failures are logged instead of thrown, which leaves later writes to
		/// fail on their own.
		/// </summary>
		public void EnsureConfigurationDirectories()
		{
			log.Debug("Ensuring directories to store the configurations");

			try
			{
				Directory.CreateDirectory(configSaveParentFolder);
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration"));
				
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "User"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "User", "ReceiptPrinters"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "User", "TagPrinters"));

				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "TagTweaks"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "Tags"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "TagPrinterModels"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "TagMedia"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "Receipts"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "ReceiptPrinterModels"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "ReceiptRepeaterBlocks"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "ReceiptInf"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "ReceiptBlocks"));
				Directory.CreateDirectory(Path.Combine(configSaveParentFolder, "Configuration", "System", "Fonts"));
			}
			catch (Exception e)
			{
				log.Error("Could not create configuration directories, it is likely there is a permission issue", e);
			}
		}

		/// <summary>
		/// Clears each file's attributes first because File.Delete refuses read-only files. It then
		/// recurses into subfolders depth-first and deletes the emptied folder non-recursively.
		/// </summary>
		private static void DeleteDirectory(string path)
		{
			string[] files = Directory.GetFiles(path);
			string[] dirs = Directory.GetDirectories(path);

			foreach (string file in files)
			{
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}

			foreach (string dir in dirs)
			{
				DeleteDirectory(dir);
			}

			Directory.Delete(path, false);
		}

		// returns true on success
		public bool DownloadConfiguration()
		{
			log.Info("Configuration is needed");

			try
			{
				using (var wc = new WebClient())
				{
					wc.DownloadFile(ServiceConfig.BaseUrl + "/config/configuration-1.0.zip", ConfigurationService.configSavePath);
				}
			}
			catch (WebException)
			{
				return false;
			}

			// ExtractToFile does not create parent folders, so the expected subfolders are
			// recreated here in case they were removed after construction.
			this.EnsureConfigurationDirectories();

			log.Info("Unzipping Configuration: " + ConfigurationService.configSavePath);

			string configurationFolder = Path.GetFullPath(Path.Combine(Service.ConfigurationService.configSaveParentFolder, "Configuration"));
			// The trailing separator keeps a sibling such as Data/ConfigurationOld from passing
			// the prefix test. It also excludes the Configuration folder itself.
			string configurationPrefix = configurationFolder.EndsWith(Path.DirectorySeparatorChar.ToString())
				? configurationFolder
				: configurationFolder + Path.DirectorySeparatorChar;

			using (ZipArchive archive = ZipFile.OpenRead(ConfigurationService.configSavePath))
			{
				foreach (var entry in archive.Entries)
				{
					// Backslashes become forward slashes so that archives written with either
					// separator resolve to the same nested path.
					string relativePath = entry.FullName.Replace('\\', '/');

					var destinationPath = Path.GetFullPath(Path.Combine(configurationFolder, relativePath));

					// An entry such as "../x.txt" resolves to Data/x.txt, which lacks the prefix
					// and is skipped with a warning.
					if (!destinationPath.StartsWith(configurationPrefix, StringComparison.Ordinal))
					{
						log.Warn("Skipping configuration entry outside of the configuration folder: " + entry.FullName);
						continue;
					}

					// An empty Name marks a folder entry whose FullName ends in a slash.
					// GetDirectoryName strips that trailing separator to give the folder to
					// create.
					if (entry.Name == "")
					{
						System.IO.Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
					}
					else
					{
						entry.ExtractToFile(destinationPath, true);
					}
				}
			}

			log.Info("Removing old zip folder: " + ConfigurationService.configSavePath);

			// Reached only when every entry was handled without an exception; a failed extraction
			// leaves the archive on disk.
			File.Delete(ConfigurationService.configSavePath);

			return true;
		}
	}
}
