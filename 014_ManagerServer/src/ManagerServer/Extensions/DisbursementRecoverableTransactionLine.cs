namespace ManagerServer.Extensions
{
    #region Using Directives

    using System;
    using System.Linq;

    using Manager.Model;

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
            var transaction = httpHandler.Objects.Get(httpHandler.FileID.Value).SingleOrDefault(x => x.Key == transactionId);

            if (transaction == null)
            {
                return null;
            }

            TransactionLine[] lines = null;

            // Only purchase invoices, payments, receipts, journal entries and expense claims are
            // searched; any other object type returns null below.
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

            if (transaction is JournalEntry)
            {
                lines = ((JournalEntry)transaction).Lines;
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
            var line = lines.SingleOrDefault(x => x.Disbursement == disbursementId);

            return line;
        }
    }
}
