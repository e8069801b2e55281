using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using ZenbeTra.Core.Utils;

namespace ZenbeTra.Core.Extension
{
    public static class Extensions
    {
        /// <summary>
        /// A bit rate as text in its best unit, e.g. 1572864 gives "1.50 Mbps" (see DataSize).
        /// </summary>
        public static string ConvertToBestUnit(this double value) => new DataSize((long)value).ToString();

        /// <summary>
        /// True for a recording file in the device's own format (".dav", any case).
        /// </summary>
        public static bool IsDAVFile(this string path)
            => string.Equals(Path.GetExtension(path), ".dav", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// An address fit for the log: scheme, host and port only; path, query and credentials are
        /// left out. Text that is no absolute address gives "***".
        /// </summary>
        public static string ObfuscateUrl(this string url)
            => Uri.TryCreate(url, UriKind.Absolute, out var uri)
                ? $"{uri.Scheme}://{uri.Host}{(uri.IsDefaultPort ? string.Empty : ":" + uri.Port)}/***"
                : "***";

        /// <summary>
        /// The value moved linearly from one range to another, e.g. 50 of 0..100 gives 64 of 0..128.
        /// </summary>
        public static int ConvertRange(this int value, int fromStart, int fromEnd, int toStart, int toEnd)
            => (int)Math.Round(toStart + (value - fromStart) * (double)(toEnd - toStart) / (fromEnd - fromStart));

        /// <summary>
        /// All items but the last one.
        /// </summary>
        public static IEnumerable<T> DropLast<T>(this IEnumerable<T> source) => source.SkipLast(1);

        /// <summary>
        /// Draws the control above its siblings in the parent panel.
        /// </summary>
        public static void ToTop(this Control control)
        {
            if (control.Parent is not Panel panel)
                return;

            var top = panel.Children.Where(c => c != control).Select(c => c.ZIndex).DefaultIfEmpty(0).Max();
            control.ZIndex = top + 1;
        }
    }
}
