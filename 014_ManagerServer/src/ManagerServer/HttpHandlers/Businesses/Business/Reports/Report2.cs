namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
    /// <summary>
    /// The newer report views (a stored report of type T shown with its figures). Only the type
    /// stands here for the Meta page; the reports issue gives it its members.
    /// </summary>
    public abstract class Report2<T> : BaseView where T : Manager.Model.Object
    {
    }
}
