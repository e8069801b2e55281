using System.Collections.Generic;
using System.Linq;

using Manager.Model;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// Extension methods that enable query based information about the sales invoice reference.
    /// </summary>
    public static class SalesInvoiceReference
    {
        /// <summary>The next credit note reference number: one more than the highest the credit notes' references hold
        /// (their digits, as for sales invoices), 1 for none.</summary>
        public static long GetNextCreditNoteReferenceNumber(this HttpHandler httpHandler) =>
            httpHandler.Objects.Get(httpHandler.FileID.Value).OfType<CreditNote>().Select(x => string.Join("", (x.Reference ?? "").Where(char.IsDigit)))
                .Select(x => long.TryParse(x, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;

        /// <summary>
        /// Getthe next available Sales Invoice Reference number.
        /// </summary>
        /// <param name="httpHandler">The http connection.</param>
        /// <returns>Returns the next available sales invoice reference number.</returns>
        public static long GetNextSalesInvoiceReferenceNumber(this HttpHandler httpHandler)
        {
            // FileID must have a value, or .Value throws before any query runs.
            var fileId = httpHandler.FileID.Value;

            var existingReferences =
                httpHandler
                .Objects
                .Get(fileId)
                .OfType<SalesInvoice>()
                .Where(x =>
                {
                    return
                    !string.IsNullOrWhiteSpace(x.Reference);
                })
                .Select(x => x.Reference)
                .ToArray();

            // With no numbered references in the file, numbering starts at 1.
            long next = 1;

            foreach (var item in existingReferences)
            {
                // References were already filtered for whitespace above; this check repeats that
                // rule inside the loop.
                if (string.IsNullOrWhiteSpace(item))
                    continue;

                // Only the digits of a reference are kept and joined, so "INV-12" and "12A" both
                // count as 12, and "A1B2" counts as 12.
                var referenceDigits = string.Join("", item.ToCharArray().Where(x => char.IsDigit(x)));

                if (string.IsNullOrWhiteSpace(referenceDigits))
                    continue;

                long longReference = 0;

                // A digit run too long for a long fails TryParse and is skipped instead of
                // throwing.
                if (long.TryParse(referenceDigits, out longReference))
                    if (longReference >= next)
                    {
                        // The result is one more than the highest number found, so with references
                        // 3 and 7 it is 8. Gaps such as 4 to 6 are never reused.
                        next = longReference + 1;
                    }
            }

            return next;
        }

        /// <summary>
        /// Get the next available cash account reference number.
        /// </summary>
        /// <param name="httpHandler">The http connection.</param>
        /// <returns>Returns the next available cash account reference number.</returns>
        public static long GetNextCashAccountReferenceNumber(this HttpHandler httpHandler)
        {
            var fileId = httpHandler.FileID.Value;

            // Payments and receipts share one numbering sequence, so a number used by either type
            // is taken for both.
            var existingReferences = new List<string>();

            existingReferences.AddRange(
                httpHandler
                    .Objects
                    .Get(fileId)
                    .OfType<Manager.Model.CashPayment>()
                    .Where(x =>
                    {
                        return
                        !string.IsNullOrWhiteSpace(x.Reference);
                    })
                    .Select(x => x.Reference)
                    .ToArray()
                );

            existingReferences.AddRange(
                httpHandler
                    .Objects
                    .Get(fileId)
                    .OfType<Manager.Model.CashReceipt>()
                    .Where(x =>
                    {
                        return
                        !string.IsNullOrWhiteSpace(x.Reference);
                    })
                    .Select(x => x.Reference)
                    .ToArray()
                );

            // With no numbered payment or receipt references, numbering starts at 1.
            long next = 1;

            foreach (var item in existingReferences)
            {
                if (string.IsNullOrWhiteSpace(item))
                    continue;

                // Same digit extraction as for sales invoices, so "CP-5" and "CR-5" both count as
                // 5.
                var referenceDigits = string.Join("", item.ToCharArray().Where(x => char.IsDigit(x)));

                if (string.IsNullOrWhiteSpace(referenceDigits))
                    continue;

                long longReference = 0;

                if (long.TryParse(referenceDigits, out longReference))
                    if (longReference >= next)
                    {
                        // The result is one more than the highest number across both types, so
                        // payment 4 and receipt 9 give 10.
                        next = longReference + 1;
                    }
            }

            return next;
        }
    }
}
