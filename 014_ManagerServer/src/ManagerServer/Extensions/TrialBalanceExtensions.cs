/*
 * Gives the subtitle of a trial balance: its own description when set, otherwise a localized
 * from-to line built from the first period's dates, so that period must then exist.
 */
using System;
using ManagerServer.Globalization;
using ManagerServer.Extensions;
using Model = Manager.Model;

namespace ManagerServer.Extensions
{
    public static class TrialBalanceExtensions
    {
        public static string GetSubtitle(this Model.TrialBalance o)
        {
            if (!String.IsNullOrWhiteSpace(o.Description))
            {
                return o.Description;
            }
            else
            {
                return String.Format(Strings.For_the_period_from_XXX_to_XXX, o.Periods[0].From.ToLocalShortDisplayString(), o.Periods[0].To.ToLocalShortDisplayString());
            }
        }
    }
}
