namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules
{
    /// <summary>The settings' bank rules, built from its model, leading also to the receipt and payment rules.</summary>
    [NamespaceEntry]
    sealed class BankRules : NakedTable<Manager.Model.BankRule>
    {
        /// <summary>The new bank rule, and the receipt and payment rules the settings name beside it.</summary>
        protected override TitleButton[] GetPrimaryButtons() => base.GetPrimaryButtons().Concat(new[]
        {
            new TitleButton { Name = Globalization.Strings.ReceiptRules, HttpHandler = new Receipts.ReceiptRules { FileID = FileID } },
            new TitleButton { Name = Globalization.Strings.PaymentRules, HttpHandler = new Payments.PaymentRules { FileID = FileID } },
        }).ToArray();
    }
}
