namespace ManagerServer.HttpHandlers.Businesses.Business.Employees
{
    /// <summary>The employees tab's list and form, built from its model.</summary>
    sealed class Employees : NakedTable<Manager.Model.Employee>
    {
    }

    sealed class EmployeeForm : NakedVueForm<Manager.Model.Employee>
    {
    }
}
