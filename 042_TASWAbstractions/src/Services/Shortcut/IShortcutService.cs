/*
 * Lists existing shortcuts, and adds several in one asynchronous call that reports success as a
 * single bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TA.SW.Abstractions.Models.Shortcut;

namespace TA.SW.Abstractions.Services.Shortcut
{
    public interface IShortcutService
    {
        IEnumerable<ShortcutInfo> GetShortcuts();
        Task<bool> AddShortcuts(IEnumerable<NewShortcutInfo> addInfo);
    }
}
