using System;
using System.Linq;

namespace Manager.Query
{
    public static class BaseCurrency
    {
        /// <summary>The base currency of the business, or null when none is set (amounts then carry no currency).</summary>
        public static Guid? GetBaseCurrency(this ObjectStore objects, Guid fileId) =>
            objects.Get(fileId).OfType<Model.BaseCurrency>().SingleOrDefault(x => x.Key == Serialization.BaseCurrency)?.Currency;
    }
}
