/*
 * Reports whether any account in the current business carries a code. Balance sheet accounts,
 * profit and loss accounts and both kinds of control account are checked in turn, and the first
 * non-null Code found ends the search with true.
 */
using System.Linq;
using Manager;
using Model = Manager.Model;

namespace ManagerServer.Extensions
{
    public static class AccountCodes
    {
        public static bool AccountCodesInUse(this HttpHandler httpHandler)
        {
            var accounts = httpHandler.GetEntityObjects();

            if (accounts.OfType<Model.BalanceSheetAccount>().Any(x => x.Code != null))
            {
                return true;
            }

            if (accounts.OfType<Model.ProfitAndLossStatementAccount>().Any(x => x.Code != null))
            {
                return true;
            }

            if (accounts.OfType<Model.BalanceSheetControlAccount>().Any(x => x.Code != null))
            {
                return true;
            }

            if (accounts.OfType<Model.ProfitAndLossStatementControlAccount>().Any(x => x.Code != null))
            {
                return true;
            }

            // Reached only when none of the four account kinds holds a non-null Code.
            return false;
        }
    }
}
