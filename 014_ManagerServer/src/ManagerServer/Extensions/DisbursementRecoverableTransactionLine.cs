namespace ManagerServer.Extensions
{
    #region Using Directives

    using System;
    using System.Linq;

    using Manager.Model;
    // The receipts and payments whose lines are TransactionLines: the bank ones the built receipt and payment forms enter.
    using Payment = Manager.Model.BankPayment;
    using Receipt = Manager.Model.BankReceipt;

    #endregion //Using Directives

    public static class DisbursementRecoverableTransactionLine
    {
        /// <summary>
        /// Gets the disbursement recoverable transaction line.
        /// </summary>
        /// <param name="httpHandler">The HTTP handler.</param>
        /// <param name="transactionId">The transaction id.</param>
        /// <param name="disbursementId">The disbursement id.</param>
        /// <returns>Returns the Manager.Model.TransactionLine object</returns>
        public static TransactionLine GetDisbursementRecoverableTransactionLine(this HttpHandler httpHandler, Guid transactionId, Guid disbursementId)
        {
            // SingleOrDefault throws if more than one object in the file shares this key; an
            // unknown key yields null.
            return httpHandler.Objects.Get(httpHandler.FileID.Value).SingleOrDefault(x => x.Key == transactionId).GetDisbursementRecoverableTransactionLine(disbursementId);
        }

        /// <summary>The disbursement's line of this transaction (each read of the store gives new copies: a caller changing
        /// the line stores the transaction it took the line from).</summary>
        public static TransactionLine GetDisbursementRecoverableTransactionLine(this Manager.Model.Object transaction, Guid disbursementId)
        {
            if (transaction == null)
            {
                return null;
            }

            TransactionLine[] lines = null;

            // Only purchase invoices, payments, receipts (bank and cash) and expense claims are searched (a journal
            // entry's lines are debits and credits, not TransactionLines); any other object type returns null below.
            if (transaction is PurchaseInvoice)
            {
                lines = ((PurchaseInvoice)transaction).Lines;
            }

            if (transaction is Payment)
            {
                lines = ((Payment)transaction).Lines;
            }

            if (transaction is Receipt)
            {
                lines = ((Receipt)transaction).Lines;
            }

            if (transaction is CashTransaction)
            {
                lines = ((CashTransaction)transaction).Lines;
            }

            if (transaction is ExpenseClaim)
            {
                lines = ((ExpenseClaim)transaction).Lines;
            }

            if (lines == null)
            {
                return null;
            }

            // Throws if two lines carry the same disbursement; returns null when no line carries
            // it.
            return lines.SingleOrDefault(x => x.Disbursement == disbursementId);
        }
    }
}
