using System.ComponentModel.DataAnnotations;

namespace Manager.Model
{
    /// <summary>A footer text a transaction of one kind can carry at the bottom of its printed view.</summary>
    public abstract class Footer : Object
    {
        [Required]
        public string Name;
        public string Content;

        public override string ToString() => Name;
    }

    public sealed class CreditNoteFooter : Footer { }
    public sealed class DebitNoteFooter : Footer { }
    public sealed class DeliveryNoteFooter : Footer { }
    public sealed class GoodsReceiptFooter : Footer { }
    public sealed class PurchaseInvoiceFooter : Footer { }
    public sealed class PurchaseOrderFooter : Footer { }
    public sealed class PurchaseQuoteFooter : Footer { }
    public sealed class SalesInvoiceFooter : Footer { }
    public sealed class SalesOrderFooter : Footer { }
    public sealed class SalesQuoteFooter : Footer { }
}
