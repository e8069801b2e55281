namespace ManagerServer.HttpHandlers.Businesses.Business.FixedAssets
{
    /// <summary>The fixed assets tab's list and form, built from its model.</summary>
    sealed class FixedAssets : NakedTable<Manager.Model.FixedAsset>
    {
    }

    sealed class FixedAssetForm : NakedVueForm<Manager.Model.FixedAsset>
    {
    }
}
