/*
 * Form for PaymentRule. When no Key is set, it seeds the new rule from its public fields:
 * BankAccount becomes IfBankAccountIs, and Description becomes a single contains condition. Rules
 * that already have a Key are left as loaded.
 */
using System;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.PaymentRules {
   internal sealed class PaymentRuleForm : NakedVueForm<PaymentRule> {
      public string Description;
      public Guid? BankAccount;

      protected override void OnSource(PaymentRule form, Manager.Model.Object source) {
         if(!Key.HasValue) {
            form.IfBankAccountIs = BankAccount;
            form.Conditions = new[] {
               new PaymentRule.Condition {
                  AndDescriptionContains = Description
               }
            };
         }
      }
   }
}
