namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseQuotes
{
    /// <summary>The purchase quotes tab's list and form, built from its model.</summary>
    sealed class PurchaseQuotes : NakedTable<Manager.Model.PurchaseQuote>
    {
    }

    sealed class PurchaseQuoteForm : NakedVueForm<Manager.Model.PurchaseQuote>
    {
    }
}
