using System;
using System.ComponentModel.DataAnnotations;

namespace Manager.Model
{
    /// <summary>A control account the business added to its chart of accounts for one kind of
    /// sub-account (customers, suppliers, bank accounts, …).</summary>
    public abstract class ControlAccountFor : Object
    {
        [Required]
        public string Name;
        public string Code;
        /// <summary>The group of the chart of accounts it shows under, and its place there.</summary>
        public Guid? Group;
        public int? Position;

        public override string ToString() => Name;
    }

    public sealed class ControlAccountForBankAccounts : ControlAccountFor { }
    public sealed class ControlAccountForCapitalAccounts : ControlAccountFor { }
    public sealed class ControlAccountForCashAccounts : ControlAccountFor { }
    public sealed class ControlAccountForCustomers : ControlAccountFor { }
    public sealed class ControlAccountForEmployees : ControlAccountFor { }
    public sealed class ControlAccountForFixedAssetsAccumulatedDepreciation : ControlAccountFor { }
    public sealed class ControlAccountForFixedAssets : ControlAccountFor { }
    public sealed class ControlAccountForIntangibleAssetsAccumulatedAmortization : ControlAccountFor { }
    public sealed class ControlAccountForIntangibleAssets : ControlAccountFor { }
    public sealed class ControlAccountForInventoryItems : ControlAccountFor { }
    public sealed class ControlAccountForSpecialAccounts : ControlAccountFor { }
    public sealed class ControlAccountForSuppliers : ControlAccountFor { }
}
