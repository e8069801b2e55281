/*
 * Keeps a per-installation GUID in a JSON file named log.ctx under the application data root.
 * Instance loads it once under a lock. If the file is missing or unreadable, or holds JSON null,
 * CreateContext makes a new GUID and writes it back, so later runs reuse that value.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace NorraLia.Service
{
	[Serializable]
	class LogContext
	{
		private static string logContextFile = Path.Combine(ServiceConfig.AppDataRoot, "log.ctx");

		public string guid;

		private static LogContext _Instance;
		public static LogContext Instance
		{
			get
			{
				// The lock makes concurrent first callers share one loaded or created context.
				lock (contextLock)
				{
					if (_Instance != null)
						return _Instance;

					_Instance = LoadLogContext();
					return _Instance;
				}
			}
		}

		private static object contextLock = new object();

		private static LogContext LoadLogContext()
		{
			try
			{
				return LoadLogContextFromFile(logContextFile, true);
			}
			catch (Exception e)
			{
				return CreateContext();
			}
		}

		private static LogContext LoadLogContextFromFile(string filePath, bool createOnFailure)
		{
			LogContext context = null;

			if (File.Exists(filePath))
			{
				Stream stream = null;

				try
				{
					stream = File.OpenRead(filePath);
					using (var reader = new StreamReader(stream))
						context = JsonConvert.DeserializeObject<LogContext>(reader.ReadToEnd());
					if (context == null)
						return createOnFailure ? CreateContext() : null;
				}
				catch (Exception e)
				{
					return createOnFailure ? CreateContext() : null;
				}
				finally
				{
					if (stream != null)
						stream.Close();
				}
			}
			else
			{
				return createOnFailure ? CreateContext() : null;
			}

			return context;
		}

		private static void SaveContext(LogContext context)
		{
			// This is called from CreateContext while Instance already holds contextLock. C# locks
			// are reentrant on the same thread, so this does not deadlock. FileMode.Create
			// overwrites any earlier file.
			lock (contextLock)
			{
				using (FileStream fs = new FileStream(logContextFile, FileMode.Create))
				using (StreamWriter writer = new StreamWriter(fs))
				{
					writer.Write(JsonConvert.SerializeObject(context));
				}
			}
		}

		public static LogContext CreateContext()
		{
			LogContext context = new LogContext();

			context.guid = System.Guid.NewGuid().ToString();

			SaveContext(context);

			return context;
		}
	}
}
