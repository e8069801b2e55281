using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules
{
    /// <summary>
    /// The form built from the model for the older bank rules (the uncategorized bank transactions apply them).
    /// </summary>
    internal sealed class BankRuleForm : NakedVueForm<BankRule>
    {
        /// <summary>A new rule from an uncategorized transaction takes its bank account and description.</summary>
        public Guid? BankAccount;
        public string Description;
    }
}
