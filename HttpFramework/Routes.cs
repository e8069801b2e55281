using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace HttpFramework
{
    /// <summary>
    /// Every handler class answers at one path: "/" and its class name in kebab case
    /// (UserPermissionForm → /user-permission-form); where two classes share a name, the last part
    /// of each namespace comes first (/preferences-logo).
    /// </summary>
    public static class Routes
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<Type, string>> byAssembly = new ConcurrentDictionary<Assembly, Dictionary<Type, string>>();

        public static Dictionary<Type, string> GetPaths(Assembly assembly) => byAssembly.GetOrAdd(assembly, a =>
        {
            var types = a.GetTypes().Where(x => !x.IsAbstract && !x.IsGenericTypeDefinition && typeof(HttpHandler).IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null).ToArray();
            var paths = new Dictionary<Type, string>();
            foreach (var group in types.GroupBy(x => Kebab(x.Name)))
            {
                foreach (var type in group)
                    paths[type] = "/" + (group.Count() == 1 ? group.Key : Kebab((type.Namespace ?? "").Split('.').Last()) + "-" + group.Key);
            }
            return paths;
        });

        public static string GetPath(Type type) => GetPaths(type.Assembly).TryGetValue(type, out var path) ? path : "/" + Kebab(type.Name);

        /// <summary>The handler type answering at the first segment of the path, or null.</summary>
        public static Type Find(Assembly assembly, string path)
        {
            var first = "/" + (path ?? "").Trim('/').Split('/')[0].ToLowerInvariant();
            return GetPaths(assembly).FirstOrDefault(x => x.Value == first).Key;
        }

        static string Kebab(string name)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (char.IsUpper(c) && i > 0 && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]))))
                    sb.Append('-');
                sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString().Replace("_", "-");
        }
    }
}
