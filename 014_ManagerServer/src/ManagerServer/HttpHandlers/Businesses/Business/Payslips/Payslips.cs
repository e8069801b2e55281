namespace ManagerServer.HttpHandlers.Businesses.Business.Payslips
{
    /// <summary>The payslips tab's list, built from its model.</summary>
    sealed class Payslips : NakedTable<Manager.Model.Payslip>
    {
        protected override BatchOperations GetBatchOperations() => new PayslipBatchOperations { FileID = FileID };
    }
}
