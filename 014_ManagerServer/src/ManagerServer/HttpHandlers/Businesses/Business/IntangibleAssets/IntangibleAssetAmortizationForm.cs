using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.IntangibleAssets
{
    /// <summary>
    /// The form built from the model for the amortization of intangible assets at a date.
    /// </summary>
    internal sealed class IntangibleAssetAmortizationForm : NakedVueForm<IntangibleAssetAmortization>
    {
        protected override System.DateTime? GetTransactionDate(IntangibleAssetAmortization o) => o.Date;
    }
}
