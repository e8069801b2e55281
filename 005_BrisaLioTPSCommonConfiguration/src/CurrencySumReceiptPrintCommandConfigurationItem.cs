/*
 * Currency-sum command that reads its ValueName as a comma-separated list of names.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public class CurrencySumReceiptPrintCommandConfigurationItem : CurrencyReceiptPrintCommandConfigurationItem
    {
        public override ReceiptPrintCommandType PrintCommandType => ReceiptPrintCommandType.CurrencySum;

        public List<string> SummationNames
        {
            get
            {
                // Empty entries are dropped before trimming, not after. So "A, B,,C" gives A, B,
                // C, but "A, ,B" keeps an empty name between A and B.
                var names = ValueName.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                for(var i = 0; i < names.Count(); i++)
                {
                    names[i] = names[i].Trim();
                }
                return names.ToList();
            }
        }
    }
}
