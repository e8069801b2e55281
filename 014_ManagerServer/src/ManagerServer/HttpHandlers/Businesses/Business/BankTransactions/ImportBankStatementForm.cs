using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankTransactions
{
    /// <summary>
    /// Imports a bank statement into a bank account, a transaction a line: date (yyyy-mm-dd), description, amount (money
    /// in positive), separated by tabs or commas. Each becomes a cleared receipt or payment whose one line has no account
    /// yet, for the uncategorized bank transactions and the bank rules to code; lines that read otherwise are left out.
    /// </summary>
    internal sealed class ImportBankStatementForm : HtmlResource
    {
        public sealed class FormData
        {
            public Guid? BankAccount;
            public string Content;
        }

        public override void Get()
        {
            using (new Template(this, Strings.ImportBankStatement))
            using (Form(ToUrl(), null, "POST"))
            {
                using (Div(null, "form-group"))
                {
                    using (Label())
                        Write(Strings.BankAccount);
                    using (Select(name: "BankAccount", @class: "form-control", style: "width: auto"))
                        foreach (var x in Objects.Get(FileID.Value).OfType<BankAccount>().Where(x => !x.Inactive).OrderBy(x => x.Name))
                            Option(value: x.Key.ToString(), innerText: x.Name);
                }
                using (Div(null, "form-group"))
                {
                    using (Label())
                        Write(Strings.Date + ", " + Strings.Description + ", " + Strings.Amount);
                    Textarea(null, "form-control", "width: 100%; height: 200px", "Content");
                }
                InputSubmit(@class: "btn btn-primary", value: Strings.Import);
            }
        }

        public override void Post()
        {
            var form = HttpFramework.Serialization.Parse<FormData>(Request.Form);
            var imported = new List<Manager.Model.Object>();
            foreach (var text in (form.Content ?? "").Split('\n'))
            {
                var cells = text.Split(text.Contains('\t') ? '\t' : ',');
                if (form.BankAccount == null || cells.Length < 3
                    || !DateTime.TryParseExact(cells[0].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    || !decimal.TryParse(cells[^1].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount == 0)
                    continue;
                var description = string.Join(",", cells[1..^1]).Trim();
                var lines = new[] { new TransactionLine { Amount = Math.Abs(amount) } };
                imported.Add(amount > 0
                    ? new BankReceipt { Key = Guid.NewGuid(), Date = date, BankAccount = form.BankAccount, Description = description, Lines = lines, BankClearStatus = BankClearStatus.Cleared, BankClearDate = date }
                    : new BankPayment { Key = Guid.NewGuid(), Date = date, BankAccount = form.BankAccount, Description = description, Lines = lines, BankClearStatus = BankClearStatus.Cleared, BankClearDate = date });
            }
            Objects.PutMany(FileID.Value, imported.ToArray());
            Response.Redirect(new BankTransactions { FileID = FileID }.ToUrl());
        }
    }
}
