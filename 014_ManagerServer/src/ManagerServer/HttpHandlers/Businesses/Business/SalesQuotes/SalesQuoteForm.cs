using System.Linq;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesQuotes
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for sales quotes.
    /// </summary>
    internal sealed class SalesQuoteForm : NakedVueForm<SalesQuote>
    {
        /// <summary>A new quote starts with the default notes of the settings.</summary>
        protected override void PreGet(SalesQuote o)
        {
            if (Key == null)
                o.Notes ??= Objects.Get(FileID.Value).OfType<SalesQuoteDefaultNotes>().SingleOrDefault(x => x.Key == Manager.Serialization.SalesQuoteDefaultNotes)?.Value;
        }
    }
}
