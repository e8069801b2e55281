namespace Manager.Model
{
    /// <summary>An email sent: the key of its tracking beacon (Attachment) and when it was first seen opened.</summary>
    public sealed class Email : Object
    {
        public string Attachment;
        public System.DateTime? Viewed;
    }

    /// <summary>The subject and body of the email sent with one kind of document (the newer
    /// templates: one type each, edited by its own form).</summary>
    public abstract class EmailTemplateFor : Object
    {
        public string Subject;
        public string Body;

        public override string ToString() => Subject;
    }

    public sealed class EmailTemplateForCreditNote : EmailTemplateFor { }
    public sealed class EmailTemplateForCustomerStatement : EmailTemplateFor { }
    public sealed class EmailTemplateForDebitNote : EmailTemplateFor { }
    public sealed class EmailTemplateForDeliveryNote : EmailTemplateFor { }
    public sealed class EmailTemplateForPayment : EmailTemplateFor { }
    public sealed class EmailTemplateForPayslip : EmailTemplateFor { }
    public sealed class EmailTemplateForPurchaseInvoice : EmailTemplateFor { }
    public sealed class EmailTemplateForPurchaseOrder : EmailTemplateFor { }
    public sealed class EmailTemplateForPurchaseQuote : EmailTemplateFor { }
    public sealed class EmailTemplateForReceipt : EmailTemplateFor { }
    public sealed class EmailTemplateForSalesInvoice : EmailTemplateFor { }
    public sealed class EmailTemplateForSalesOrder : EmailTemplateFor { }
    public sealed class EmailTemplateForSalesQuote : EmailTemplateFor { }
}
