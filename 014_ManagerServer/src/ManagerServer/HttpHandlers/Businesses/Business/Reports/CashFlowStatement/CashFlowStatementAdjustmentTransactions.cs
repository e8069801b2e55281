/*
 * Lists the general-ledger entries behind one account's cash flow statement adjustment between
 * From and To, which are serialized as protobuf fields. Before filtering, the ledger is extended
 * with computed entries for cost of goods sold, asset disposals, investment gains and currency
 * revaluation over the range.
 */
using Manager.Query.GeneralLedger;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashFlowStatement
{
    [ProtoContract]
    sealed class CashFlowStatementAdjustmentTransactions : TransactionViewer
    {
        [ProtoMember(1)]
        public DateTime From;

        [ProtoMember(2)]
        public DateTime To;

        [ProtoMember(3)]
        public Guid Account;

        protected override bool ShowBaseAmount()
        {
            return true;
        }

        protected override IEnumerable<GeneralLedgerTransaction> GetTransactions()
        {
            return new GeneralLedger(FileID)
                .CalculateInventoryCostOfGoodsSold()
                .DisposeFixedAssets()
                .DisposeIntangibleAssets()
                .CalculateCapitalGainsOnInvestments()
                .RevaluateForeignExchangeAccounts(this.From, this.To)
                .Where(x => x.GeneralLedgerAccount.Key == this.Account)
                .Where(x => (x.GeneralLedgerAccount.CashFlowStatementCategory != Manager.Model.CashFlowStatementAccountCategory.Operating) || (!x.IsCashFlowStatementIndirectMethodTransaction))
                .Where(x => x.Date >= this.From && x.Date <= this.To);
        }
    }
}
