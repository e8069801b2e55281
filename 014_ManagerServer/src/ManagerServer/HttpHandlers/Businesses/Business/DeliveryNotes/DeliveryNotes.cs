namespace ManagerServer.HttpHandlers.Businesses.Business.DeliveryNotes
{
    /// <summary>The delivery notes tab's list and form, built from its model.</summary>
    sealed class DeliveryNotes : NakedTable<Manager.Model.DeliveryNote>
    {
    }

    sealed class DeliveryNoteForm : NakedVueForm<Manager.Model.DeliveryNote>
    {
    }
}
