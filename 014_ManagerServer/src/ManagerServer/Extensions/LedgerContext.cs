using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// The general ledger's context (Manager.Extensions.GeneralLedgerContext) over the business's active tax codes
    /// (TaxCodes.GetActiveTaxCodes: the in-built ones it uses, its own, UK VAT flat rate): a tax-exclusive line gets
    /// its tax at their rates, and the ledger (Transactions) splits the tax payable off at their payable rates.
    /// </summary>
    internal sealed class LedgerContext : Manager.Extensions.GeneralLedgerContext
    {
        public readonly Dictionary<Guid, TaxCodes.TaxCode> TaxCodes;

        public LedgerContext(IEnumerable<Manager.Model.Object> records, TaxCodes.TaxCode[] taxCodes) : base(records) =>
            TaxCodes = taxCodes.ToDictionary(x => x.Key);

        public override decimal GetGrossAmount(TransactionLine line, decimal amount, bool amountsIncludeTax) =>
            !amountsIncludeTax && line.TaxCode != null && TaxCodes.TryGetValue(line.TaxCode.Value, out var taxCode)
                ? amount + taxCode.CalculateTaxAmounts(amount, NumberDecimalDigits, false).Sum(x => x.Item2) : amount;
    }
}
