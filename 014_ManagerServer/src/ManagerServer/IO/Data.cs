/*
 * Holds the data directory. It defaults to a folder under local application data, and a path saved
 * in a marker file overrides it if that directory exists.
 */
namespace ManagerServer.IO
{
using System.IO;

	public static class Data
	{
		public static string DefaultDir = Path.Combine(
			System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
			"Manager");

		public static string CustomDir = Path.Combine(DefaultDir, "data");

		static Data()
		{
			if (File.Exists(CustomDir))
			{
				var dataDir = File.ReadAllText(CustomDir);
				if (Directory.Exists(dataDir))
					current = dataDir;
				else
					File.Delete(CustomDir);
			}
		}

		/// <summary>
		/// Static field initializers run before the static constructor body, so this default is set
		/// first and the constructor can replace it.
		/// </summary>
		private static string current = DefaultDir;
		public static string Current
		{
			get
			{
				return current;
			}
			set
			{
				if (!Directory.Exists(DefaultDir))
					Directory.CreateDirectory(DefaultDir);
				// A null value is saved as empty text.
				File.WriteAllText(CustomDir, value ?? string.Empty);
				current = value;
			}
		}
	}
}
