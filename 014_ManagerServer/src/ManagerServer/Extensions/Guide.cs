/*
 * Lazily loads guide entries from Guides.json in the application base directory on first read of
 * All and caches them statically.
 */
namespace ManagerServer.Extensions;

using System;
using System.IO;
using Newtonsoft.Json;

internal sealed class Guide
{
    private static Guide[] guides;

    public int id;
    public string[] tags;
    public string title;

    internal static Guide[] All
    {
        get
        {
            if (guides == null)
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Guides.json");

                if (File.Exists(path))
                {
                    guides = JsonConvert.DeserializeObject<Guide[]>(File.ReadAllText(path));
                }
                else
                {
                    // A missing file caches an empty array, so the file is not looked for again.
                    guides = [];
                }
            }

            return guides;
        }
    }
}
