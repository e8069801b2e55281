using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.FixedAssets
{
    /// <summary>
    /// The form built from the model for the depreciation of fixed assets at a date.
    /// </summary>
    internal sealed class FixedAssetDepreciationForm : NakedVueForm<FixedAssetDepreciation>
    {
        protected override System.DateTime? GetTransactionDate(FixedAssetDepreciation o) => o.Date;
    }
}
