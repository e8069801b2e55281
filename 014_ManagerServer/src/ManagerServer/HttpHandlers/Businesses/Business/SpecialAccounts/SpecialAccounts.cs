namespace ManagerServer.HttpHandlers.Businesses.Business.SpecialAccounts
{
    /// <summary>The special accounts tab's list and form, built from its model.</summary>
    sealed class SpecialAccounts : NakedTable<Manager.Model.SpecialAccount>
    {
    }

    sealed class SpecialAccountForm : NakedVueForm<Manager.Model.SpecialAccount>
    {
    }
}
