using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesQuotes
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for sales quotes.
    /// </summary>
    internal sealed class SalesQuoteForm : NakedVueForm<SalesQuote>
    {
    }
}
