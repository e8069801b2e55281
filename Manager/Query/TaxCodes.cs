using System;
using System.Linq;

namespace Manager.Query
{
    public static class TaxCodes
    {
        /// <summary>The business's tax codes, by name.</summary>
        public static Model.TaxCode[] GetTaxCodes(this ObjectStore objects, Guid fileId) =>
            objects.Get(fileId).OfType<Model.TaxCode>().OrderBy(x => x.Name).ToArray();

        public static bool HasTaxCodes(this ObjectStore objects, Guid fileId) => objects.Get(fileId).OfType<Model.TaxCode>().Any();
    }
}
