using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.TaxCodes
{
    /// <summary>
    /// The form built from the model for the business's own tax codes: name, rate type and components (a fixed rate: one).
    /// </summary>
    internal sealed class TaxCodeForm : NakedVueForm<TaxCode>
    {
    }
}
