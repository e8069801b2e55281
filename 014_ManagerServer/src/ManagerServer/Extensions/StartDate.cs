/*
 * Reads the file's opening-balances date from the StartDate object that has the serialization
 * start-date key, and returns null when there is no such object or it has no date.
 */
using System;
using System.Linq;
using Manager.Model;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// Extension methods that enable query based opening balances date access.
    /// </summary>
    internal static class StartDate
    {
        internal static DateTime? GetOpeningBalancesDate(this HttpHandler httpHandler)
        {
            // SingleOrDefault throws when more than one object matches.
            var startDate = httpHandler.Objects.Get(httpHandler.FileID.Value).OfType<Manager.Model.StartDate>().SingleOrDefault(x => x.Key == Manager.Serialization.StartDate);

            if (startDate != null && startDate.Date.HasValue)
                return startDate.Date.Value;

            return null;
        }
    }
}
