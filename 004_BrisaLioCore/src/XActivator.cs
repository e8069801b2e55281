/*
 * Resolves a type from its name by trying several sources in turn, then builds instances through
 * compiled constructor calls. The sources are a name cache, the runtime's own lookup, the named or
 * entry assembly, every assembly already loaded, and finally DLL files under the current
 * directory. All lookups share one cache keyed by full type name. Each assembly searched has all
 * its exported types added to that cache, so later requests for any of them return at once. A
 * second cache holds one compiled creator per type, and creation needs a parameterless constructor
 * because Expression.New is given no arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;

using BrisaLio.Core.Strings;

namespace BrisaLio.Core
{
	public static class XActivator
	{
		#region Create Instance Of Type
		
		/// <summary>
		/// Compiles a no-argument "new" into a delegate once per type and reuses it afterwards. The
		/// lookup and the store are separate steps, so two threads may each compile one and the
		/// later store wins; either delegate builds the same kind of object.
		/// </summary>
		private static object CreateInstanceFromType(Type type)
		{
			if (!instanceCreatorCache.TryGetValue(type, out var lambda))
			{
				var newExpression = Expression.New(type);
				lambda = Expression.Lambda<Func<object>>(newExpression).Compile();
				instanceCreatorCache[type] = lambda;
			}
			return lambda();
		}

		/// <summary>
		/// The name-only overloads pass true for recurseSubFolders and ignoreCase and false for
		/// allowNonPublicConstructors.
		/// </summary>
		public static object CreateInstance(string typeName) => CreateInstance(typeName, true, true, false);

		public static object CreateInstance(string typeName, string assemblyName) => CreateInstance(typeName, assemblyName, true, true, false);

		public static object CreateInstance(string typeName, bool recurseSubFolders, bool ignoreCase, bool allowNonPublicConstructors)
		{
			var type = GetTypeFromName(typeName, recurseSubFolders, ignoreCase);
			return CreateInstance(type, allowNonPublicConstructors);
		}

		public static object CreateInstance(string typeName, string assemblyName, bool recurseSubFolders, bool ignoreCase, bool allowNonPublicConstructors)
		{
			var type = GetTypeFromName(typeName, assemblyName, recurseSubFolders, ignoreCase);
			return CreateInstance(type, allowNonPublicConstructors);
		}

		public static object CreateInstance(Type type, bool allowNonPublicConstructors)
		{
			return CreateInstanceFromType(type);
		}
		#endregion

		#region Find Type methods

		/// <summary>
		/// Any exception from the search, including the final not-found one, becomes a false result
		/// with type set to null.
		/// </summary>
		public static bool TryGetTypeFromName(string qualifiedTypeName, bool recurseSubFolders, bool ignoreCase, out Type type)
		{
			try
			{
				type = GetTypeFromName(qualifiedTypeName, recurseSubFolders, ignoreCase);
			}
			catch
			{
				type = null;
			}
			return type != null;
		}

		/// <summary>
		/// Splits the text at its first comma, so "My.Widget, MyLib, Culture=neutral" gives the
		/// type "My.Widget" and the assembly " MyLib, Culture=neutral", which is trimmed later.
		/// </summary>
		public static Type GetTypeFromName(string fullyQualifiedTypeName, bool recurseSubFolders, bool ignoreCase)
		{
			var fullTypeName = fullyQualifiedTypeName.LeftOfFirst(",");
			var assemblyName = fullyQualifiedTypeName.RightOfFirst(",");
			return GetTypeFromName(fullTypeName, assemblyName, recurseSubFolders, ignoreCase);
		}

		public static Type GetTypeFromName(string fullTypeName, string qualifiedAssemblyName, bool recurseSubFolders, bool ignoreCase)
		{
			XArgumentChecker.ThrowIfNullOrWhitespace(fullTypeName, nameof(fullTypeName));
			XArgumentChecker.ThrowIfNullOrWhitespace(qualifiedAssemblyName, nameof(qualifiedAssemblyName));

			// The cache is keyed by the type name exactly as passed, and a hit skips every search
			// below.
			var cachedType = FindTypeCache(fullTypeName);
			if (cachedType != null)
				return cachedType;

			qualifiedAssemblyName = qualifiedAssemblyName.Trim();

			// Given a name without an assembly, Type.GetType looks only in the calling assembly
			// and the core library. A hit is cached under the requested name.
			var type = Type.GetType(fullTypeName);
			if (type != null)
			{
				TypeCache.TryAdd(fullTypeName, type);
				return type;
			}

			// We may get an assembly name like "BrisaLio.Core" when the assembly name is actually "BrisaLio.Core.dll"
			// We need to handle that.
			var entryAssy = Assembly.GetEntryAssembly();
			var friendlyAssemblyName = qualifiedAssemblyName.LeftOfFirst(",").Trim();
			// The entry assembly is used directly because Assembly.Load would not match it by a
			// shortened name. GetEntryAssembly can be null when the code is hosted, and then the
			// name is loaded directly.
			Assembly assyName = null;
			try
			{
				assyName = entryAssy != null && friendlyAssemblyName == entryAssy.FullName.LeftOfFirst(',').Trim()
					? entryAssy
					: Assembly.Load(new AssemblyName(qualifiedAssemblyName));
			}
			catch
			{
				// ignored
			}

			type = assyName == null ? null : FindTypeInAssembly(fullTypeName, assyName, ignoreCase);
			if (type != null)
				return type;

			try
			{
				// Each loaded assembly visited is cached whole before its lookup. A failed pass
				// therefore leaves every exported type of every loaded assembly in the cache.
				var assemblies = AppDomain.CurrentDomain.GetAssemblies();

				foreach (var assembly in assemblies)
				{
					type = FindTypeInAssembly(fullTypeName, assembly, ignoreCase);
					if (type != null)
						return type;
				}
			}
			catch
			{
				// ignored
			}

			var appCurrentFolder = Environment.CurrentDirectory;

			// For the friendly name "MyLib" this gives the current directory joined with "MyLib",
			// plus ".dll". Any failure falls through to the folder scan.
			var psAssyDllPath = Path.Combine(appCurrentFolder, friendlyAssemblyName) + ".dll";
			try
			{
				type = FindTypeInAssembly(fullTypeName, Assembly.Load(new AssemblyName(psAssyDllPath)),
					ignoreCase);
				if (type != null)
					return type;
			}
			catch
			{
				// ignored
			}

			var recurseOption = recurseSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

			// Unlike the other steps, this listing is not inside a try. An error from reading the
			// folder reaches the caller instead of the not-found exception below.
			var assemblyFilePaths = Directory.GetFiles(appCurrentFolder, "*.dll", recurseOption);
			foreach (var assemblyFilePath in assemblyFilePaths)
			{
				try
				{
					var assy = Assembly.LoadFile(assemblyFilePath);
					if (assy == null)
						continue;
					type = FindTypeInAssembly(fullTypeName, assy, ignoreCase);
					if (type != null)
						return type;
				}
				catch (Exception)
				{
					// ignored
				}
			}

			throw new Exception($"Type '{fullTypeName},{qualifiedAssemblyName}' could not be found.");
		}

		public static void Cache(Assembly assembly)
		{
			// Only exported types are cached, so a non-public type is never found through an
			// assembly search. TryAdd keeps the first type stored under a full name, so a
			// same-named type in a later assembly is not returned.
			var definedTypes = assembly.DefinedTypes;
			Console.WriteLine($"{Thread.CurrentThread.ManagedThreadId} -- Caching: {assembly.FullName}");
			var types = assembly.ExportedTypes.ToList();
			foreach (var type in types)
				TypeCache.TryAdd(type.FullName, type);
		}

		/// <summary>
		/// Exact, case-sensitive match on the full name; returns null on a miss.
		/// </summary>
		public static Type FindTypeCache(string fullTypeName)
		{
			if (TypeCache.TryGetValue(fullTypeName, out var type))
				return type;

			return null;
		}


		/// <summary>
		/// Checks the cache, then caches this assembly under the lock and checks again. The second
		/// check inside the lock skips the caching when another thread has just added the type. The
		/// result can come from a different assembly if that name was cached earlier, and it is
		/// null when nothing cached matches the name.
		/// </summary>
		public static Type FindTypeInAssembly(string fullTypeName, Assembly assembly, bool ignoreCase)
		{
			XArgumentChecker.ThrowIfNullOrWhitespace(fullTypeName, nameof(fullTypeName));
			XArgumentChecker.ThrowIfNull(assembly, nameof(assembly));

			Type type;

			// Find in cache
			type = FindTypeCache(fullTypeName);
			if (type != null)
				return type;

			lock (cacheLock)
			{
				// Find in cache
				type = FindTypeCache(fullTypeName);
				if (type != null)
					return type;

				Cache(assembly);
			}

			// Find in cache
			return FindTypeCache(fullTypeName);
		}
		#endregion

		/// <summary>
		/// Keyed by Type.FullName, which writes nested types with a '+', as in "Outer+Inner".
		/// </summary>
		private static ConcurrentDictionary<string, Type> TypeCache = new ConcurrentDictionary<string, Type>();
		private static IDictionary<Type, Func<object>> instanceCreatorCache = new ConcurrentDictionary<Type, Func<object>>();
		private static object cacheLock = new object();
	}
}
