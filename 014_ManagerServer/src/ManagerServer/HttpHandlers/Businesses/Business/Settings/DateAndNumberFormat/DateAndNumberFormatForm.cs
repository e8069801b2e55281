namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.DateAndNumberFormat
{
    /// <summary>The business's date and number format (one object a business, kept under its type's key), built from its model.</summary>
    [NamespaceEntry]
    sealed class DateAndNumberFormatForm : NakedVueForm<Manager.Model.DateAndNumberFormat>
    {
    }
}
