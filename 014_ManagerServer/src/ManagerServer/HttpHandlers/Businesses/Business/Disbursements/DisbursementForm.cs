using System;
using System.Linq;
using HttpFramework;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Disbursements
{
    /// <summary>
    /// Shows the form where you can edit an existing disbursement.
    /// </summary>
    sealed class DisbursementForm
        : SimpleForm<TransactionLine>
    {
        #region Parameters

        /// <summary>
        /// The key of the transaction that the disbursement pertains to.
        /// </summary>
        public Guid Transaction;

        /// <summary>
        /// The key of the disbursement being edited.
        /// </summary>
        public Guid Disbursement;

        /// <summary>
        /// The GUID of the URL of the resource that referred to this resource.
        /// </summary>
        public Guid Referrer;

        #endregion

        #region Methods

        /// <summary>
        /// The text at the top of the form.
        /// </summary>
        protected override string Text
        {
            get
            {
                return "Disbursement";
            }
        }

        /// <summary>
        /// Modify the object before it is displayed.
        /// </summary>
        protected override void PreGet(TransactionLine o)
        {
            // Get existing data from DisbursementRecoverable.
            TransactionLine line = this.GetDisbursementRecoverableTransactionLine(Transaction, Disbursement);
            if (line != null)
            {
                // Only the three disbursement fields are copied; the rest of the form object keeps
                // its defaults.
                o.DisbursementStatus = line.DisbursementStatus;
                o.DisbursementSalesInvoice = line.DisbursementSalesInvoice;
                o.DisbursementWriteOffDate = line.DisbursementWriteOffDate;
            }
        }

        /// <summary>
        /// Creates form inputs.
        /// </summary>
        protected override void InnerGet()
        {
            using (Div(@class: "form-group"))
            {
                using (Label()) { Write(Strings.Status); }
                using (Div(@class: "controls"))
                {
                    using (Div(style: "float: left"))
                    {
                        using (Select(null, null, null, "select2value: DisbursementStatus"))
                        {
                            Option(@this: DisbursementStatus.Uninvoiced.ToString(), content: "Uninvoiced");
                            Option(@this: DisbursementStatus.WrittenOff.ToString(), content: "Written-off");
                            Option(@this: DisbursementStatus.Invoiced.ToString(), content: "Invoiced");
                        }
                    }

                    // These panels are shown by the selected status string, which must match the
                    // enum names used as option values above.
                    using (Div(null, null, "float: left; margin-left: 5px", "visible: DisbursementStatus() == 'Invoiced'"))
                    {
                        InputItemAutocomplete("DisbursementSalesInvoice", style: "width: 300px", url: new DisbursementSalesInvoiceAutocomplete { FileID = FileID }.ToUrl(), name: Strings.SalesInvoice);
                    }
                    using (Div(null, null, "float: left; margin-left: 5px", "visible: DisbursementStatus() == 'WrittenOff'"))
                    {
                        InputDate("DisbursementWriteOffDate");
                    }
                    using (Div(style: "clear: both")) { }
                }
            }
        }

        /// <summary>
        /// Post the object.
        /// </summary>
        protected override void Post(TransactionLine form)
        {
            // Get the existing DisbursementRecoverable, if any.
            var transaction = Objects.Get(FileID.Value).SingleOrDefault(x => x.Key == Transaction);
            TransactionLine line = transaction.GetDisbursementRecoverableTransactionLine(Disbursement);
            // When no matching line is found nothing is saved, but the redirect still happens.
            if (line != null)
            {
                // Overwrite the DisbursementRecoverable.
                line.DisbursementStatus = form.DisbursementStatus;
                line.DisbursementSalesInvoice = form.DisbursementSalesInvoice;
                line.DisbursementWriteOffDate = form.DisbursementWriteOffDate;

                // Overwrite the transaction on the server.
                Objects.Put(FileID.Value, transaction);
            }

            // Redirect back to the referrer, or to the start page.
            string url = HttpFramework.HttpHandler.UrlFromGuid(Referrer).IfEmptyReplaceWith(new Start { FileID = FileID }.ToUrl());
            Response.RedirectLocation = url;
        }

        #endregion
    }
}
