using System.Linq;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.TaxCodes
{
    /// <summary>
    /// Takes the in-built tax code whose key it is given (Manager.Model.TaxCodes.MasterTaxCodes) into use.
    /// </summary>
    internal sealed class InBuiltTaxCodeForm : NakedVueForm<InBuiltTaxCode>
    {
        protected override string Text => Strings.InBuiltTaxCode + ": " + Manager.Model.TaxCodes.MasterTaxCodes.FirstOrDefault(x => x.Key == Key)?.Code;
    }
}
