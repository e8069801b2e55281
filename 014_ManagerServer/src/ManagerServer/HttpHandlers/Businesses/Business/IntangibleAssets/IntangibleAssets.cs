namespace ManagerServer.HttpHandlers.Businesses.Business.IntangibleAssets
{
    /// <summary>The intangible assets tab's list and form, built from its model.</summary>
    sealed class IntangibleAssets : NakedTable<Manager.Model.IntangibleAsset>
    {
        protected override BatchOperations GetBatchOperations() => new IntangibleAssetBatchOperations { FileID = FileID };
    }

    sealed class IntangibleAssetForm : NakedVueForm<Manager.Model.IntangibleAsset>
    {
    }
}
