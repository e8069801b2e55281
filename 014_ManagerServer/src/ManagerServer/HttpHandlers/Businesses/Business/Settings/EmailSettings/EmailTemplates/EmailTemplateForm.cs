/*
 * Declares one edit form for each email template type, thirteen in all, from credit notes and
 * customer statements through purchase and sales documents to payslips and receipts. Every class
 * is a sealed, empty NakedVueForm subclass, so loading, editing and saving come entirely from the
 * generic base, and the classes differ only in the EmailTemplateFor model type they bind. A new
 * template type needs its own subclass here.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.EmailSettings.EmailTemplates
{
	sealed class EmailTemplateForCreditNoteForm : NakedVueForm<EmailTemplateForCreditNote>
	{
	}

	sealed class EmailTemplateForCustomerStatementForm : NakedVueForm<EmailTemplateForCustomerStatement>
	{
	}

	sealed class EmailTemplateForDebitNoteForm : NakedVueForm<EmailTemplateForDebitNote>
	{
	}

	sealed class EmailTemplateForDeliveryNoteForm : NakedVueForm<EmailTemplateForDeliveryNote>
	{
	}

	sealed class EmailTemplateForPaymentForm : NakedVueForm<EmailTemplateForPayment>
	{
	}

	sealed class EmailTemplateForPayslipForm : NakedVueForm<EmailTemplateForPayslip>
	{
	}

	sealed class EmailTemplateForPurchaseInvoiceForm : NakedVueForm<EmailTemplateForPurchaseInvoice>
	{
	}

	sealed class EmailTemplateForPurchaseOrderForm : NakedVueForm<EmailTemplateForPurchaseOrder>
	{
	}

	sealed class EmailTemplateForPurchaseQuoteForm : NakedVueForm<EmailTemplateForPurchaseQuote>
	{
	}

	sealed class EmailTemplateForReceiptForm : NakedVueForm<EmailTemplateForReceipt>
	{
	}

	sealed class EmailTemplateForSalesInvoiceForm : NakedVueForm<EmailTemplateForSalesInvoice>
	{
	}

	sealed class EmailTemplateForSalesOrderForm : NakedVueForm<EmailTemplateForSalesOrder>
	{
	}

	sealed class EmailTemplateForSalesQuoteForm : NakedVueForm<EmailTemplateForSalesQuote>
	{
	}
}
