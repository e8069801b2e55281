using System;
using System.Linq;

namespace Manager.Query
{
    public static class BaseCurrency
    {
        /// <summary>The base currency of the business, or null when none is set (amounts then carry no currency).</summary>
        // Its parameters carry the names the purchase invoice contact autocomplete passes them by.
        public static Guid? GetBaseCurrency(this ObjectStore Objects, Guid File) =>
            Objects.Get(File).OfType<Model.BaseCurrency>().SingleOrDefault(x => x.Key == Serialization.BaseCurrency)?.Currency;
    }
}
