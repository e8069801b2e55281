/*
 * Payment rule form that pre-fills a new rule from the request's Description and BankAccount
 * fields.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BankRules.Payments
{
	sealed class PaymentRuleForm : NakedVueForm<PaymentRule>
	{
		public string		?Description;
		public Guid			?BankAccount;

		protected override void OnSource(PaymentRule form, Object source)
		{
			// Skipped when Key is set, so an existing rule's stored bank account and conditions
			// are left untouched.
			if(!Key.HasValue)
			{
				form.IfBankAccountIs	= BankAccount;
				// A new rule starts with exactly one condition; a null Description gives one
				// condition whose AndDescriptionContains is null.
				form.Conditions			= [new PaymentRule.Condition {AndDescriptionContains = Description}];
			}
		}
	}
}
